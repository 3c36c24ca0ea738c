/*
 * Sums the first argument of every clash bonus tag whose condition passes for the owner, checked
 * without a situation.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ClashBonusTagCollection : TagCollection
    {

        public ClashBonusTagCollection() { }

        ClashBonusTagCollection(ClashBonusTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new ClashBonusTagCollection(this);
        }

        public float GetClashBonus(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
        {
            // Starts at 0, so no tags or no passing tags give a bonus of 0; two passing tags with
            // values 1.5 and 2 give 3.5.
            float retVal = 0;
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, null))
                {
                    retVal += tag.EvalArg(tagOwner, playPtn, field, null, 0);
                }
            }
            return retVal;
        }
    }
}
