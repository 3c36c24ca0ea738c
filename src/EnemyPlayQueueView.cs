/*
 * Shows cards played by the opponent, taking the right-hand side of the screen. When a card cannot
 * be shown at once, its move into the cut-in container, its relayering and its entry into the play
 * queue all happen during playback, not when the sequence is built. Removing a card returns it to
 * the battlefield layer.
 */
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class EnemyPlayQueueView : PlayQueueViewBase {
    public EnemyPlayQueueView(BattleCamera battleCamera) : base(battleCamera) {
    }

    /// <summary>
    /// The base always gets keepLayer false, so the layer reset here is controlled only by this
    /// override's keepLayer.
    /// </summary>
    public override void RemoveCardFromView(IBattleCardView cardViewToRemove, bool keepLayer=false) {
        base.RemoveCardFromView(cardViewToRemove, false);
        if (!keepLayer)
        {
            MotionUtils.SetLayerAll(cardViewToRemove.GameObject, (int)Global.Layer.BATTLE_FIELD_OBJECT);
        }
    }

    public override void ForceRemoveCardFromView(IBattleCardView cardViewToRemove)
    {
        base.ForceRemoveCardFromView(cardViewToRemove);
        MotionUtils.SetLayerAll(cardViewToRemove.GameObject, (int)Global.Layer.BATTLE_FIELD_OBJECT);
    }

    /// <summary>
    /// Returns the shared null vfx in recovery mode. isChoice does not change the steps built here.
    /// </summary>
    public override VfxBase AddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isSelectTarget, bool isChoice) {
        if (BattleManagerBase.GetIns().IsRecovery) {
            return NullVfx.GetInstance();
        }
        var vfx = SequentialVfxPlayer.Create(new VfxBase[] { });

        // The played-card effect is shown only to an admin watcher; a normal opponent's play
        // starts straight at the focus step.
        if (GameMgr.GetIns().IsAdminWatch) {
            vfx.Register(InstantVfx.Create(() => {
                PlayPlayedCardEffect(playedCardView);
            }));
        }

        // Focuses the card for 0.5 s, passing along whether a target is being selected.
        vfx.Register(new EnemySummonCardFocusVfx(playedCardView, 0.5f, isSelectTarget));

        if (IsCardPlayedInstantly(forceCardIntoPlayQueue)) {
            vfx.Register(InstantVfx.Create(() => {
                playedCardView._isCardQueuedToBePlayed = true;
            }));
        }
        else {
            // The wrap object is switched off while the card is reparented under the cut-in
            // container and moved to the low-priority effect layer. It is switched back on
            // afterwards, so the card is never shown half-moved.
            vfx.Register(InstantVfx.Create(() =>
            {
                playedCardView.CardWrapObject.SetActive(false);
                playedCardView.Transform.parent = BattleManagerBase.GetIns().CutInContainer.transform;
                MotionUtils.SetLayerAll(playedCardView.GameObject, (int)Global.Layer.LOW_PRIORITY_EFFECT);
                playedCardView.CardWrapObject.SetActive(true);
            }));
            // Unlike the player side, the card is queued when this step plays, so it joins the
            // queue only after the focus and relayer steps finish.
            vfx.Register(InstantVfx.Create(() => {
                AddCardToQueue(playedCardView);
            }));
            vfx.Register(WaitUntilCardIsInQueueVfx(playedCardView));
        }

        return vfx;
    }

    /// <summary>
    /// Same as the normal path, but the focus takes 0 s, no target selection is shown and no admin
    /// effect is played.
    /// </summary>
    public override VfxBase InstantAddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isChoice, bool isFocus) {
        if (BattleManagerBase.GetIns().IsRecovery) {
            return NullVfx.GetInstance();
        }
        var vfx = SequentialVfxPlayer.Create(new VfxBase[] { });

        vfx.Register(new EnemySummonCardFocusVfx(playedCardView, 0, false));

        if (IsCardPlayedInstantly(forceCardIntoPlayQueue)) {
            vfx.Register(InstantVfx.Create(() => {
                playedCardView._isCardQueuedToBePlayed = true;
            }));
        }
        else {
            vfx.Register(InstantVfx.Create(() => {
                playedCardView.CardWrapObject.SetActive(false);
                playedCardView.Transform.parent = BattleManagerBase.GetIns().CutInContainer.transform;
                MotionUtils.SetLayerAll(playedCardView.GameObject, (int)Global.Layer.LOW_PRIORITY_EFFECT);
                playedCardView.CardWrapObject.SetActive(true);
            }));
            vfx.Register(InstantVfx.Create(() => {
                AddCardToQueue(playedCardView);
            }));
            vfx.Register(WaitUntilCardIsInQueueVfx(playedCardView));
        }

        return vfx;
    }

    protected override BattlePlayerBase BattlePlayerBase {
        get { return BattleManagerBase.GetIns().BattleEnemy; }
    }

    /// <summary>
    /// Positive spin, the opposite direction to the player side's -360.
    /// </summary>
    protected override float RotationAmount {
        get { return 360f; }
    }

    /// <summary>
    /// Screen corners on the right edge (x = Screen.width), with depths 1.35 and 1.55 for top and
    /// bottom.
    /// </summary>
    protected override Vector3 ScreenTopCornerPosition {
        get { return new Vector3(Screen.width, Screen.height, 1.35f); }
    }

    protected override Vector3 ScreenBottomCornerPosition {
        get { return new Vector3(Screen.width, 0, 1.55f); }
    }

    /// <summary>
    /// The negative x moves the anchor 220 units left from the right edge; the player side mirrors
    /// this with +220.
    /// </summary>
    protected override Vector3 GetScreenTopCornerOffset(float aspectRatio) {
        return new Vector3(-220,
                           -200 * CalculateAspectRatioMultiplier(aspectRatio) - 50 * CalculateInverseAspectRatioMultiplier(aspectRatio),
                           0);
    }

    protected override Vector3 GetScreenBottomCornerOffset(float aspectRatio) {
        return new Vector3(-140,
                           50 * CalculateInverseAspectRatioMultiplier(aspectRatio) + 50 * CalculateAspectRatioMultiplier(aspectRatio),
                           0);
    }
}
