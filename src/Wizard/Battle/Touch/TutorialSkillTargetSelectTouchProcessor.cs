/*
 * Skill target selection for the tutorial, where the tutorial manager decides which card may be
 * picked. The base constructor receives selectSkills as both the skill list and the pending list,
 * with no transform card or same-skill list. End commits only a card allowed by the current
 * select-self or select-enemy action and hands off; otherwise it cancels. SetTouchable is empty,
 * so the base's empty-tap path never blocks touches.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Tutorial;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class TutorialSkillTargetSelectTouchProcessor : SkillTargetSelectTouchProcessor
    {
        private readonly TutorialBattleMgrBase _tutorialBattleMgr;

        public TutorialSkillTargetSelectTouchProcessor(
            TutorialBattleMgrBase tutorialBattleMgr,
            BattleCardBase actCard,
            List<SkillBase> selectSkills,
            Prediction prediction,
            List<BattleCardBase> selectCards,
            bool isEvolve) : base(tutorialBattleMgr, 
            actCard, 
            selectSkills, 
            selectSkills, 
            prediction, 
            selectCards, 
            isEvolve, 
            null,
            null)
        {
            _tutorialBattleMgr = tutorialBattleMgr;
        }

        public override VfxWith<ITouchProcessor> End()
        {
            var operateManager = _tutorialBattleMgr.OperateMgr;
            
            // Only a card the current tutorial action allows is committed; the base's complete and
            // stop flags are not consulted.
            if (IsCardCurrentSpellSelectTarget(_selectedCard))
            {
                // カードタッチによる終了
                SequentialVfxPlayer vfx = SequentialVfxPlayer.Create(
                    operateManager.BattleCardSelect(_actCard, _selectedCard, isPlayCard: true, isRecordCard: true, false),
                    DisableClassInformationIsSelectVfx()
                );

                ITouchProcessor touchProcessor = CreateAfterSelectTouchProcessor();
                EnableTurnEndButton(true);
            return new VfxWith<ITouchProcessor>(vfx, touchProcessor);
            }
            else
            {
                // キャンセルによる終了
                operateManager.SelectCancel(_actCard, isEvolve: false, isServer: true, completed: false, isTransformSkill: false);
            }
            // The cancel path returns no next processor.
            return new VfxWith<ITouchProcessor>(NullVfx.GetInstance(), null);
        }

        protected override void SetTouchable(bool enable)
        {
        }

        /// <summary>
        /// Ends only on a release over an allowed card, so the base's stop and complete flags never
        /// end a tutorial selection.
        /// </summary>
        public override bool CheckIsEnd()
        {
            return _inputMgr.IsUp() && IsCardCurrentSpellSelectTarget(_selectedCard);
        }

        private bool IsCardCurrentSpellSelectTarget(BattleCardBase selectedCard)
        {
            return selectedCard != null &&
                   (_tutorialBattleMgr.IsCardSelectableDuringCurrentAction(selectedCard, TutorialAction.ActionType.SELECT_SELF)
                   || _tutorialBattleMgr.IsCardSelectableDuringCurrentAction(selectedCard, TutorialAction.ActionType.SELECT_ENEMY));
        }
    }
}
