namespace WizardShopCommon
{
	/// <summary>
	/// The kinds of goods a shop product gives, numbered as UserGoods.Type numbers them.
	/// </summary>
	public enum ShopCommonRewardType
	{
		CRYSTAL = 1,
		RUPY = 3,
		RED_ETHER = 4,
		ITEM = 5,
		CARD = 6,
		SLEEVE = 7,
		EMBLEM = 8,
		DEGREE = 9,
		SKIN = 10,
	}
}
