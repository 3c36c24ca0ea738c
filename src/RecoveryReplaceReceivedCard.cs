/// <summary>
/// A received card while a battle is rebuilt after a reconnect: the cards held here are still
/// being made, so a card not found yet agrees, as does one that was already transformed.
/// </summary>
public class RecoveryReplaceReceivedCard : ReplaceReceivedCard
{
    public RecoveryReplaceReceivedCard(BattleManagerBase battleMgr, CardDataModel cardData)
        : base(battleMgr, cardData)
    {
    }

    public override bool IsSame(bool isPlayer)
    {
        BattleCardBase card = FindCard(isPlayer);
        return card == null || card.CardId == _cardData.CardId || card.TransformBaseCard != null;
    }
}
