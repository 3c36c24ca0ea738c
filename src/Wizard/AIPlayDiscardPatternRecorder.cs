/*
 * Caches discard decisions per play order, so each card's targets and the order's validity are
 * computed once as the order is built card by card. RegistPlayDiscardPattern finds or creates the
 * entry for an exact play order and appends one AIDiscardInfo per registered card. It passes the
 * earlier entries so later discards avoid cards already claimed. Once an order turns invalid,
 * later cards get empty entries. Lookups compare orders element by element, and Clear empties the
 * whole table.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class AIPlayDiscardPatternRecorder
    {
        /// <summary>
        /// The entry is keyed by a copy of the play order, so later edits to the caller's list do
        /// not change the key.
        /// </summary>
        private class DiscardPatternInfo
        {
            public List<int> PlayPtn { get; private set; }
            public List<AIDiscardInfo> DiscardInfoList { get; private set; }
            public bool IsValidPlayPtn;

            public DiscardPatternInfo(List<int> playPtn, List<AIDiscardInfo> discardList, bool isValidPlayPtn)
            {
                IsValidPlayPtn = isValidPlayPtn;
                PlayPtn = new List<int>(playPtn);
                DiscardInfoList = discardList;
            }
        }

        /// <summary>
        /// Searched linearly by exact order match; registration reuses a matching entry, so each
        /// distinct order has one entry.
        /// </summary>
        private List<DiscardPatternInfo> _discardPatternTable;

        public AIPlayDiscardPatternRecorder()
        {
            _discardPatternTable = new List<DiscardPatternInfo>();
        }

        public void Clear()
        {
            _discardPatternTable.Clear();
        }

        public void RegistPlayDiscardPattern(AIVirtualCard playCard, List<AIVirtualCard> handCards, List<int> playPtn, AIFusionSituationInfo fusionSituation)
        {
            var ptnInfo = GetDiscardPatternInfoFromPlayPtn(playPtn);

            if (ptnInfo == null)
            {
                ptnInfo = new DiscardPatternInfo(playPtn, new List<AIDiscardInfo>(), true);
                _discardPatternTable.Add(ptnInfo);
            }

            // The calculator writes validity straight into the entry's field through the out
            // argument, so one invalid card marks the order invalid for every later registration.
            if (ptnInfo.IsValidPlayPtn)
            {
                AIDiscardInfo discardInfo = AIPlayDiscardPatternCalculator.CreateBestPlayDiscardPattern(playCard, handCards, ptnInfo.DiscardInfoList,
                                                                                       playPtn, fusionSituation, out ptnInfo.IsValidPlayPtn);
                ptnInfo.DiscardInfoList.Add(discardInfo);
            }
            else
            {
                // Still adds an entry for the card when the order is already invalid, so
                // GetDiscardInfo can find it.
                ptnInfo.DiscardInfoList.Add(new AIDiscardInfo(playCard));
            }
        }

        public bool CheckIsValidPlayDiscardPattern(List<int> playPtn)
        {
            var ptnInfo = GetDiscardPatternInfoFromPlayPtn(playPtn);

            if (ptnInfo == null)
            {
                // An order that was never registered counts as valid.
                return true;
            }

            return ptnInfo.IsValidPlayPtn;
        }

        public AIDiscardInfo GetDiscardInfo(AIVirtualCard playCard, List<int> playPtn)
        {
            var ptnInfo = GetDiscardPatternInfoFromPlayPtn(playPtn);

            if (ptnInfo == null)
            {
                return null;
            }

            for (int i = 0; i < ptnInfo.DiscardInfoList.Count; i++)
            {
                var discardInfo = ptnInfo.DiscardInfoList[i];

                // Returns the first entry matching by IsSameCard; if the same card was registered
                // twice, only the first is found.
                if (discardInfo != null && discardInfo.Actor.IsSameCard(playCard))
                {
                    return discardInfo;
                }
            }

            return null;
        }

        public List<BattleCardBase> GetPreDecidedDiscardTargets(EnemyAI ai, AIVirtualCard playCard, List<int> playPtn)
        {
            AIDiscardInfo discardInfo = GetDiscardInfo(playCard, playPtn);

            // Returns null unless the first recorded pair is a targeted selection.
            if (discardInfo == null || discardInfo.TargetsAndSelectTypePairs == null || 
                discardInfo.TargetsAndSelectTypePairs.Count <=0 ||
                discardInfo.TargetsAndSelectTypePairs[0].SelectType != AIScriptTokenArgType.TARGET_SELECT)
            {
                return null;
            }

            BattleCardBase _;

            // The real card's activated select skills are matched to the recorded pairs in order;
            // the first skill must be a discard skill.
            var skills = ai.EnemyAISkill.GetActivatedSelectSkills(playCard.BaseCard, false, out _);

            if (skills == null || skills.Count() <= 0 || !(skills.First() is Skill_discard))
            {
                return null;
            }

            int infoIdx = 0;
            List<BattleCardBase> preDecidedDiscardTargets = null;
            var pairs = discardInfo.TargetsAndSelectTypePairs;

            // Walks skills and pairs in step and stops at the first non-discard skill, the first
            // non-targeted pair, or when the pairs run out. For example, skills [discard, discard,
            // other] with pairs [TARGET, RANDOM] collect only the first pair's targets, mapped to
            // their base cards.
            foreach (var skill in skills)
            {
                if(!(skill is Skill_discard) || infoIdx >= pairs.Count)
                {
                    break;
                }

                if(pairs[infoIdx].SelectType !=  AIScriptTokenArgType.TARGET_SELECT)
                {
                    break;
                }

                preDecidedDiscardTargets = preDecidedDiscardTargets ?? new List<BattleCardBase>();
                preDecidedDiscardTargets.AddRange(pairs[infoIdx++].DiscardTargets.Select(c => c.BaseCard));
            }

            return preDecidedDiscardTargets;
        }

        private DiscardPatternInfo GetDiscardPatternInfoFromPlayPtn(List<int> playPtn)
        {
            for (int i = 0; i < _discardPatternTable.Count; i++)
            {
                if (IsMatchPlayPtn(_discardPatternTable[i], playPtn))
                {
                    return _discardPatternTable[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Orders match only if they have the same length and the same index at every position, so
        /// [1,2] and [2,1] differ.
        /// </summary>
        private bool IsMatchPlayPtn(DiscardPatternInfo ptnInfo, List<int> playPtn)
        {
            if (ptnInfo.PlayPtn.Count != playPtn.Count)
            {
                return false;
            }

            for (int i = 0; i < playPtn.Count; i++)
            {
                if (ptnInfo.PlayPtn[i] != playPtn[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
