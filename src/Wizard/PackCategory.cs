/*
 * Card pack kinds; None is 0, the enum's default value.
 */
namespace Wizard
{
    public enum PackCategory
	{
		None,
		LegendCardPack,
		SpecialCardPack,
		LimitedSpecialCardPack
	}
}
