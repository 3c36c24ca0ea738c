/// <summary>
/// The header's buttons by the my page menu each opens; the friends are reached from the other menu.
/// </summary>
public static class CommonHeader
{
	public enum ButtonType
	{
		Home = MyPageMenu.HOME_INDEX,
		Story = MyPageMenu.STORY_INDEX,
		Battle = MyPageMenu.BATTLE_INDEX,
		Arena = MyPageMenu.ARENA_INDEX,
		Deck = MyPageMenu.DECK_INDEX,
		Shop = MyPageMenu.SHOP_INDEX,
		Other = MyPageMenu.OTHER_INDEX,
		Friend = MyPageMenu.OTHER_INDEX,
	}
}
