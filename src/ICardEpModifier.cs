/// <summary>
/// Maps a base EP value to a modified one, and has a clear-before flag.
/// </summary>
public interface ICardEpModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcEp(int baseEp);
}
