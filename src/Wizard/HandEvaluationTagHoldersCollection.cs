/*
 * Gathers the cards that are alive and carry hand-evaluation tags, then totals the play bonus
 * those cards add when a card is played. The constructor filters the given card set once into
 * Holders, and GetPlayBonus walks only those holders.
 */
using System.Collections.Generic; //List
using Wizard;

namespace Wizard
{
    //AIVirtualCardをHandEvaluationで用いるため格納したクラス。毎評価ターンに生成される。
    public class HandEvaluationTagHoldersCollection
    {
        public List<AIVirtualCard> Holders { get; private set; }

        public HandEvaluationTagHoldersCollection(List<AIVirtualCard> cardSet)
        {
            Holders = new List<AIVirtualCard>();
            // For null or empty input, Holders stays an empty list rather than null, so
            // GetPlayBonus returns 0.
            if (cardSet == null || cardSet.Count <= 0)
                { return; }

            for (int i = 0; i < cardSet.Count; i++)
            {
                // Dead cards are left out even when they carry tags.
                if (cardSet[i].IsDead == false
                &&  cardSet[i].TagCollectionContainer.HasHandEvaluationTags())
                {
                    Holders.Add(cardSet[i]);
                }
            }
        }

        //「カードを出した」けど、他のカードのプレイングへの寄与によって評価値が増減することがある。それの計算。
        public float GetPlayBonus(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
        {
            if (Holders == null || Holders.Count <= 0)
                { return 0f; }

            float cause = 0f;
            for (int i = 0; i < Holders.Count; i++)
            {
                if (Holders[i].TagCollectionContainer.HasTag(AIPlayTagType.GiveQuick))
                {
                    GiveQuickTagCollection tag = Holders[i].TagCollectionContainer.GetTagCollection(AIPlayTagType.GiveQuick, true) as GiveQuickTagCollection;
                    // Each GiveQuick holder gets the played card and itself, and the results are
                    // summed: holders returning 1.5 and -0.5 give 1.0.
                    cause += tag.GetPlayBonus(card, Holders[i], field, playPtn);
                }
            }

            return cause;
        }
    }
}
