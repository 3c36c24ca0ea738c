/// <summary>
/// Changes a card's super skybound art count by Value.
/// </summary>
public class SuperSkyboundArtCountAddModifier
{
	public int Value { get; private set; }

	public SuperSkyboundArtCountAddModifier(int value)
	{
		Value = value;
	}
}
