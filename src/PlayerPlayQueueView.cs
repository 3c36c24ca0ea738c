/*
 * Shows cards played by the local player, taking the left side of the screen. A card is played at
 * once only when the base allows it and no other effects are still running; otherwise it waits in
 * the play queue. Queueing and iTween stopping happen while the sequence is being built. Rotation
 * resets and focus animations run when it plays.
 */
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class PlayerPlayQueueView : PlayQueueViewBase {
    public PlayerPlayQueueView(BattleCamera battleCamera) : base(battleCamera) {
    }

    /// <summary>
    /// Requiring VfxMgr.IsEnd makes plays made while earlier animations are still running go to the
    /// queue.
    /// </summary>
    protected override bool IsCardPlayedInstantly(bool forceCardIntoPlayQueue) {
        return base.IsCardPlayedInstantly(forceCardIntoPlayQueue) && BattleManagerBase.GetIns().VfxMgr.IsEnd;
    }

    public override VfxBase AddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isSelectTarget, bool isChoice) {
        var vfx = SequentialVfxPlayer.Create(new VfxBase[] { });

        if (!BattleManagerBase.GetIns().IsRecovery) {
            vfx.Register(InstantVfx.Create(() => {
                playedCardView.Transform.rotation = Quaternion.Euler(Global.CARD_BATTLE_ROTATION);
                PlayPlayedCardEffect(playedCardView);
            }));
        }

        // Choice cards skip the queue even when other effects are still running.
        if (IsCardPlayedInstantly(forceCardIntoPlayQueue) || isChoice) {
            // Stops running tweens now, before playback, so leftover motion cannot fight the focus
            // spin.
            iTween.Stop(playedCardView.GameObject);
            // Spins the card by RotationAmount (-360) while focusing for 0.5 s.
            vfx.Register(new PlayerSummonCardFocusVfx(playedCardView, RotationAmount, 0.5f));
            vfx.Register(InstantVfx.Create(() => {
                playedCardView._isCardQueuedToBePlayed = true;
            }));
        } else {
            // Runs at build time: the card moves to the cut-in layer and into the queue before any
            // step of the returned sequence plays.
            playedCardView.SetCutInLayerNormalObject();
            AddCardToQueue(playedCardView);
            vfx.Register(WaitUntilCardIsInQueueVfx(playedCardView));
        }

        return vfx;
    }

    /// <summary>
    /// Unlike AddCardToViewVfx, this plays no card effect. It only focuses when isFocus is set,
    /// using the base's ACCELERATE_REARRANGE_TIME, and queues the card without changing its layer.
    /// </summary>
    public override VfxBase InstantAddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isChoice, bool isFocus) {
        var vfx = SequentialVfxPlayer.Create(new VfxBase[] { });

        if (!BattleManagerBase.GetIns().IsRecovery) {
            vfx.Register(InstantVfx.Create(() => {
                playedCardView.Transform.rotation = Quaternion.Euler(Global.CARD_BATTLE_ROTATION);
            }));
        }

        if (IsCardPlayedInstantly(forceCardIntoPlayQueue) || isChoice) {
            iTween.Stop(playedCardView.GameObject);
            if (isFocus) {
                vfx.Register(new PlayerSummonCardFocusVfx(playedCardView, RotationAmount, ACCELERATE_REARRANGE_TIME));
            }
            vfx.Register(InstantVfx.Create(() => {
                playedCardView._isCardQueuedToBePlayed = true;
            }));
        } else {
            AddCardToQueue(playedCardView);
            vfx.Register(WaitUntilCardIsInQueueVfx(playedCardView));
        }

        return vfx;
    }

    protected override BattlePlayerBase BattlePlayerBase {
        get { return BattleManagerBase.GetIns().BattlePlayer; }
    }

    protected override float RotationAmount {
        get { return -360f; }
    }

    /// <summary>
    /// Screen corners on the left edge (x = 0), with the same depths as the opponent side.
    /// </summary>
    protected override Vector3 ScreenTopCornerPosition {
        get { return new Vector3(0, Screen.height, 1.35f); }
    }

    protected override Vector3 ScreenBottomCornerPosition {
        get { return new Vector3(0, 0, 1.55f); }
    }

    /// <summary>
    /// The positive x moves the anchor 220 units right from the left edge, mirroring the opponent's
    /// -220. The y offset uses the same formula on both sides.
    /// </summary>
    protected override Vector3 GetScreenTopCornerOffset(float aspectRatio) {
        return new Vector3(220,
                           -200 * CalculateAspectRatioMultiplier(aspectRatio) - 50 * CalculateInverseAspectRatioMultiplier(aspectRatio),
                           0);
    }

    protected override Vector3 GetScreenBottomCornerOffset(float aspectRatio) {
        return new Vector3(140,
                           50 * CalculateInverseAspectRatioMultiplier(aspectRatio) + 50 * CalculateAspectRatioMultiplier(aspectRatio),
                           0);
    }
}
