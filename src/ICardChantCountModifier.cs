/// <summary>
/// Maps a base chant count to a modified one; it can be cloned and has a clear-before flag.
/// </summary>
public interface ICardChantCountModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcChantCount(int baseCost);

	ICardChantCountModifier Clone();
}
