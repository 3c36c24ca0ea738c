/*
 * Runs buff-triggered skill tags for a card when other cards receive buffs. Execute first asks the
 * base collection which tags pass their conditions. It then records one buff activation per buffed
 * card on the owner's field recorder, and only after that runs each passed tag. Tags whose
 * arguments derive from AITriggerAndTargetFiltersTagBase receive the buffed cards so they can
 * filter on them. Other tags run with only the owner, field, pattern and situation.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Wizard
{
    public class BuffTriggerTagCollection : TagCollection
    {
        /// <summary>
        /// Seven buff-trigger effect kinds, returned to the base class as MANAGED_TAG_TYPES.
        /// </summary>
        readonly AIPlayTagType[] _managedTagTypes = new AIPlayTagType[7]
        {
            AIPlayTagType.BuffDamage,
            AIPlayTagType.BuffRecoverPP,
            AIPlayTagType.BuffRush,
            AIPlayTagType.BuffBarrier,
            AIPlayTagType.BuffHeal,
            AIPlayTagType.BuffBuff,
            AIPlayTagType.BuffDestroy
        };

        protected override AIPlayTagType[] MANAGED_TAG_TYPES { get { return _managedTagTypes; } }



        public BuffTriggerTagCollection() { }
        BuffTriggerTagCollection(BuffTriggerTagCollection tagCollection) : base(tagCollection) { }
        public override TagCollection Clone()
        {
            return new BuffTriggerTagCollection(this);
        }



        public void Execute(AIVirtualCard tagOwner, List<AIVirtualCard> buffedCards, List<int> playPtn, AISituationInfo situation)
        {
            // Returns without recording anything when no card was buffed or no tag is held, so the
            // activation counter only advances when a tag could fire.
            if (buffedCards == null || buffedCards.Count <= 0 || !HasTag) return;

            AIVirtualField field = tagOwner.SelfField;

            // Conditions are judged before the recorder is incremented below, so they see the
            // recorder state from before this buff.
            var passedIndexList = GetConditionPassedIndexList(tagOwner, field, playPtn, situation);

            for (int i = 0; i < buffedCards.Count; i++)
            {
                field.SkillActivateCountRecorder.IncrementBuff(buffedCards[i], playPtn, situation);
            }

            if (passedIndexList != null && passedIndexList.Count > 0)
            {
                for (int i = 0; i < passedIndexList.Count; i++)
                {
                    AIScriptArgumentExpressions expression = TagList[passedIndexList[i]].ArgumentExpressions;

                    // Filter-based tags get the buffed cards as their trigger list, with true as
                    // the final argument; other tags never see which cards were buffed.
                    if (expression is AITriggerAndTargetFiltersTagBase)
                    {
                        (expression as AITriggerAndTargetFiltersTagBase).Execute(tagOwner, field, playPtn, buffedCards, situation, true);
                    }
                    else
                    {
                        expression.Execute(tagOwner, field, playPtn, situation);
                    }
                }
            }
        }
    }
}
