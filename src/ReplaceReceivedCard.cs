using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A card the server names for one index (an opening hand card, a drawn card): checks it against
/// the card this side holds at that index and tells whether the two differ.
/// </summary>
public class ReplaceReceivedCard
{
    /// <summary>A card id at an index, as received.</summary>
    public class CardIdAndIndex
    {
        public int CardId { get; private set; }
        public int Index { get; private set; }

        public CardIdAndIndex(int cardId, int index)
        {
            CardId = cardId;
            Index = index;
        }
    }

    protected readonly BattleManagerBase _battleMgr;
    protected readonly CardDataModel _cardData;

    public ReplaceReceivedCard(BattleManagerBase battleMgr, CardDataModel cardData)
    {
        _battleMgr = battleMgr;
        _cardData = cardData;
    }

    public CardIdAndIndex Received
    {
        get { return new CardIdAndIndex(_cardData.CardId, _cardData.Index); }
    }

    /// <summary>The card of this index in the side's deck, hand or field, or null.</summary>
    public BattleCardBase FindCard(bool isPlayer)
    {
        BattlePlayerBase player = _battleMgr.GetBattlePlayer(isPlayer);
        return player.DeckCardList.Concat(player.HandCardList).Concat(player.InPlayCards)
            .FirstOrDefault(c => c != null && c.Index == _cardData.Index);
    }

    /// <summary>
    /// Whether the received card is the one held at its index; a card not held here at all (not
    /// yet made) counts as agreeing.
    /// </summary>
    public virtual bool IsSame(bool isPlayer)
    {
        BattleCardBase card = FindCard(isPlayer);
        return card == null || card.CardId == _cardData.CardId;
    }

    /// <summary>Adds the received card to the list when it differs from the one held here.</summary>
    public virtual void CheckAndAdd(bool isPlayer, List<CardIdAndIndex> notReplaceList)
    {
        if (!IsSame(isPlayer) && notReplaceList != null)
        {
            notReplaceList.Add(Received);
        }
    }
}
