/// <summary>
/// Maps a union burst count to a modified one; it can be cloned and has a clear-before flag.
/// </summary>
public interface ICardUnionBurstCountModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcUnionBurstCount(int count);

	ICardUnionBurstCountModifier Clone();
}
