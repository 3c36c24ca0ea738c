/*
 * Script tag classes that parse their argument expressions once and then apply an effect to the
 * simulated field. AIAddDeck changes the ally and opponent deck counts. AIAfterClashDamage and
 * AIAfterClashHeal read a select type and an amount from the end of their argument list and leave
 * the leading arguments to the base class as target filters. They then damage or heal the filtered
 * targets. AIAllyClashDamage keeps its leading arguments as filters and evaluates its last
 * argument as a damage value.
 */
using System.Collections.Generic;

namespace Wizard
{
    // キーワードごとのタグクラスを宣言
    public class AIAddDeck : AIScriptArgumentExpressions
    {
        /// <summary>
        /// Read from fixed argument positions: side first, then timing, then the amount expression.
        /// </summary>
        public AIScriptTokenArgType Side { get; private set; }
        public AIScriptTokenArgType TimingType { get; private set; }

        AIPolishConvertedExpression addValueArg;

        private const int SIDE_ARG_INDEX = 0;
        private const int TIMING_TYPE_ARG_INDEX = 1;
        private const int ADD_VALUE_ARG_INDEX = 2;

        public AIAddDeck(string text) : base(text) { }

        /// <summary>
        /// Parsing stops at the first argument of the wrong kind and leaves later fields at their
        /// defaults; addValueArg then stays null and Execute does nothing.
        /// </summary>
        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            AIScriptTokenArgType argT = AIScriptTokenArgType.NONE;
            AIPolishConvertedExpression item = _exprList[SIDE_ARG_INDEX];
            if (IsSideTokenArgType(item, out argT))
            {
                Side = argT;
            }
            else
            {
                return;
            }

            item = _exprList[TIMING_TYPE_ARG_INDEX];
            if (IsTimingTokenArgType(item, out argT))
            {
                TimingType = argT;
            }
            else
            {
                return;
            }

            addValueArg = _exprList[ADD_VALUE_ARG_INDEX];
        }

