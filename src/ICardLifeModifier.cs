/// <summary>
/// Maps life and max life values, with flags for changing max life and for clearing.
/// </summary>
public interface ICardLifeModifier
{
	bool IsChangeMaxLife { get; }

	bool IsClearBeforeModifier { get; }

	int CalcLife(int baseLife);

	int CalcMaxLife(int baseMaxLife);
}
