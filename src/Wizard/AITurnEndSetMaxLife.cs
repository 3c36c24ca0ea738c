/*
 * Scores how threatening an end-of-turn maximum-life change is for one leader, and records the new
 * maximum life so later scoring in the same pass sees it. The last parsed expression says whose
 * turn end triggers it. The side and value expressions are located through offsets that this class
 * overrides.
 */
using System;

namespace Wizard
{
    public class AITurnEndSetMaxLife : AISetMaxLife, IAITurnEndArgument
    {
        public bool IsAllyTurn { get; private set; }

        protected override int SIDE_OFFSET => 3;
        protected override int VALUE_OFFSET => 2;

        private readonly int IS_ALLY_TURN_OFFSET = 1;

        public AITurnEndSetMaxLife(string text) : base(text)
        {

        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            // The ally-turn flag is read from the final expression, since the offset of 1 is
            // subtracted from the list count.
            IsAllyTurn = TurnEndTagCollection.IsAllyTurn(_exprList, GetType(), _exprList.Count - IS_ALLY_TURN_OFFSET);
        }

        public float CalculateThreaten(AIVirtualCard tagOwner, ref Tuple<int, int>[] allInplayStatusList)
        {
            AIVirtualCard target = null;
            AIVirtualField field = tagOwner.SelfField;

            // Side values other than ALLY and OPPONENT leave target null, so they score 0.
            switch (_side)
            {
                case AIScriptTokenArgType.ALLY:
                    target = tagOwner.IsAlly ? field.AllyClass : field.EnemyClass;
                    break;
                case AIScriptTokenArgType.OPPONENT:
                    target = tagOwner.IsAlly ? field.EnemyClass : field.AllyClass;
                    break;
            }

            if (target == null)
            {
                return 0.0f;
            }

            int targetIndex = field.CardListSet.BothClassAndInplayCards.IndexOf(target);
            // The tuple's second value is read as the leader's current maximum life.
            int targetMaxLife = allInplayStatusList[targetIndex].second;

            if (targetMaxLife <= 0)
            {
                return 0.0f;
            }

            int newMaxLife = (int)_value.EvalArg(tagOwner, EnemyAI.EmptyPlayPtn, field);

            // A negative result is clamped, so an evaluated value of -3 is scored and stored as 0.
            if (newMaxLife < 0)
            {
                newMaxLife = 0;
            }

            float threat = AILeaderLifeEvaluationUtility.Evaluate(newMaxLife, targetMaxLife, target.IsAlly, tagOwner.IsAlly);

            // The new value is written back through the shared array, so a later entry that
            // changes the same leader starts from this maximum instead of the original one.
            allInplayStatusList[targetIndex].second = newMaxLife;

            return threat;
        }
    }
}
