namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// Values of the filter's ownership and craftability conditions (UIBase_CardManager.FilterParameter
	/// Own and Craftable).
	/// </summary>
	public enum CraftDestructFilter
	{
		All = 0,
		True = 1,
		OnlyOwn = 1,
		False = 2,
		OnlyNotOwn = 2,
	}
}
