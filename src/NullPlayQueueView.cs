/*
 * A play-queue view that shows nothing. Adding a card yields the shared null vfx, removing does
 * nothing, and every card counts as played at once. All geometry values are zero.
 */
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class NullPlayQueueView : PlayQueueViewBase {
    /// <summary>
    /// Uses the base's parameterless constructor, so battleCamera is not passed on.
    /// </summary>
    public NullPlayQueueView(BattleCamera battleCamera) {
    }

    public override VfxBase AddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isSelectTarget, bool isChoice) {
        return NullVfx.GetInstance();
    }

    public override VfxBase InstantAddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isChoice, bool isFocus) {
        return NullVfx.GetInstance();
    }

    /// <summary>
    /// ForceRemoveCardFromView is not overridden, so the base version still runs for this view.
    /// </summary>
    public override void RemoveCardFromView(IBattleCardView cardViewToRemov, bool keepLayer=false) {
    }

    /// <summary>
    /// Always true, so callers never take a queueing path for this view.
    /// </summary>
    protected override bool IsCardPlayedInstantly(bool forceCardIntoPlayQueue) {
        return true;
    }

    protected override BattlePlayerBase BattlePlayerBase {
        get { return BattleManagerBase.GetIns().BattlePlayer; }
    }

    protected override float RotationAmount {
        get { return 0; }
    }

    protected override Vector3 ScreenTopCornerPosition {
        get { return Vector3.zero; }
    }

    protected override Vector3 ScreenBottomCornerPosition {
        get { return Vector3.zero; }
    }

    protected override Vector3 GetScreenTopCornerOffset(float aspectRation) {
        return Vector3.zero;
    }

    protected override Vector3 GetScreenBottomCornerOffset(float aspectRation) {
        return Vector3.zero;
    }
}
