/*
 * Decides whether a card is sorted by simulation, and with which sort type. The first tag whose
 * condition passes writes its evaluated argument, cast through int to AIScriptTokenArgType, into
 * sortType and returns true.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class SortBySimulationTagCollection : TagCollection
    {
        public SortBySimulationTagCollection() : base() { }

        private SortBySimulationTagCollection(SortBySimulationTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new SortBySimulationTagCollection(this);
        }

        public bool IsSortBySimulation(AIVirtualCard card, AIVirtualField field, List<int> playPtn, ref AIScriptTokenArgType sortType)
        {
            if (!HasTag)
            {
                return false;
            }

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(card, playPtn, field, null))
                {
                    // When false is returned, sortType is left untouched, so the caller's initial
                    // value stands.
                    sortType = (AIScriptTokenArgType)(int)tag.EvalArg(card, playPtn, field, null, 0);
                    return true;
                }
            }

            return false;
        }
    }
}
