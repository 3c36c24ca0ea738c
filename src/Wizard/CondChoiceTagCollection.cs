/*
 * Resolves conditional choices to concrete cards. For each tag whose condition passes, the id in
 * its first argument selects the first candidate with that id. Two overloads do this for battle
 * cards matched by CardId and for virtual cards matched by BaseId.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class CondChoiceTagCollection : TagCollection
    {

        public CondChoiceTagCollection() { }
        CondChoiceTagCollection(CondChoiceTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new CondChoiceTagCollection(this);
        }

        public List<BattleCardBase> GetCondChoiceTargets(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, IEnumerable<BattleCardBase> candidates)
        {
            if (!HasTag) return null;

            List<BattleCardBase> retVal = null;

            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (tag.CheckCondition(owner, playPtn, field, null))
                    {
                        // The id from EvalID(0) is truncated to int before matching.
                        int id = (int)tag.EvalID(0);

                        // When no candidate has the id, FirstOrDefault yields null, and that value
                        // is still handed to AddElementToList.
                        retVal = AIParamQuery.AddElementToList(candidates.FirstOrDefault(c => c.CardId == id), retVal);
                    }
                }
            }

            // Null when no tag passes; otherwise entries follow tag order.
            return retVal;
        }

        public List<AIVirtualCard> GetCondChoiceTargets(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> candidates)
        {
            if (!HasTag) return null;

            List<AIVirtualCard> retVal = null;

            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (tag.CheckCondition(owner, playPtn, field, null))
                    {
                        int id = (int)tag.EvalID(0);

                        // Virtual cards are matched on BaseId rather than CardId.
                        retVal = AIParamQuery.AddElementToList(candidates.FirstOrDefault(c => c.BaseId == id), retVal);
                    }
                }
            }

            return retVal;
        }
    }
}
