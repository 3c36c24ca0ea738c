/// <summary>
/// Numbers of the take-two card pick: its deck is whole at DEFAULT_DECK_CARD_NUM cards.
/// </summary>
public static class BaseDefine
{
	public const int DEFAULT_DECK_CARD_NUM = 30;
}
