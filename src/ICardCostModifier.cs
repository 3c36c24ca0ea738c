/// <summary>
/// Maps a base cost to a modified cost; it can be cloned and has a clear-before flag.
/// </summary>
public interface ICardCostModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcCost(int baseCost);

	ICardCostModifier Clone();
}
