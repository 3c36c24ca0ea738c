/*
 * Manages choice tags for a card. Execute runs the effects of every tag whose condition passes.
 * GetSelectInfo builds a choice selection request from the first passing tag.
 * GetEvoChoiceIdsWithoutConditionCheck gathers choice ids from every tag. The last two read each
 * tag's arguments as AIEvoChoice.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class ChoiceTagCollection : TagCollection
    {

        public ChoiceTagCollection() { }
        ChoiceTagCollection(ChoiceTagCollection param) : base(param) { }
        public override TagCollection Clone()
        {
            return new ChoiceTagCollection(this);
        }

        public void Execute(AIVirtualCard owner, AIVirtualField field, AISituationInfo situation)
        {
            if (!HasTag) return;

            // Conditions and effects run with the shared empty play pattern, since no pattern is
            // passed in.
            List<int> playPtn = EnemyAI.EmptyPlayPtn;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(owner, playPtn, field, situation))
                {
                    tag.ArgumentExpressions.Execute(owner, field, playPtn, situation);
                }
            }
        }

        public AIVirtualTargetSelectInfo GetSelectInfo(AIVirtualCard owner, AIVirtualField field, AISituationInfo evolution)
        {
            // A card that is not on the field gets no choice.
            if (!HasTag || !owner.IsOnField) return null;

            List<AIVirtualCard> candidates = null;
            int choiceCount = -1;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // Only the first passing tag supplies the candidates and the count; later tags are
                // ignored.
                if (tag.CheckCondition(owner, null, field, evolution))
                {
                    AIEvoChoice expression = tag.ArgumentExpressions as AIEvoChoice;
                    candidates = expression.GetChoiceTargets(owner, field);
                    choiceCount = expression.GetChoiceCount(owner, field, evolution);
                    break;
                }
            }

            // choiceCount stays -1 when no tag passed, so that case, an empty candidate list or a
            // non-positive count all return null.
            if (candidates == null || candidates.Count <= 0 || choiceCount <= 0) return null;

            return new AIVirtualTargetSelectInfo(choiceCount, candidates, TargetSelectType.Choice, false);
        }

        public List<int> GetEvoChoiceIdsWithoutConditionCheck()
        {
            if (!HasTag) return null;

            List<int> ret = null;
            for (int i = 0; i < TagList.Count; i++)
            {
                // Ids from every tag are appended in tag order with no condition check; the result
                // is null when the collection holds no tags.
                ret = AIParamQuery.AddRangeToList((TagList[i].ArgumentExpressions as AIEvoChoice).GetChoiceIdList(), ret, false);
            }

            return ret;
        }
    }
}
