/*
 * Turns each parsed argument of an accelerate script into a reduced-cost entry on the owning card,
 * optionally gated by a condition. RegisterSelfToOwner evaluates every argument once and appends
 * one entry per argument to the owner's AccelerateCostList. CheckCondition on an entry then
 * decides whether that cost applies in a given situation.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIAccelerateCostInformation
    {
        public AIConditionExpressions Condition { get; private set; }
        public int Cost;

        public void SetCondition(AIConditionExpressions cond)
        {
            Condition = cond;
        }

        public bool CheckCondition(
            AIVirtualCard owner,
            AIVirtualField field,
            List<int> playPtn,
            AISituationInfo situation)
        {
            // An unset or empty condition means the cost applies unconditionally.
            if (Condition == null || Condition.IsEmpty)
            {
                return true;
            }

            return Condition.CheckCondition(owner, playPtn, field, situation);
        }
    }

    public class AIAccelerate : AIScriptArgumentExpressions
    {
        public AIAccelerate(string text) : base(text) { }

        /// <summary>
        /// ownerに対して短縮コストの情報を追加する
        /// </summary>
        public void RegisterSelfToOwner(AIVirtualCard owner, AIVirtualField field, AIConditionExpressions cond)
        {
            for (int i = 0; i < _exprList.Count; i++)
            {
                AIAccelerateCostInformation info = new AIAccelerateCostInformation();
                // Evaluated once at registration with an empty play pattern, so the stored cost
                // does not change with play order; the result is truncated to int.
                info.Cost = (int)EvalArg(i, owner, EnemyAI.EmptyPlayPtn, field);
                // All entries from this loop share the same condition instance; an empty condition
                // is left unset, which CheckCondition treats as true.
                if (!cond.IsEmpty) info.SetCondition(cond);
                owner.AccelerateCostList = AIParamQuery.AddElementToList<AIAccelerateCostInformation>(info, owner.AccelerateCostList);
            }
        }
    }
}
