/// <summary>
/// Maps an offense value to a modified one, and has a clear-before flag.
/// </summary>
public interface ICardOffenseModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcOffense(int offense);
}
