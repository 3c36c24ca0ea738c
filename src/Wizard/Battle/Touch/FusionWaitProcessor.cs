/*
 * Waits on the fusion play dialog that SetCardProcessor moves to when fusion confirmation is on,
 * then reuses that class's choice of next processor. The constructor opens the dialog; its OK
 * callback sets _isOkClicked and its close callback clears _isOpenDialog. Start prepares any
 * accelerate or crystallize transform and blocks touch, and CheckIsEnd waits until the dialog has
 * closed while the application has focus. End then either sets the card and passes it on through
 * base End, or cancels the play and restores the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class FusionWaitProcessor : SetCardProcessor
    {
        /// <summary>
        /// Starts true in the constructor; only the dialog's close callback clears it.
        /// </summary>
        private bool _isOpenDialog;
        /// <summary>
        /// Set only by the dialog's OK button; End checks it to tell an accept from a close.
        /// </summary>
        private bool _isOkClicked;
        private CanNotTouchCardVfx _canNotTouchVfx;
        private DialogBase _dialog;

        /// <summary>
        /// The dialog opens here rather than in Start, so it is already showing when the processor
        /// is created by SetCardProcessor.End.
        /// </summary>
        public FusionWaitProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, List<SkillBase> selectSkills, Prediction prediction, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc)
            : base(battleMgr, actCard, selectSkills, prediction, getSkillTargetSelectTouchProcessorFunc)
        {
            _isOpenDialog = true;
            _dialog = _battleManager.BattlePlayer.PlayerBattleView.ShowFusionCardPlayDialog(
                new EventDelegate(() => { _isOkClicked = true; }),
                () => { _isOpenDialog = false; }
            );
        }
        /// <summary>
        /// Prepares the transform card like base Start but calls no InitSetCard; End does that
        /// after the dialog is accepted.
        /// </summary>
        public override VfxBase Start()
        {
            // 前処理がSetCardと同じで終了するかどうかの差異

            // 加速・結晶化
            var accTransformSkill = _actCard.GetAccelerateOrCrystallizeTransformSkill();
            if (accTransformSkill != null)
            {
                _transformCard = _battleManager.CreateTransformCardRegisterVfx(accTransformSkill.SkillPrm.ownerCard, accTransformSkill.TransformId, accTransformSkill.SkillPrm.ownerCard.IsPlayer, null);
                _transformSkills = _transformCard.GetSelectTypeSkill(false, false, false, false);
            }
            // Touch stays blocked while the dialog is open; End lifts the block on both branches.
            _canNotTouchVfx = new CanNotTouchCardVfx(true);
            _battleManager.VfxMgr.RegisterImmediateVfx(_canNotTouchVfx);
            return NullVfx.GetInstance();
        }
        public override bool CheckIsEnd()
        {
            // Example: the dialog closes while the app is in the background, so the step does not
            // end until focus returns.
            return (!_isOpenDialog) && UIManager.GetInstance().ApplicationHasFocus;
        }

        public override VfxWith<ITouchProcessor> End()
        {
            var hasFocus = UIManager.GetInstance().ApplicationHasFocus;
            // Losing focus or a forced end closes a dialog that is still open, and the cancel
            // branch below follows.
            if (!hasFocus || _battleManager.TouchControl.IsForceEnd)
            {
                if (_dialog != null && _dialog.IsOpen())
                {
                    _dialog.Close();
                }
            }

            var vfx = SequentialVfxPlayer.Create();
            // The play goes on only with OK pressed, no forced end and focus held; any other close
            // counts as a cancel.
            if (_isOkClicked && !_battleManager.TouchControl.IsForceEnd && hasFocus)
            {
                if (_canNotTouchVfx != null)
                {
                    _canNotTouchVfx.End(false);
                }
                // The card is set here only if it has selectable skills and is not yet in the play
                // queue, so an already queued card is not set twice.
                if (_selectSkills.IsNotNullOrEmpty() && !_battlePlayer.BattleView.PlayQueueView.IsCardInQueue(_actCard.BattleCardView))
                {
                    //　準備OFキャンセルと同時にタッチするとエラーが出るのでここでカードに対して準備OFF
                    vfx.Register(SequentialVfxPlayer.Create(
                        _operateMgr.InitSetCard(_actCard, _battlePlayer.IsSelfTurn, _selectSkills.IsNotNullOrEmpty(), false, false, _transformSkills != null && _transformSkills.Count() > 0, true, false)
                    ));
                }

                // Base End runs with _isConfirmFusion false for this type, so it routes to choice,
                // transform, target selection or PlayCardProcessor and never back to this dialog;
                // its vfx plays after the set-up above.
                var vfxWith = base.End();
                vfx.Register(vfxWith.Vfx);
                return new VfxWith<ITouchProcessor>(vfx, vfxWith.Value);
            }
            else
            {
                // Cancel undoes the set: it clears the selection list, cancels the select,
                // restores the log button, turn end button and menu, and force-stops the select
                // view.
                vfx.Register(InstantVfx.Create(() =>
                {
                    _battleManager.BattlePlayer.PlayerBattleView.ClearSelectCardList();
                    _battleManager.OperateMgr.SelectCancel(_actCard);
                    BattleLogManager.GetInstance().EnableButton();
                    _battleManager.BattlePlayer.PlayerBattleView.ShowTurnEndButton(false);
                    _battleManager.BattleUIContainer.EnableMenu();
                    _battleManager.BattlePlayer.PlayerBattleView.ForceStopShowSelect();
                }));
                vfx.Register(InstantVfx.Create(() =>
                {
                    if (_canNotTouchVfx != null)
                    {
                        _canNotTouchVfx.End(false);
                    }
                }));
                return new VfxWith<ITouchProcessor>(vfx);
            }
        }
    }
}
