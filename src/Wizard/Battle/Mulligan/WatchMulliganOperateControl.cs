/*
 * Runs the mulligan while watching a battle: cards can be picked up but never moved, and changing
 * a card's side returns a no-op effect. Admins may also pick up the opponent's first-draw cards.
 */
using System.Collections.Generic;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    public class WatchMulliganOperateControl : MulliganOperateControl
    {
        private List<BattleCardBase> _opponentFirstDrawCard;

        public WatchMulliganOperateControl(PlayerMulliganCtrl playerMulliganCtrl, OpponentMulliganCtrl opponentMulliganCtrl) : base(playerMulliganCtrl)
        {
            // The opponent's first-draw list is read once here and checked on every drag.
            _opponentFirstDrawCard = opponentMulliganCtrl.GetFirstDrawList();
        }

        protected override bool IsCardDraggable(BattleCardBase hitCard)
        {
            if (GameMgr.GetIns().IsAdmin)
                return PlayerFirstDrawCards.Contains(hitCard) || _opponentFirstDrawCard.Contains(hitCard);
            return
                PlayerFirstDrawCards.Contains(hitCard);
        }

        protected override bool CanMoveCard()
        {
            return false;
        }

        protected override VfxBase ChangeCardSide()
        {
            return NullVfx.GetInstance();
        }

        protected override void SetCardDragable()
        {
            // ignored
        }
    }
}
