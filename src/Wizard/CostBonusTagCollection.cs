/*
 * Computes a cost bonus for a card that is not on the field by summing the integer-truncated first
 * argument of every tag whose condition passes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class CostBonusTagCollection : TagCollection
    {

        public CostBonusTagCollection() { }

        CostBonusTagCollection(CostBonusTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new CostBonusTagCollection(this);
        }

        public int GetCostBonus(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            int retVal = 0;

            // Null, dead, on-field or tagless owners get 0.
            if (tagOwner == null || tagOwner.IsDead || tagOwner.IsOnField || !HasTag) return retVal;
            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    // Each argument is truncated before adding, so 1.7 and 2.6 give 1 + 2 = 3, not
                    // 4.
                    retVal += (int)tag.EvalArg(tagOwner, playPtn, field, situation, 0);
                }
            }

            return retVal;
        }
    }
}
