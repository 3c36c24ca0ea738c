/*
 * Collects the damage-evolve tags whose conditions pass for a living owner, judged on its own
 * field, and returns them for callers to act on.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class DamageEvoTagCollection : TagCollection
    {

        public DamageEvoTagCollection() { }
        DamageEvoTagCollection(DamageEvoTagCollection tagCollection) : base(tagCollection) { }
        public override TagCollection Clone()
        {
            return new DamageEvoTagCollection(this);
        }

        public void Execute(AIVirtualCard tagOwner, List<AIVirtualCard> damagedCards, List<int> playPtn, AISituationInfo situation)
        {
        }

        public List<AIPlayTag> GetConditionPassedTagList(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // A dead or tagless owner gives null, and so does a case where no tag passes, so
            // callers must null-check rather than test Count.
            if (tagOwner.IsDead || !HasTag) return null;

            List<AIPlayTag> retVal = null;

            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (tag.CheckCondition(tagOwner, playPtn, tagOwner.SelfField, situation))
                    {
                        // The list is created only when the first tag passes, and it keeps tag
                        // order.
                        if (retVal == null) retVal = new List<AIPlayTag>();
                        retVal.Add(tag);
                    }
                }
            }

            return retVal;
        }
    }
}
