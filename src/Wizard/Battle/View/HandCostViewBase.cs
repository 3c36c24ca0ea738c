/*
 * Shared base for hand cost displays. It holds the view, the callbacks that say whether fixed-use
 * cost applies and whether the card can act, and the fixed-use state from the last update. From
 * these it decides when a cost switch effect should play.
 */
using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View {
  public abstract class HandCostViewBase : IHandCostView {
    protected System.Func<int, bool> _funcIsFixedUseEnable;
    protected System.Func<bool> _funcIsActionCard;
    protected System.Func<bool> _getIsInPlayQueue;
    protected IBattleCardView _view;
    protected bool _isPrevFixedUseEnable;

    public HandCostViewBase(IBattleCardView view, Func<int, bool> funcIsFixedUseEnable, Func<bool> funcIsInHandNoDraw, Func<bool> getIsInPlayQueue) {
      _view = view;
      _funcIsFixedUseEnable = funcIsFixedUseEnable;
      // The funcIsInHandNoDraw callback is stored as the action-card check used before any switch
      // effect.
      _funcIsActionCard = funcIsInHandNoDraw;
      _getIsInPlayQueue = getIsInPlayQueue;
    }

    public abstract void OnEnter();
    public abstract void OnExit();
    public abstract void UpdateCost(int cost, int fixedUseCos, bool isGenerateInHand, bool playEffect);
    public abstract void UpdateCostWithoutFixedUse(int cost);
    public abstract void InitAnim();

    protected void CreateCostSwitchEffect(bool isGenerateInHand) {
      // No switch effect is created for a card this check rejects.
      if (!_funcIsActionCard()) {
        return;
      }

      ImmediateVfxMgr.GetInstance().Register(new CostSwitchVfx(_view, _funcIsActionCard, _getIsInPlayQueue, isGenerateInHand));
    }

    protected bool IsCreateEffect(bool isFixedUseEnable, int cost, int prevCost) {
      // With fixed use on, a change from cost 2 to cost 3 plays the effect. With it off both
      // times, the same change does not. A flip of fixed use in either direction plays the effect
      // whatever the cost.
      return (isFixedUseEnable && cost != prevCost) || _isPrevFixedUseEnable != isFixedUseEnable;
    }
  }
}
