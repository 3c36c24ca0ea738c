/*
 * Sums bonus values for a card that is not on the field. Each tag whose condition passes supplies
 * its value through its AIBonusArgumentWithIgnoreInBattle argument.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class DiscardedBonusTagCollection : TagCollection
    {

        public DiscardedBonusTagCollection() { }
        public DiscardedBonusTagCollection(DiscardedBonusTagCollection tagCollection) : base(tagCollection) { }
        public override TagCollection Clone()
        {
            return new DiscardedBonusTagCollection(this);
        }

        public float GetDiscardedBonus(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isIgnoreInBattle)
        {
            // There is no HasTag check: an empty tag list simply leaves the total at 0, as does a
            // null, dead or on-field owner.
            if (tagOwner == null || tagOwner.IsDead || tagOwner.IsOnField) return 0;

            float retVal = 0;
            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    AIBonusArgumentWithIgnoreInBattle expression = tag.ArgumentExpressions as AIBonusArgumentWithIgnoreInBattle;
                    // isIgnoreInBattle is passed unchanged to each tag's bonus calculation, and
                    // the per-tag values are added as floats.
                    retVal += expression.GetBonusValue(tagOwner, playPtn, situation, isIgnoreInBattle);
                }
            }

            return retVal;
        }
    }
}
