/// <summary>
/// Numbers the decks of the picked modes share: a deck picked two cards at a time holds
/// DEFAULT_DECK_CARD_NUM cards (TwoPickUI.MAX_PICK_NUM picks).
/// </summary>
public static class BaseDefine
{
	public const int DEFAULT_DECK_CARD_NUM = 30;
}
