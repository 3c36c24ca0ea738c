/// <summary>
/// Changes a card's union burst count by Value.
/// </summary>
public class UnionBurstCountAddModifier
{
	public int Value { get; private set; }

	public UnionBurstCountAddModifier(int value)
	{
		Value = value;
	}
}
