/// <summary>
/// Maps a skybound art count to a modified one; it can be cloned and has a clear-before flag.
/// </summary>
public interface ICardSkyboundArtCountModifier
{
	bool IsClearBeforeModifier { get; }

	int CalcSkyboundArtCount(int count);

	ICardSkyboundArtCountModifier Clone();
}
