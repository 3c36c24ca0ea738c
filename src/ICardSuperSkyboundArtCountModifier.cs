/// <summary>
/// Maps a super skybound art count to a modified one; it can be cloned and has a clear-before flag.
/// </summary>
public interface ICardSuperSkyboundArtCountModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcSuperSkyboundArtCount(int count);

	ICardSuperSkyboundArtCountModifier Clone();
}
