/*
 * Decides which hand cards a card discards when it is played at its position in a play order, and
 * whether that order stays valid. CreateBestPlayDiscardPattern first narrows the hand to
 * candidates. It removes the played card, any fusion actor and targets, and cards already claimed
 * by earlier discards in the same order. GetPlayDiscardCandidatesOwnCard then builds one entry per
 * applicable discard tag, and SelectBestPlayDsicardTargetsFromValidCandidates picks targets for
 * each entry. An order becomes invalid when a forced discard would hit a card played later, or
 * when too few candidates remain for a targeted discard.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public static class AIPlayDiscardPatternCalculator
    {
        /// <summary>
        /// One card's discard entries, one per discard tag whose condition held; the list is null
        /// when none applied.
        /// </summary>
        private class AIDiscardPattern
        {
            public AIVirtualCard PlayCard { get; private set; }
            public List<AIDiscardSimulationInfo> DiscardSimInfoList { get; private set; }

            public AIDiscardPattern(AIVirtualCard playCard, List<AIDiscardSimulationInfo> candidates)
            {
                PlayCard = playCard;
                DiscardSimInfoList = candidates;
            }
        }

        /// <summary>
        /// How one discard effect selects, how many cards it takes, and which hand cards its
        /// filters allow.
        /// </summary>
        private class AIDiscardSimulationInfo
        {
            public AIScriptTokenArgType SelectType { get; private set; }
            public int DiscardCount { get; private set; }
            public List<AIVirtualCard> DiscardTargetCandidates { get; private set; }

            public AIDiscardSimulationInfo(AIScriptTokenArgType selectType, int discardCount, List<AIVirtualCard> discardCandidates)
            {
                SelectType = selectType;
                DiscardCount = discardCount;
                DiscardTargetCandidates = discardCandidates;
            }
        }

        public static AIDiscardInfo CreateBestPlayDiscardPattern(AIVirtualCard playCard,
                                                                 List<AIVirtualCard> handCardList,
                                                                 List<AIDiscardInfo> beforeDiscardPatterns,
                                                                 List<int> playPtn,
                                                                 AIFusionSituationInfo fusion,
                                                                 out bool isValidPlayPtn)
        {
            // Initialize with valid.
            isValidPlayPtn = true;
            // Returned as-is on early exits, so a card with no discard tag, or one missing from
            // the play order, gets an entry with no targets.
            AIDiscardInfo res = new AIDiscardInfo(playCard);

            if (!playCard.TagCollectionContainer.HasTag(AIPlayTagType.PlayDiscard))
            {
                return res;
            }

            int playCardPtnIdx = -1;

            // playPtn holds indices into handCardList; this finds the played card's position in
            // the order, taking the first IsSameCard match.
            for (int i = 0; i < playPtn.Count; i++)
            {
                if (handCardList[playPtn[i]].IsSameCard(playCard))
                {
                    playCardPtnIdx = i;
                    break;
                }
            }

            if (playCardPtnIdx < 0)
            {
                return res;
            }

            // Works on a copy so the caller's hand list is left unchanged.
            List<AIVirtualCard> discardCandidates = new List<AIVirtualCard>(handCardList);

            if (fusion != null && fusion.Targets != null && fusion.Targets.Count > 0)
            {
                // Cards used up by fusion cannot be discarded. The actor is removed with
                // List.Remove, which removes at most one element, while every target is removed by
                // IsSameCard.
                discardCandidates.Remove(fusion.Actor);

                for (int fusionTargetListIdx = 0; fusionTargetListIdx < fusion.Targets.Count; fusionTargetListIdx++)
                {
                    discardCandidates.RemoveAll(c => c.IsSameCard(fusion.Targets[fusionTargetListIdx]));
                }
            }

            discardCandidates.RemoveAll(c => c.IsSameCard(playCard));

            // Earlier cards in this order may already have claimed discard targets. Those targets
            // and the earlier acting cards are removed so that no card is discarded twice.
            if (beforeDiscardPatterns != null && beforeDiscardPatterns.Count > 0)
            {
                for (int i = 0; i < beforeDiscardPatterns.Count; i++)
                {
                    RemoveDecidedDiscardTargets(discardCandidates, beforeDiscardPatterns[i]);
                }
            }

            var candidates = GetPlayDiscardCandidatesOwnCard(playCard, discardCandidates, playPtn, fusion);

            if(candidates.DiscardSimInfoList != null)
            {
                // Cards played after this one in the order. For example, with playPtn [4,1,3] and
                // the played card at position 0, this yields the hand cards at indices 1 and 3.
                List<AIVirtualCard> afterPlayPtnCards = playPtn.GetRange(playCardPtnIdx + 1, playPtn.Count - (playCardPtnIdx + 1))
                                                               .Select(idx => handCardList[idx])
                                                               .ToList();

                for (int i = 0; i < candidates.DiscardSimInfoList.Count; i++)
                {
                    List<AIVirtualCard> discardTargets = null;
                    bool isValidForTag;

                    SelectBestPlayDsicardTargetsFromValidCandidates(playCard, candidates.DiscardSimInfoList[i], afterPlayPtnCards, playPtn, fusion,
                                                                    out discardTargets, out isValidForTag);
                    // One failing entry marks the whole order invalid, but the loop continues and
                    // the valid entries still record their targets.
                    isValidPlayPtn &= isValidForTag;

                    if(discardTargets != null)
                    {
                        res.AddDiscardTargetsAndSelectType(candidates.DiscardSimInfoList[i].SelectType, discardTargets);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Removes the earlier acting card and every target it chose, skipping null pairs and null
        /// target lists.
        /// </summary>
        private static void RemoveDecidedDiscardTargets(List<AIVirtualCard> candidates, AIDiscardInfo discardInfo)
        {
            candidates.RemoveAll(c => c.IsSameCard(discardInfo.Actor));

            List<AIDiscardInfo.DiscardTargetAndSelectTypePair> targetAndSelectTypes = discardInfo.TargetsAndSelectTypePairs;

            if (targetAndSelectTypes == null)
            {
                return;
            }

            for (int i = 0; i < targetAndSelectTypes.Count; i++)
            {
                var targetAndSelectType = targetAndSelectTypes[i];

                if (targetAndSelectType == null || targetAndSelectType.DiscardTargets == null)
                {
                    continue;
                }

                for (int targetIdx = 0; targetIdx < targetAndSelectType.DiscardTargets.Count; targetIdx++)
                {
                    candidates.RemoveAll(c => c.IsSameCard(targetAndSelectType.DiscardTargets[targetIdx]));
                }
            }
        }

        private static AIDiscardPattern GetPlayDiscardCandidatesOwnCard(AIVirtualCard playCard,
                                                                        List<AIVirtualCard> candidates,
                                                                        List<int> playPtn,
                                                                        AISituationInfo situation)
        {
            List<AIDiscardSimulationInfo> discardSimInfos = null;

            // Tag conditions, discard counts and filters are all evaluated against the play card's
            // own field with an empty play pattern.
            var tagCollection = playCard.TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayDiscard, true) as PlayDiscardTagCollection;

            for (int i = 0; i < tagCollection.TagList.Count; i++)
            {
                AIPlayTag tag = tagCollection.TagList[i];

                // Only tags whose arguments are AIPlayDiscard and whose condition holds add an
                // entry; the list is created lazily and stays null if none qualify.
                if (tag.ArgumentExpressions is AIPlayDiscard pd && tag.CheckCondition(playCard, EnemyAI.EmptyPlayPtn, playCard.SelfField))
                {
                    AIDiscardSimulationInfo discardSimInfo = new AIDiscardSimulationInfo(pd.SelectType,
                                                                                         pd.GetDiscardCount(playCard, EnemyAI.EmptyPlayPtn),
                                                                                         AIFilteringUtility.MultipleFiltering(candidates,
                                                                                                                              pd.Filters,
                                                                                                                              playCard, EnemyAI.EmptyPlayPtn));
                    discardSimInfos = discardSimInfos ?? new List<AIDiscardSimulationInfo>();
                    discardSimInfos.Add(discardSimInfo);
                }
            }

            return new AIDiscardPattern(playCard, discardSimInfos);
        }

        private static void SelectBestPlayDsicardTargetsFromValidCandidates(AIVirtualCard playCard,
                                                                            AIDiscardSimulationInfo discardSimInfo,
                                                                            List<AIVirtualCard> afterPlayPtnCards,
                                                                            List<int> playPtn,
                                                                            AISituationInfo situation,
                                                                            out List<AIVirtualCard> bestDiscardTargets,
                                                                            out bool isValidPlayPtn)
        {
            // Defaults are valid with no targets; an empty or null candidate list returns these
            // defaults and leaves the order valid.
            isValidPlayPtn = true;
            bestDiscardTargets = null;

            if (discardSimInfo.DiscardTargetCandidates == null || discardSimInfo.DiscardTargetCandidates.Count <= 0)
            {
                return;
            }

            // Select types other than the three handled here keep the defaults: no targets and a
            // valid order.
            switch (discardSimInfo.SelectType)
            {
                case AIScriptTokenArgType.ALL_SELECT:
                case AIScriptTokenArgType.RANDOM_SELECT:
                    // All and random selections cannot steer away from specific cards, so any
                    // candidate that is played later invalidates the order. For example,
                    // candidates {A,B} with later plays {B} make the order invalid.
                    if (discardSimInfo.DiscardTargetCandidates.Any(c => afterPlayPtnCards.Any(hand => hand.IsSameCard(c))))
                    {
                        isValidPlayPtn = false;
                        return;
                    }

                    if (discardSimInfo.SelectType == AIScriptTokenArgType.ALL_SELECT)
                    {
                        // The candidate list itself is stored as the targets, not a copy.
                        bestDiscardTargets = discardSimInfo.DiscardTargetCandidates;
                    }
                    else
                    {
                        // Random selection takes its targets from SelectWorstDiscardTarget, while
                        // targeted selection below uses SelectBestDiscardTarget.
                        bestDiscardTargets = AIDiscardUtility.SelectWorstDiscardTarget(playCard, discardSimInfo.DiscardTargetCandidates,
                                                                                       discardSimInfo.DiscardCount, playPtn, situation);
                    }

                    break;
                case AIScriptTokenArgType.TARGET_SELECT:
                    if (afterPlayPtnCards.Count > 0)
                    {
                        // Targeted selection drops later-played cards from the entry's own
                        // candidate list; if fewer than DiscardCount remain, the order is invalid.
                        // For example, count 2 with {A,B,C} and later plays {C} leaves A and B,
                        // which is valid.
                        discardSimInfo.DiscardTargetCandidates.RemoveAll(c => afterPlayPtnCards.Any(hand => hand.IsSameCard(c)));

                        if (discardSimInfo.DiscardCount > discardSimInfo.DiscardTargetCandidates.Count)
                        {
                            isValidPlayPtn = false;
                            return;
                        }
                    }

                    bestDiscardTargets = AIDiscardUtility.SelectBestDiscardTarget(playCard, discardSimInfo.DiscardTargetCandidates,
                                                                                  discardSimInfo.DiscardCount, playPtn, situation);
                    break;
            }
        }
    }
}
