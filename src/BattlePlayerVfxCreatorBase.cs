/*
 * Builds the player-status animations: a cost spend, an evolve-point update and a card draw. Each
 * is returned as a vfx object for the caller to play. A shared battle view supplies the status
 * panel that the PP update writes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class BattlePlayerVfxCreatorBase : IBattlePlayerVfxCreator {
    private readonly IBattlePlayerView m_battleView;

    public BattlePlayerVfxCreatorBase(IBattlePlayerView battleView) {
        m_battleView = battleView;
    }

    /// <summary>
    /// The cost label effect and the PP number update are started together in parallel, not one
    /// after the other.
    /// </summary>
    public VfxBase CreateUsePp(int pp, int maxPp, Vector3 labelPosition) {
        return ParallelVfxPlayer.Create(
            // label
            new LoadAndPlayEffectVfx(Global.EffectName.CMN_UI_COST_1, null, labelPosition),
            // pp value
            InstantVfx.Create(() => {
                m_battleView.StatusParentPanel.GetComponent<IStatusPanelControl>().SetPp(pp, maxPp);
            })
        );
    }

    public VfxBase CreateUpdateEp(int evolCount, int evolveWaitTurnCount) {
        return new UpdateEpVfx(m_battleView, evolCount, evolveWaitTurnCount);
    }

    /// <summary>
    /// Cost refreshes come first, then the draw animation, then the end-of-draw step. With no
    /// cards, only the last two are registered.
    /// </summary>
    public VfxBase CreateCardDraw(IEnumerable<BattleCardBase> cards) {
        var vfx = SequentialVfxPlayer.Create(new VfxBase[] { });

        foreach (var card in cards) {
            // Only cards whose current cost differs from their base cost get a refresh.
            if (card.BaseCost != card.Cost) {
                // Cost and hand state are copied here, so the refresh shows the values at creation
                // time even if the card changes before playback.
                int cost  = card.Cost;
                bool hand = card.IsInHand;
                vfx.Register(InstantVfx.Create(() => {
                    card.BattleCardView.UpdateCost(cost, true, true, hand);
                }));
            }
        }

        vfx.Register(new PlayerDrawCardVfx(cards, false));
        vfx.Register(new PlayerEndDrawVfx(cards));

        return vfx;
    }
}
