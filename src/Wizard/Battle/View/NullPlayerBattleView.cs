/*
 * Derives a BattlePlayerView whose hand, in-play and play-queue parts are Null views and whose
 * turn-end, selection and attack-preparation overrides show nothing, returning the NullVfx object
 * where an effect is expected.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;
namespace Wizard.Battle.View {
public class NullPlayerBattleView : BattlePlayerView {
    /// <summary>
    /// Passes null to the base constructor, then sets the hand and queue views through the
    /// overridden factories and the in-play view directly.
    /// </summary>
    public NullPlayerBattleView() : base(null) {
        HandView = CreateHandView(null);
        InPlayView = new NullInPlayView();
        PlayQueueView = CreatePlayQueueView();
    }

    public override VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol)
    {
        return NullVfx.GetInstance();
    }

    public override void ShowTurnEndPulseEffect() { }

    public override VfxBase HideTurnEndPulseEffect()
    {
        return NullVfx.GetInstance();
    }

    public override void ShowTurnEndButton(bool showEffect) { }
    public override void HideTurnEndButton() { }
    public override VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
    {
        return NullVfx.GetInstance();
    }

    /// <summary>
    /// The factory overrides ignore their GameObject argument and return fresh Null views.
    /// </summary>
    protected override HandViewBase CreateHandView(GameObject gameObject) {
        return new NullHandView();
    }

    protected override InPlayViewBase CreateInPlayView(GameObject gameObject) {
        return new NullInPlayView();
    }

    protected override PlayQueueViewBase CreatePlayQueueView() {
        return new NullPlayQueueView(null);
    }
}
}
