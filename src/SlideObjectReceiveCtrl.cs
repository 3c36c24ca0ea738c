/// <summary>
/// The card the other side is dragging on the field (to attack or to evolve), as its slide
/// messages tell; shown until the drag ends or is cancelled.
/// </summary>
public static class SlideObjectReceiveCtrl
{
    public static BattleCardBase SlidingCard { get; private set; }
    public static NetworkBattleSender.SLIDE_OBJECT_TYPE SlideType { get; private set; }

    public static bool IsSliding
    {
        get { return SlidingCard != null; }
    }

    /// <summary>A slide message: the card and what its drag is doing; a cancel ends it.</summary>
    public static void ReceiveSlide(BattleCardBase card, NetworkBattleSender.SLIDE_OBJECT_TYPE type)
    {
        if (card == null || type == NetworkBattleSender.SLIDE_OBJECT_TYPE.Cancel)
        {
            CancelSlide();
            return;
        }
        SlidingCard = card;
        SlideType = type;
    }

    /// <summary>The drag shown ends.</summary>
    public static void CancelSlide()
    {
        SlidingCard = null;
        SlideType = NetworkBattleSender.SLIDE_OBJECT_TYPE.Cancel;
    }
}