        public override void Execute(AIVirtualCard tagOwner,
            AIVirtualField field,
            List<int> playPtn,
            AISituationInfo situation = null)
        {
            if (addValueArg == null) return;

            // The amount is evaluated at execution time against the given play order and
            // situation, then truncated to int.
            int addValue = (int)addValueArg.EvalArg(tagOwner, playPtn, field, situation);

            // Side is relative to the tag owner, while the field's counts are absolute; == binds
            // tighter than ^, and the XOR maps one onto the other. For example, an owner that is
            // not ally with Side ALLY gives false ^ true = true, so the field's opponent deck
            // grows. BOTH adds to both counts.
            if (Side == AIScriptTokenArgType.BOTH ||
                (tagOwner.IsAlly ^ Side == AIScriptTokenArgType.ALLY))
            {
                field.OpponentDeckCount += addValue;
            }

            // This condition is the exact complement of the branch above, so any Side other than
            // BOTH changes exactly one count.
            if (Side == AIScriptTokenArgType.BOTH ||
                !(tagOwner.IsAlly ^ Side == AIScriptTokenArgType.ALLY))
            {
                field.AllyDeckCount += addValue;
            }
        }
    }

    public class AIAfterClashDamage : AITriggerAndTargetFiltersTagBase
    {
        /// <summary>
        /// Filters end where the select type begins, two places from the end, so the last two
        /// arguments are not parsed as filters.
        /// </summary>
        protected override int NON_FILTER_FIRST_OFFSET { get { return SELECT_TYPE_ARG_INDEX; } }

        public AIScriptTokenArgType SelectType { get; private set; }
        private AIPolishConvertedExpression _damage;

        /// <summary>
        /// Offsets are counted from the end of the argument list: damage is last and the select
        /// type second to last. With five arguments, the select type is at index 3 and the damage
        /// at index 4.
        /// </summary>
        private readonly int DAMAGE_AMOUNT_ARG_OFFSET = 1;
        private readonly int SELECT_TYPE_ARG_INDEX = 2;

        public AIAfterClashDamage(string text) : base(text) { }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            AIScriptTokenArgType argT;

            // An illegal select type leaves SelectType at its enum default.
            if (IsLegalSelectType(_exprList[_exprList.Count - SELECT_TYPE_ARG_INDEX], out argT))
            {
                SelectType = argT;
            }

            _damage = _exprList[_exprList.Count - DAMAGE_AMOUNT_ARG_OFFSET];
        }

        protected override void RunTagMethod(List<AIVirtualCard> targets,
                                                          AIVirtualField field,
                                                          AIVirtualCard tagOwner,
                                                          List<int> playPtn,
                                                          AISituationInfo situation)
        {
            base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

            // Damage is evaluated once and dealt only for random or all selection.
            if (targets != null && targets.Count > 0)
            {
                int damage = (int)(_damage.EvalArg(tagOwner, playPtn, field, situation));

                switch (SelectType)
                {
                    case AIScriptTokenArgType.RANDOM_SELECT:
                        AISkillSimulationUtility.DamageRandom(targets, tagOwner, field, damage, situation);
                        break;
                    case AIScriptTokenArgType.ALL_SELECT:
                        AISkillSimulationUtility.DamageAll(targets, tagOwner, field, damage, situation);
                        break;
                }
            }
        }

        protected override List<AIVirtualCard> GetFilteredTargets(
            List<AIVirtualCard> candidates,
            AIVirtualCard tagOwner,
            List<int> playPtn,
            AISituationInfo situation,
            bool isBlockDead = true)
        {
            // Targets are filtered with the status-effective-ability filter, using the same
            // arguments as in AIAfterClashHeal.
            return AIFilteringUtility.FilteringForStatusEffectiveAbility(
                candidates,
                tagOwner,
                this.TargetFilters,
                playPtn,
                situation,
                false,
                isBlockDead);
        }
    }

    public class AIAfterClashHeal : AITriggerAndTargetFiltersTagBase
    {
        public AIScriptTokenArgType SelectType { get; private set; }
        public AIPolishConvertedExpression HealAmount { get; private set; }

        protected override int NON_FILTER_FIRST_OFFSET => SELECT_TYPE_ARG_INDEX;

        private readonly int HEAL_AMOUNT_ARG_OFFSET = 1;
        private readonly int SELECT_TYPE_ARG_INDEX = 2;

        public AIAfterClashHeal(string text) : base(text) { }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            AIScriptTokenArgType argT;

            if (IsLegalSelectType(_exprList[_exprList.Count - SELECT_TYPE_ARG_INDEX], out argT))
            {
                SelectType = argT;
            }

            HealAmount = _exprList[_exprList.Count - HEAL_AMOUNT_ARG_OFFSET];
        }

        protected override void RunTagMethod(List<AIVirtualCard> targets,
                                             AIVirtualField field,
                                             AIVirtualCard tagOwner,
                                             List<int> playPtn,
                                             AISituationInfo situation)
        {
            base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

            if (targets != null && targets.Count > 0)
            {
                int healAmount = (int)HealAmount.EvalArg(tagOwner, playPtn, field, situation);

                // Healing is applied only for all-select.
                if (SelectType == AIScriptTokenArgType.ALL_SELECT)
                {
                    AISkillSimulationUtility.HealAll(targets, field, healAmount, playPtn, situation);
                }
            }
        }

        protected override List<AIVirtualCard> GetFilteredTargets(
            List<AIVirtualCard> candidates,
            AIVirtualCard tagOwner,
            List<int> playPtn,
            AISituationInfo situation,
            bool isBlockDead = true)
        {
            return AIFilteringUtility.FilteringForStatusEffectiveAbility(
                candidates,
                tagOwner,
                this.TargetFilters,
                playPtn,
                situation,
                false,
                isBlockDead);
        }
    }

    public class AIAllyClashDamage : AIScriptArgumentExpressions
    {
        public List<AIScriptTokenBase> Filters { get; private set; }

        private AIPolishConvertedExpression _damageArg;

        private const int DAMAGE_ARG_INDEX = 1;

        public AIAllyClashDamage(string text) : base(text) { }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            // Every argument except the last is a filter, and the last one is the damage
            // expression.
            Filters = GetFilters(_exprList.GetRange(0, _exprList.Count - 1));
            _damageArg = _exprList[_exprList.Count - 1];
        }

        public int GetDamage(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // Returns 0 when no damage argument was parsed; otherwise it evaluates against the
            // owner's own field and truncates to int.
            if (_damageArg == null) return 0;

            return (int)_damageArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField, situation);
        }
    }
}
