/*
 * Simulates a when-played attack and life buff on one or all matching cards, and predicts the
 * resulting maximum and current lives. The last three expressions are read from the end of the
 * list as attack, life, and temporary-or-permanent. Execute evaluates the attack and life amounts
 * once and passes them to the buff utilities. The life-prediction overrides apply only the life
 * part, and only for all-select.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class AIWhenPlayBuff : AIWhenPlayTagArgument
    {
        public AIPolishConvertedExpression Attack { get; private set; }
        public AIPolishConvertedExpression Life { get; private set; }

        public AIScriptTokenArgType TempOrPerm { get; private set; }

        /// <summary>
        /// The select type sits one slot further from the end, because the three buff arguments
        /// occupy the last three positions.
        /// </summary>
        protected override int SELECT_TYPE_OFFSET => 4;

        private readonly int TEMP_OR_PERM_ARG_OFFSET = 1;
        private readonly int LIFE_ARG_OFFSET = 2;
        private readonly int ATTACK_ARG_OFFSET = 3;

        private readonly AIScriptTokenArgType[] _legalTempOrPermArgs =
        {
            AIScriptTokenArgType.TEMP, AIScriptTokenArgType.PERM
        };

        public AIWhenPlayBuff(string text) : base(text)
        {

        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            Attack = _exprList[_exprList.Count - ATTACK_ARG_OFFSET];
            Life = _exprList[_exprList.Count - LIFE_ARG_OFFSET];
            // The last expression must resolve to either TEMP or PERM.
            TempOrPerm = AIPlayTagInitializingUtility.CreateSingleArgType(
                _exprList[_exprList.Count - TEMP_OR_PERM_ARG_OFFSET], _legalTempOrPermArgs);
        }

        public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn,
            AISituationInfo situation = null)
        {
            List<AIVirtualCard> candidateList =
                GetTargetsFromField(tagOwner, field, playPtn, situation, true);

            if (candidateList == null || candidateList.Count <= 0)
            {
                return;
            }

            int attack = (int)Attack.EvalArg(tagOwner, playPtn, field, situation);
            int life = (int)Life.EvalArg(tagOwner, playPtn, field, situation);
            // Any value other than TEMP is treated as permanent.
            bool isTemporary = TempOrPerm == AIScriptTokenArgType.TEMP;

            switch (SelectType)
            {
                case AIScriptTokenArgType.RANDOM_SELECT:
                    // A random buff is simulated as landing on the candidate chosen as the worst
                    // target for this attack and life, not on a random one. If none is chosen,
                    // nothing is buffed.
                    AIVirtualCard weakestTarget = AISimulationRemovalUtility.SelectWorstTargetForBuff(
                        candidateList, attack, life);

                    if (weakestTarget != null)
                    {
                        AISkillSimulationUtility.BuffSingle(weakestTarget, field, attack, life, isTemporary,
                            playPtn, situation);
                    }

                    break;
                case AIScriptTokenArgType.ALL_SELECT:
                    AISkillSimulationUtility.BuffAll(candidateList, field, attack, life, isTemporary, playPtn,
                        situation);
                    break;
            }
        }

        public override void TargetLifePrediction(AIVirtualCard target, AIVirtualCard owner, AIVirtualField field,
            List<int> playPtn, AISituationInfo situation, LifeRecord targetLifeRecord)
        {
            if (SelectType != AIScriptTokenArgType.ALL_SELECT)
            {
                return;
            }

            if (!AIFilteringUtility.CheckMatchTargetFiltering(target, field.CardListSet.BothClassAndInplayCards,
                    Filters, playPtn, owner, situation))
            {
                return;
            }

            int lifeBuff = (int)Life.EvalArg(owner, playPtn, field, situation);

            // Maximum life never drops below 0. With a maximum of 3, a current life of 3 and a
            // buff of -5, both become 0. With a buff of +2, the maximum becomes 5 and current life
            // stays 3.
            targetLifeRecord.MaxLife = Math.Max(targetLifeRecord.MaxLife + lifeBuff, 0);

            if (targetLifeRecord.CurrentLife > targetLifeRecord.MaxLife)
            {
                targetLifeRecord.CurrentLife = targetLifeRecord.MaxLife;
            }
        }

        public override void MultipleTargetLifePrediction(List<AIVirtualCard> targetList, AIVirtualCard owner,
            AIVirtualField field, List<int> playPtn, AISituationInfo situation, List<LifeRecord> lifeList)
        {
            if (SelectType != AIScriptTokenArgType.ALL_SELECT)
            {
                return;
            }

            // The life amount is evaluated once for the whole list.
            int lifeBuff = (int)Life.EvalArg(owner, playPtn, field, situation);

            // targetList and lifeList are matched by index. Unlike the bounce prediction, leaders
            // are not excluded here.
            for (int i = 0; i < targetList.Count; i++)
            {
                AIVirtualCard currentCard = targetList[i];

                LifeRecord currentCardLife = lifeList[i];

                if (AIFilteringUtility.CheckMatchTargetFiltering(currentCard,
                        field.CardListSet.BothClassAndInplayCards, Filters, playPtn, owner, situation))
                {
                    currentCardLife.MaxLife = Math.Max(currentCardLife.MaxLife + lifeBuff, 0);

                    if (currentCardLife.CurrentLife > currentCardLife.MaxLife)
                    {
                        currentCardLife.CurrentLife = currentCardLife.MaxLife;
                    }
                }
            }
        }

        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
            };
        }

        public override List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates,
            AIVirtualCard tagOwner,
            List<int> playPtn, AISituationInfo situation,
            bool isBlockDead = true)
        {
            // The flag is true when the attack expression is neither zero nor absent, and it is
            // passed on to the status filtering.
            bool stAtkIgnoreFlg = !Attack.IsZeroOrNone();

            return AIFilteringUtility.FilteringForStatusEffectiveAbility(candidates, tagOwner, Filters,
                playPtn, situation, stAtkIgnoreFlg, isBlockDead);
        }

        protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
        {
            // Candidates come from every referable card, a wider range than the in-play set used
            // by the bounce effect.
            return field.CardListSet.AllReferableCards;
        }
    }
}
