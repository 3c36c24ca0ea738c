/*
 * Precomputes, for each fusion-capable card, every non-empty subset of hand cards it may fuse
 * with. Each subset is filed in a table indexed by a bitmask of the hand cards left over
 * afterwards. The constructor sizes the table by the play-pattern count and fills it straight
 * away. RegisterPattern buckets each pattern by that leftover-hand index.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIFusionPatternRecorder
    {
        public List<AIFusionPattern>[] FusionPatternTable { get; private set; }

        public AIFusionPatternRecorder(List<AIVirtualCard> fusionCards, List<AIVirtualCard> allHandCards, int playPtnCount)
        {
            FusionPatternTable = new List<AIFusionPattern>[playPtnCount];
            StockAllFusionPattern(fusionCards, allHandCards);
        }

        void StockAllFusionPattern(List<AIVirtualCard> allFusionCards, List<AIVirtualCard> allHandCards)
        {
            // Bitmask with one bit per hand card, all set, where hand index 0 maps to the highest
            // bit; for example, 3 cards give 7 (binary 111).
            int allHandCardsFlgValue = (int)UnityEngine.Mathf.Pow(2, allHandCards.Count) - 1;

            for (int actorCardIdx = 0; actorCardIdx < allFusionCards.Count; actorCardIdx++)
            {
                var actorCard = allFusionCards[actorCardIdx];

                var fusionTag = actorCard.TagCollectionContainer.GetTagCollection(AIPlayTagType.Fusion, true) as FusionTagCollection;
                List<AIVirtualCard> selectableCards = fusionTag.GetSelectableCards(actorCard, actorCard.SelfField, allHandCards, EnemyAI.EmptyPlayPtn);

                if (selectableCards != null && selectableCards.Count > 0)
                {
                    int selectableCardsPtnCount = (int)UnityEngine.Mathf.Pow(2, selectableCards.Count);

                    // Each flg from 0 to 2^n - 1 selects one subset of the n selectable cards;
                    // subsets that come back empty are skipped below.
                    for (int flg = 0; flg < selectableCardsPtnCount; flg++)
                    {
                        List<AIVirtualCard> fusionTargets = AIMathematicsLibrary.GetPatternList<AIVirtualCard>(selectableCards, flg);

                        if (fusionTargets != null && fusionTargets.Count > 0)
                        {
                            AIFusionSituationInfo situation = new AIFusionSituationInfo(actorCard, fusionTargets);
                            int maxPlayPtnIndex = allHandCardsFlgValue;

                            //手札の除外更新
                            for (int fusionTargetIdx = 0; fusionTargetIdx < fusionTargets.Count; fusionTargetIdx++)
                            {
                                int fusionTargetHandIdx = allHandCards.IndexOf(fusionTargets[fusionTargetIdx]);

                                //xor
                                maxPlayPtnIndex -= (int)UnityEngine.Mathf.Pow(2, allHandCards.Count - 1 - fusionTargetHandIdx);
                            }

                            AIFusionPattern pattern = new AIFusionPattern(situation, maxPlayPtnIndex);
                            RegisterPattern(pattern);
                        }
                    }
                }
            }
        }

        public void RegisterPattern(AIFusionPattern pattern)
        {
            // Patterns whose leftover mask falls outside the table are dropped. Buckets are
            // created lazily, so indices that receive no pattern stay null.
            if (pattern.MaxPlayPtnIndex >= FusionPatternTable.Length)
            {
                return;
            }

            if (FusionPatternTable[pattern.MaxPlayPtnIndex] == null)
            {
                FusionPatternTable[pattern.MaxPlayPtnIndex] = new List<AIFusionPattern>();
            }

            FusionPatternTable[pattern.MaxPlayPtnIndex].Add(pattern);
        }
    }

    /// <summary>
    /// Pairs a fusion situation (actor and chosen targets) with the bitmask of hand cards left
    /// after those targets are used up.
    /// </summary>
    public class AIFusionPattern
    {
        public AIFusionSituationInfo Situation { get; private set; }
        public int MaxPlayPtnIndex;

        public AIFusionPattern(AIFusionSituationInfo situation, int maxPlayPtnIndex)
        {
            this.Situation = situation;
            this.MaxPlayPtnIndex = maxPlayPtnIndex;
        }
    }
}
