/// <summary>
/// Changes a card's skybound art count by Value.
/// </summary>
public class SkyboundArtCountAddModifier
{
	public int Value { get; private set; }

	public SkyboundArtCountAddModifier(int value)
	{
		Value = value;
	}
}
