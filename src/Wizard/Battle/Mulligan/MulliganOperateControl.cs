using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The user's touches on the mulligan screen: a card of the opening hand is picked up and
    /// dragged; let go over the zone of cards put back it is marked to put back, let go elsewhere a
    /// marked card is kept again. Otherwise it goes back to its place.
    /// </summary>
    public class MulliganOperateControl
    {
        protected readonly PlayerMulliganCtrl _mulliganCtrl;
        protected readonly MulliganViewBase _mulliganView;
        private readonly InputMgr _inputMgr;
        private BattleCardBase _dragCard;

        public MulliganOperateControl(PlayerMulliganCtrl mulliganCtrl)
        {
            _mulliganCtrl = mulliganCtrl;
            _mulliganView = mulliganCtrl.MulliganView;
            _inputMgr = GameMgr.GetIns().GetInputMgr();
        }

        /// <summary>The player's opening hand.</summary>
        protected List<BattleCardBase> PlayerFirstDrawCards { get { return _mulliganCtrl.GetFirstDrawList(); } }

        /// <summary>The card being dragged, or null.</summary>
        public BattleCardBase DragCard { get { return _dragCard; } }

        /// <summary>Runs a frame of the user's touches; the effects it starts are given back.</summary>
        public VfxBase Update(Camera camera)
        {
            if (_dragCard == null)
            {
                if (_inputMgr.IsDown() && _mulliganCtrl.IsSetOnCard)
                {
                    var hit = FindTouchedCard(camera);
                    if (hit != null && IsCardDraggable(hit))
                    {
                        _dragCard = hit;
                        SetCardDragable();
                    }
                }
                return NullVfx.GetInstance();
            }
            if (_inputMgr.IsPress())
            {
                if (CanMoveCard())
                {
                    MoveMulliganCard(Input.mousePosition);
                }
                return NullVfx.GetInstance();
            }
            return PutDownCard();
        }

        private BattleCardBase FindTouchedCard(Camera camera)
        {
            var cards = PlayerFirstDrawCards.Where(c => c.BattleCardView.GameObject != null).ToList();
            var touched = TouchControl.FindTouchPositionObject(cards.Select(c => c.BattleCardView.GameObject), camera);
            return touched == null ? null : cards.FirstOrDefault(c => c.BattleCardView.GameObject == touched);
        }

        /// <summary>Only the player's opening hand may be picked up.</summary>
        protected virtual bool IsCardDraggable(BattleCardBase hitCard)
        {
            var info = _mulliganCtrl.GetMulliganInfo();
            return PlayerFirstDrawCards.Contains(hitCard) && (info == null || !info.IsPlayerReady);
        }

        protected virtual bool CanMoveCard()
        {
            return true;
        }

        /// <summary>The picked card comes to the front while it is dragged.</summary>
        protected virtual void SetCardDragable()
        {
            var cardObject = _dragCard.BattleCardView.GameObject;
            iTween.Stop(cardObject);
        }

        /// <summary>The card follows the pointer.</summary>
        protected virtual void MoveMulliganCard(Vector3 mousePosition)
        {
            var camera = BattleManagerBase.GetIns().Camera;
            if (camera == null || camera.Camera == null)
            {
                return;
            }
            var cardObject = _dragCard.BattleCardView.GameObject;
            float depth = camera.Camera.WorldToScreenPoint(cardObject.transform.position).z;
            cardObject.transform.position = camera.Camera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, depth));
        }

        /// <summary>Whether the pointer is over the zone of cards put back.</summary>
        protected bool IsTouchingAbandonZone(Vector3 mousePosition, bool isCardCenter)
        {
            var info = _mulliganCtrl.GetMulliganInfo();
            var zone = info != null ? info.GetAbandonZonePlayer() : null;
            var uiCamera = UIManager.GetInstance() != null ? UIManager.GetInstance().getCamera() : null;
            if (zone == null || uiCamera == null)
            {
                return false;
            }
            var position = mousePosition;
            if (isCardCenter && _dragCard != null && BattleManagerBase.GetIns().Camera != null && BattleManagerBase.GetIns().Camera.Camera != null)
            {
                position = BattleManagerBase.GetIns().Camera.Camera.WorldToScreenPoint(_dragCard.BattleCardView.GameObject.transform.position);
            }
            var corners = zone.worldCorners;
            var min = uiCamera.WorldToScreenPoint(corners[0]);
            var max = uiCamera.WorldToScreenPoint(corners[2]);
            return position.x >= Mathf.Min(min.x, max.x) && position.x <= Mathf.Max(min.x, max.x)
                && position.y >= Mathf.Min(min.y, max.y) && position.y <= Mathf.Max(min.y, max.y);
        }

        /// <summary>Lets go of the card: it changes zone when dropped in the other one, or goes back.</summary>
        protected virtual VfxBase PutDownCard()
        {
            var card = _dragCard;
            if (card == null)
            {
                return NullVfx.GetInstance();
            }
            bool isMarked = _mulliganCtrl.AbandonList.Contains(card);
            bool isInZone = CanMoveCard() && IsTouchingAbandonZone(Input.mousePosition, false);
            var vfx = isInZone != isMarked ? ChangeCardSide() : MoveBack(card, isMarked);
            _dragCard = null;
            return vfx;
        }

        /// <summary>The dragged card is marked to put back (or kept again) and moves to its new place.</summary>
        protected virtual VfxBase ChangeCardSide()
        {
            var card = _dragCard;
            _mulliganCtrl.RegisterAbandonCard(card);
            return SequentialVfxPlayer.Create(MoveBack(card, _mulliganCtrl.AbandonList.Contains(card)), _mulliganView.DragSuccess());
        }

        private VfxBase MoveBack(BattleCardBase card, bool isAbandon)
        {
            return MulliganViewBase.MoveCardToMulliganZone(card, _mulliganView.KeepZone, PlayerFirstDrawCards.IndexOf(card), _mulliganCtrl.GetMulliganInfo(), isAbandon);
        }
    }
}
