/*
 * Simulates a when-played effect that bounces in-play cards, and predicts how it changes card
 * lives. Execute gathers candidates and then takes one of three paths. All-select bounces every
 * candidate. Random-select bounces a counted random subset. Target-select replays a target already
 * recorded in the situation, or predicts one and records it first. The life-prediction overrides
 * act only for the all-select and random-select types. For every card they expect to be bounced,
 * they set the predicted current life to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WhenPlayTeffects;

namespace Wizard
{
    public class AIWhenPlayBounce : AIWhenPlayTagArgument
    {
        protected override bool _isSelectCountImplemented => true;

        public AIWhenPlayBounce(string text) : base(text)
        {

        }

        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
                AIScriptTokenArgType.TARGET_SELECT,
                AIScriptTokenArgType.SECOND_TARGET_SELECT,
            };
        }

        public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn,
            AISituationInfo situation = null)
        {
            List<AIVirtualCard> candidateList =
                GetTargetsFromField(tagOwner, field, playPtn, situation, true);

            // A null or empty candidate list ends the simulation with no bounce.
            if (candidateList == null || candidateList.Count <= 0)
            {
                return;
            }

            switch (SelectType)
            {
                case AIScriptTokenArgType.ALL_SELECT:
                    AIBounceSimulationUtility.BounceAll(candidateList, situation);
                    break;
                case AIScriptTokenArgType.RANDOM_SELECT:
                    int selectCount = GetSelectCount(tagOwner, field, playPtn, situation);
                    AIBounceSimulationUtility.BounceRandom(candidateList, field, playPtn, situation, selectCount);
                    break;
                case AIScriptTokenArgType.TARGET_SELECT:
                case AIScriptTokenArgType.SECOND_TARGET_SELECT:
                    ExecuteTargetSelectBounce(tagOwner, candidateList, situation, field, playPtn);
                    break;
            }
        }

        private void ExecuteTargetSelectBounce(AIVirtualCard owner, List<AIVirtualCard> targets,
            AISituationInfo situation, AIVirtualField field, List<int> playPtn)
        {
            // The select count is evaluated before the situation check, but it is used only on the
            // prediction path.
            int selectCount = GetSelectCount(owner, field, playPtn, situation);

            // Target selection needs the situation to read or store the chosen target, so without
            // one nothing is bounced.
            if (situation == null)
            {
                return;
            }

            // When no target of this select type is recorded yet, one is chosen by prediction;
            // otherwise the recorded target is replayed.
            if (!situation.IsTargetExists(SelectType))
            {
                BounceTargetPrediction(situation, targets, owner, field, playPtn, selectCount);
                return;
            }

            AIBounceSimulationUtility.BounceTarget(situation, targets, SelectType);
        }

        private void BounceTargetPrediction(AISituationInfo situation, List<AIVirtualCard> candidates,
            AIVirtualCard bounceOwner, AIVirtualField field, List<int> playPtn, int selectCount)
        {
            // Force-targeting rules narrow the candidates only for choosing the target.
            List<AIVirtualCard> filteredCandidates =
                AITargetSelectFilteringUtility.SelectCandidatesWithForceTargeting(candidates, bounceOwner, playPtn);

            if (selectCount <= 1)
            {
                // With a select count of 1 or less, one best target is chosen and stored in the
                // situation. BounceTarget then applies it through the same path as an
                // already-recorded target.
                AIVirtualCard target =
                    AIBounceSimulationUtility.SelectBestTargetForBounce(filteredCandidates, field, playPtn);

                situation.SetSingleTargetInInfo(target, TargetSelectType.Default, SelectType);

                AIBounceSimulationUtility.BounceTarget(situation, candidates, SelectType);
            }
            else
            {
                // With a select count above 1, several good targets are picked and bounced
                // together, and nothing is recorded in the situation.
                List<AIVirtualCard> selectedCandidates =
                    AIBounceSimulationUtility.SelectGoodTargetsForBounce(filteredCandidates, field, playPtn,
                        selectCount);

                AIBounceSimulationUtility.BounceAll(selectedCandidates, situation);
            }
        }

        public override void TargetLifePrediction(AIVirtualCard target, AIVirtualCard owner, AIVirtualField field,
            List<int> playPtn, AISituationInfo situation, LifeRecord targetLifeRecord)
        {
            // Target-select bounces leave the life record untouched here, because their target is
            // not known in advance.
            switch (SelectType)
            {
                case AIScriptTokenArgType.RANDOM_SELECT:
                    TargetLifePredictionForRandomSelect(target, owner, field, playPtn, situation, targetLifeRecord);
                    break;
                case AIScriptTokenArgType.ALL_SELECT:
                    TargetLifePredictionForAllSelect(target, owner, field, playPtn, situation, targetLifeRecord);
                    break;
            }
        }

        private void TargetLifePredictionForAllSelect(AIVirtualCard target, AIVirtualCard owner,
            AIVirtualField field, List<int> playPtn, AISituationInfo situation, LifeRecord targetLifeRecord)
        {
            // Leaders and cards that fail the filters are never bounced, so their lives are kept.
            if (target.IsLeader ||
                !AIFilteringUtility.CheckMatchTargetFiltering(target, field.CardListSet.BothClassAndInplayCards,
                    Filters, playPtn, owner, situation))
            {
                return;
            }

            // Independent cards keep their life. Every other matching card is predicted at 0
            // current life.
            if (!target.IsIndependent)
            {
                targetLifeRecord.CurrentLife = 0;
            }
        }

        private void TargetLifePredictionForRandomSelect(AIVirtualCard target, AIVirtualCard owner,
            AIVirtualField field, List<int> playPtn, AISituationInfo situation, LifeRecord targetLifeRecord)
        {
            // Independent cards are skipped before any candidate lookup.
            if (target.IsIndependent)
            {
                return;
            }

            List<AIVirtualCard> candidates =
                GetTargetsFromField(owner, field, playPtn, situation, true);
            int selectCount = GetSelectCount(owner, field, playPtn, situation);

            // A random bounce is predicted only when it is certain to hit the card. With 2
            // candidates and a select count of 3, both are zeroed. With 4 candidates and a count
            // of 2, none are predicted.
            if (candidates.Count <= selectCount && candidates.Contains(target))
            {
                targetLifeRecord.CurrentLife = 0;
            }
        }

        public override void MultipleTargetLifePrediction(List<AIVirtualCard> targetList, AIVirtualCard owner,
            AIVirtualField field, List<int> playPtn, AISituationInfo situation, List<LifeRecord> lifeList)
        {
            if (SelectType != AIScriptTokenArgType.ALL_SELECT)
            {
                return;
            }

            // targetList and lifeList are matched by index, so lifeList[i] must hold the record
            // for targetList[i].
            for (int i = 0; i < targetList.Count; i++)
            {
                AIVirtualCard currentCard = targetList[i];
                LifeRecord currentCardLife = lifeList[i];

                if (!currentCard.IsLeader && AIFilteringUtility.CheckMatchTargetFiltering(currentCard,
                        field.CardListSet.BothClassAndInplayCards, Filters, playPtn, owner, situation) &&
                    !currentCard.IsIndependent)
                {
                    currentCardLife.CurrentLife = 0;
                }
            }
        }

        protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
        {
            // Candidates come from the in-play cards of both sides, without the class entries in
            // BothClassAndInplayCards.
            return field.CardListSet.BothInplayCards;
        }
    }
}
