/// <summary>The layers a card and its effects are drawn on while it is moved about the battle.</summary>
public static class FakeDrag
{
    /// <summary>The layer of the cards in hand and on the field.</summary>
    public const int CARD_LAYER = 10;
    /// <summary>The layer drawn over the cards, where attack and fusion effects show.</summary>
    public const int ATTACK_VIEW_LAYER = 31;
}
