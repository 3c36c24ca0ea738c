/// <summary>
/// Numbers the decks of every mode share: a deck holds DEFAULT_DECK_CARD_NUM cards.
/// </summary>
public static class BaseDefine
{
	public const int DEFAULT_DECK_CARD_NUM = 40;
}
