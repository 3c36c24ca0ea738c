namespace Zenvalor
{
	/// <summary>
	/// The pages of the my page menu, in the order of its tabs (MyPageMenu's page indexes).
	/// </summary>
	public enum MyPageMenuType
	{
		Home = MyPageMenu.HOME_INDEX,
		Story = MyPageMenu.STORY_INDEX,
		BattleMenu = MyPageMenu.BATTLE_INDEX,
		Arena = MyPageMenu.ARENA_INDEX,
		DeckInfo = MyPageMenu.DECK_INDEX,
		Shop = MyPageMenu.SHOP_INDEX,
		Other = MyPageMenu.OTHER_INDEX,
	}
}
