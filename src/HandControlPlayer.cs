/*
 * Lays out the local player's hand and tracks whether its faces are shown. In watch mode the
 * constructor reads IsHandCardInvisible; if it is set, it registers a CanNotTouchCardVfx and
 * starts Invisible, otherwise Visible. RearrangeHand and HideHand filter cards the same way,
 * recalculate slots for the count, and skip cards that are moving while still advancing the index.
 * Each remaining card is tweened to its slot, turned face down when the hand is not visible.
 * HideHand flips the visibility before moving the cards, then starts or ends the vfx to match.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class HandControlPlayer : HandControl
{
    private CanNotTouchCardVfx _canNotTouchCardVfx;

    private static readonly Vector3 CARD_FRONT_ROTATION = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Added to a slot rotation, this turns the card 180 degrees about Y so its back faces the
    /// camera.
    /// </summary>
    private static readonly Vector3 CARD_BACK_ROTATION = new Vector3(0f, 180f, 0f);
    private static readonly Vector3 HAND_POS_PLAYER = new Vector3(500, -510f, 10f);

    public override Vector3 BaseHandPos { get { return HAND_POS_PLAYER; } }

    public HandControlPlayer(GameObject gameObject, BattleCamera battleCamera) : base(gameObject, battleCamera)
    {
        if (GameMgr.GetIns().IsWatchBattle)
        {
            var networkWatchBattleMgr = BattleManagerBase.GetIns() as NetworkWatchBattleMgr;
            if (networkWatchBattleMgr.IsHandCardInvisible)
            {
                _canNotTouchCardVfx = new CanNotTouchCardVfx(true, false);
                BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(_canNotTouchCardVfx);
            }
            // Watch mode follows the manager's flag, and every other mode always starts with the
            // hand visible.
            _handVisible = networkWatchBattleMgr.IsHandCardInvisible ? HandVisible.Invisible : HandVisible.Visible;
        }
        else
        {
            _handVisible = HandVisible.Visible;
        }
    }

    protected override HandTRSCalculatorBase CreateHandCardTRSCalculator(ArrangeType type)
    {
        if (GameMgr.GetIns().IsWatchBattle)
        {
            type = ArrangeType.Flat;
        }

        if(type == ArrangeType.Flat)
        {
            return new HandTRSCalculatorPlayerFlat(this.BaseHandPos);
        }
        else
        {
            // Only the fan calculator takes the battle camera.
            return new HandTRSCalculatorPlayerFan(this.BaseHandPos, this._battleCamera);
        }
    }

    public override void RearrangeHand(float time, List<IBattleCardView> battleCardViewList)
    {
        List<IBattleCardView> targetList = battleCardViewList.Where(c => c._hasCardEnteredPlayQueue == false).ToList() as List<IBattleCardView>;
		targetList = targetList.FindAll( cardView => cardView.isHiddenFromHandView == false );

        int index = 0;// ターゲットカードのインデックス情報
        GameObject go;

        RecalculateTRS(targetList.Count);

        foreach (IBattleCardView cardView in targetList)
        {
            go = cardView.GameObject;

            //動かしてる時は再配置しない
            if (cardView.GetIsOnMove())
            {
                // The slot still counts for the skipped card, so later cards keep their places.
                // With three cards and card 1 moving, card 2 still goes to slot 2.
                ++index;//移動中で、リストに値のあるものがあればスキップさせるためindexを更新
                continue;
            }

            iTween.Stop(go);
            iTween[] itweens = go.GetComponents<iTween>();
            foreach (iTween itw in itweens)
            {
                GameObject.DestroyImmediate(itw);
            }

            {
                // There is no snap branch here, so every card that is not moving is tweened with
                // the given time.
                iTween.MoveTo(go,
                    iTween.Hash("position", this._cardPos[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
                // The face-down offset is added to the slot rotation. A slot of (0, 0, 5) becomes
                // (0, 180, 5) when the hand is hidden.
                iTween.RotateTo(go,
                    iTween.Hash("rotation", this._cardRot[index] + (IsVisibleHand() ? CARD_FRONT_ROTATION : CARD_BACK_ROTATION),
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
                iTween.ScaleTo(go,
                    iTween.Hash("scale", this._cardScale[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
            }

            ++index;
        }
    }

    public override void HideHand(float time, List<IBattleCardView> battleCardViewList)
    {
        var targetList = battleCardViewList.Where(c => c._hasCardEnteredPlayQueue == false).ToList();
		targetList = targetList.FindAll( cardView => cardView.isHiddenFromHandView == false );

        int index = 0;// ターゲットカードのインデックス情報
        GameObject go;

        RecalculateTRS(targetList.Count);

        // This toggles the state: Visible becomes Invisible and the reverse. It must happen before
        // the loop so the rotations use the new state.
        _handVisible = IsVisibleHand() ? HandVisible.Invisible : HandVisible.Visible;

        foreach (IBattleCardView cardView in targetList)
        {
            go = cardView.GameObject;

            //動かしてる時は再配置しない
            if (cardView.GetIsOnMove())
            {
                // Same index rule as in RearrangeHand, so a moving card keeps its slot reserved.
                ++index;//移動中で、リストに値のあるものがあればスキップさせるためindexを更新
                continue;
            }

            {
                iTween.MoveTo(go,
                    iTween.Hash("position", this._cardPos[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
                iTween.RotateTo(go,
                    iTween.Hash("rotation", this._cardRot[index] + (IsVisibleHand() ? CARD_FRONT_ROTATION : CARD_BACK_ROTATION),
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
                iTween.ScaleTo(go,
                    iTween.Hash("scale", this._cardScale[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutQuad));
            }

            ++index;
        }

        // The vfx follows the new state. A visible hand ends and clears it. A hidden hand
        // registers one only if none exists, which keeps repeated toggles from stacking effects.
        if (IsVisibleHand())
        {
            if (_canNotTouchCardVfx != null)
            {
                _canNotTouchCardVfx.End(false);
                _canNotTouchCardVfx = null;
            }
        }
        else if (_canNotTouchCardVfx == null)
        {
            _canNotTouchCardVfx = new CanNotTouchCardVfx(true, false);
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(_canNotTouchCardVfx);
        }
    }
}
