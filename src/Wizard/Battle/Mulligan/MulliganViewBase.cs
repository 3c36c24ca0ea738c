using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// How the opening hand lies on the mulligan screen: the cards side by side in the keep zone,
    /// a card put back lower, in the zone of cards put back; and what follows a card dragged to
    /// the other zone.
    /// </summary>
    public class MulliganViewBase
    {
        /// <summary>Distance between two cards of the row.</summary>
        public const float CARD_SPACING = 1.6f;
        /// <summary>How much lower a card put back lies.</summary>
        public const float ABANDON_OFFSET_Y = -1.2f;
        /// <summary>Seconds a card takes to reach its place.</summary>
        public const float CARD_MOVE_TIME = 0.25f;

        protected readonly GameObject _keepZone;
        protected readonly MulliganInfoControl _mulliganInfo;

        /// <summary>Raised when a card has been dragged to the other zone; the effects given play then.</summary>
        public event Func<VfxBase> OnMulliganDragSuccess;

        public MulliganViewBase(GameObject keepZone, MulliganInfoControl mulliganInfo)
        {
            _keepZone = keepZone;
            _mulliganInfo = mulliganInfo;
        }

        public GameObject KeepZone { get { return _keepZone; } }

        /// <summary>Where the card at the index lies in the zone (the row is centred on the zone).</summary>
        public static Vector3 GetCardPosition(int index, bool isAbandon)
        {
            float x = (index - (BattlePlayerBase.FIRST_HAND_COUNT - 1) * 0.5f) * CARD_SPACING;
            return new Vector3(x, isAbandon ? ABANDON_OFFSET_Y : 0f, 0f);
        }

        /// <summary>Moves a card of the opening hand to its place in the keep zone (or lower, put back).</summary>
        public static VfxBase MoveCardToMulliganZone(BattleCardBase card, GameObject keepZone, int index, MulliganInfoControl mulliganUI, bool isAbandon)
        {
            var cardObject = card.BattleCardView.GameObject;
            if (cardObject == null)
            {
                return NullVfx.GetInstance();
            }
            var position = GetCardPosition(index, isAbandon);
            return SequentialVfxPlayer.Create(
                InstantVfx.Create(() =>
                {
                    if (keepZone != null && cardObject.transform.parent != keepZone.transform)
                    {
                        cardObject.transform.SetParent(keepZone.transform);
                    }
                    iTween.Stop(cardObject);
                    iTween.MoveTo(cardObject, iTween.Hash("position", position, "time", CARD_MOVE_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
                }),
                WaitVfx.Create(CARD_MOVE_TIME));
        }

        /// <summary>Lays the opening hand out in the keep zone.</summary>
        public VfxBase SortFirstDrawsToKeepZone(IList<BattleCardBase> firstDraws)
        {
            return new PlayerMulliganCardSortOutVfx(_keepZone, firstDraws, _mulliganInfo);
        }

        /// <summary>The effects that follow a card dragged to the other zone.</summary>
        public VfxBase DragSuccess()
        {
            return OnMulliganDragSuccess.GetAllFuncVfxResults();
        }
    }
}
