/*
 * Holds the fixed-size deck lineup a player registers for a gathering. The constructor creates as
 * many empty placeholder decks as the rule requires, numbered from 1. RemoveDeck swaps one slot
 * back to an empty deck with the same id, and DeckOrderChange reorders the slots and renumbers
 * them. IsEntryDeckOk checks that every slot holds a complete deck.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.RoomMatch;

namespace Wizard
{
    /// <summary>
    /// 集いの場で登録するデッキ群
    /// </summary>
    public class GatheringEntrySetting
    {
        public GatheringRule Rule { get; private set; }

        public List<DeckData> DeckList { get; set; }

        public GatheringEntrySetting(GatheringRule rule)
        {
            this.Rule = rule;
            // The slot count comes from the battle rule. Each placeholder gets id i + 1, so a
            // count of 3 gives ids 1, 2 and 3.
            var deckCount = RoomConnectController.RuleSelectDeckCount(rule.BattleParameterInstance.Rule);
            this.DeckList = new List<DeckData>();
            for(int i = 0; i < deckCount; ++i)
            {
                var deck = new DeckData(rule.BattleParameterInstance.DeckFormat, DeckAttributeType.Invalid);
                deck.SetDeckID(i + 1);
                this.DeckList.Add(deck);
            }
        }

        /// <summary>
        /// 指定IDのデッキ情報を取得
        /// </summary>
        /// <param name="deckId"> デッキID </param>
        public DeckData GetDeck(int deckId)
        {
            return this.DeckList.Find(deck => deck.GetDeckID() == deckId);
        }

        /// <summary>
        /// 指定したデッキを非登録に変更
        /// </summary>
        /// <param name="deckId"> デッキID </param>
        public void RemoveDeck(int deckId)
        {
            // A new list is built rather than editing in place, so the removed slot keeps its
            // position and id. The format is taken from the first slot, so the list must not be
            // empty.
            var beforeList = this.DeckList;
            var count = beforeList.Count;
            var format = beforeList[0].Format;


            this.DeckList = new List<DeckData>();
            for (int i = 0; i < count; ++i)
            {
                if (beforeList[i].GetDeckID() == deckId)
                {
                    var deck = new DeckData(format, DeckAttributeType.Invalid);
                    deck.SetDeckID(deckId);
                    this.DeckList.Add(deck);
                }
                else
                {
                    this.DeckList.Add(beforeList[i]);
                }

            }
        }

        /// <summary>
        /// order lists deck ids in their new order. Each id must be present: FindIndex returns -1
        /// otherwise, and indexing with it throws.
        /// </summary>
        public void DeckOrderChange(List<int> order)
        {
            var beforeList = this.DeckList;
            var count = beforeList.Count;
            this.DeckList = new List<DeckData>();

            foreach (var deckId in order)
            {
                var index = beforeList.FindIndex(d => d.GetDeckID() == deckId);
                this.DeckList.Add(beforeList[index]);
                beforeList.RemoveAt(index);
            }

            // 空のデッキが残っているはずなので
            foreach (var deck in beforeList)
            {
                // Decks not named in order are appended in their previous relative order.
                this.DeckList.Add(deck);
            }


            // Ids are renumbered to match positions. For example, order [3, 1] over ids 1, 2, 3
            // puts the old decks 3, 1, 2 into ids 1, 2, 3.
            for (var i = 0; i < count; ++i)
            {
                this.DeckList[i].SetDeckID(i + 1);
            }

        }

        /// <summary>
        /// エントリーできるデッキがそろっているかどうか
        /// </summary>
        public bool IsEntryDeckOk()
        {
            // Returns false at the first empty or incomplete deck; an empty list returns true.
            foreach(var deck in this.DeckList)
            {
                if(deck.IsNoCard())
                {
                    return false;
                }
                if(!deck.GetDeckIsComplete())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
