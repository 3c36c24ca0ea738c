/*
 * Runs the mulligan drag for a tutorial battle and reports the drag's progress to the tutorial
 * manager. The constructor subscribes the manager's handlers for entering and leaving the abandon
 * zone and for a successful drag. MoveMulliganCard keeps a flag so that each crossing into or out
 * of the zone raises one event, not one per pointer move, and PutDownCard clears that flag. Cards
 * can only be dragged when the tutorial's current action permits it.
 */
using System;
using Cute;
using UnityEngine;
using Wizard.Battle.Tutorial;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    public class TutorialMulliganOperateControl : MulliganOperateControl
    {
        private event Action OnEnterMulliganAbandonZone;
        private event Action OnExitMulliganAbandonZone;

        private bool _isCardTouchingAbandonZone;
        private readonly TutorialBattleMgrBase _tutorialBattleMgrBase;

        public TutorialMulliganOperateControl(PlayerMulliganCtrl mulliganCtrl, TutorialBattleMgrBase tutorialBattleMgrBase) : base(mulliganCtrl)
        {
            _tutorialBattleMgrBase = tutorialBattleMgrBase;
            OnEnterMulliganAbandonZone += tutorialBattleMgrBase.OnEnterMulliganAbandonZone;
            OnExitMulliganAbandonZone += tutorialBattleMgrBase.OnExitMulliganAbandonZone;
            _mulliganView.OnMulliganDragSuccess += tutorialBattleMgrBase.OnMulliganDragSuccess;
        }

        protected override void MoveMulliganCard(Vector3 mousePosition)
        {
            base.MoveMulliganCard(mousePosition);
            if (IsTouchingAbandonZone(mousePosition, false))
            {
                // Enter fires only on the change from outside to inside, so moving within the zone
                // does not notify again.
                if (!_isCardTouchingAbandonZone)
                {
                    _isCardTouchingAbandonZone = true;
                    OnEnterMulliganAbandonZone.Call();
                }
            }
            else if (_isCardTouchingAbandonZone)
            {
                _isCardTouchingAbandonZone = false;
                OnExitMulliganAbandonZone.Call();
            }
        }

        protected override VfxBase PutDownCard()
        {
            // Cleared before the card is put down so the next drag starts as outside; no exit
            // event is raised here.
            _isCardTouchingAbandonZone = false;
            return base.PutDownCard();
        }

        protected override bool IsCardDraggable(BattleCardBase hitCard)
        {
            // A card must pass both the base rule and the tutorial's permission for the
            // MULLIGAN_DRAG action.
            return base.IsCardDraggable(hitCard) &&
                   _tutorialBattleMgrBase.IsCardSelectableDuringCurrentAction(hitCard, TutorialAction.ActionType.MULLIGAN_DRAG);
        }
    }
}
