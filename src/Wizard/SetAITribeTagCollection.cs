/*
 * Decides whether a card currently counts as having a given tribe through its set-tribe tags.
 * CheckTribe returns true at the first tag whose condition passes and whose argument is an
 * AISetTribe matching the tribe. It returns false when there are no tags or none match.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class SetAITribeTagCollection : TagCollection
    {
        public SetAITribeTagCollection() : base() { }

        private SetAITribeTagCollection(SetAITribeTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new SetAITribeTagCollection(this);
        }

        public bool CheckTribe(AIVirtualCard owner, AIVirtualField field, string tribe, List<int> playPtn, AISituationInfo situation)
        {
            if (!HasTag)
            {
                return false;
            }

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (!tag.CheckCondition(owner, playPtn, field, situation))
                {
                    continue;
                }

                // Arguments of any other type are skipped.
                AISetTribe setTribe = tag.ArgumentExpressions as AISetTribe;
                if (setTribe != null && setTribe.CheckTribe(tribe))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
