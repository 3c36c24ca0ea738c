/*
 * Single-number cost display. Only the normal cost label on the card template is refreshed, and
 * entering or leaving needs no work.
 */
using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View {
  public class HandCostViewSimple : HandCostViewBase {
    protected RefreshCardParamBase _refreshCost;

    public HandCostViewSimple(IBattleCardView view, Func<int, bool> funcIsFixedUseEnable, Func<bool> funcIsInHandNoDraw, Func<bool> getIsInPlayQueue): base(view, funcIsFixedUseEnable, funcIsInHandNoDraw, getIsInPlayQueue) {
      // The getter yields null while the view has no card template.
      _refreshCost = new RefreshCardParamScale(() => { return _view.CardTemplate != null ? _view.CardTemplate.NormalCostLabelTemp : null; });
    }

    public override void OnEnter() {}
    public override void OnExit() {}

    public override void UpdateCost(int cost, int fixedUseCost, bool isGenerateInHand = true, bool playEffect = true) {
      bool isFixedUseEnable = _funcIsFixedUseEnable(cost);

      // As in the fixed-use view, the comparison reads the refresher's old value, so it must come
      // before SetNewParam.
      if (playEffect && IsCreateEffect(isFixedUseEnable, cost, _refreshCost.GetNewParam())) {
        CreateCostSwitchEffect(isGenerateInHand);
      }
      _isPrevFixedUseEnable = isFixedUseEnable;

      int newCost = cost;
      _refreshCost.SetNewParam(newCost);
      _refreshCost.Exec();
    }

    public override void UpdateCostWithoutFixedUse(int cost) {
      // Resetting the flag lets a later update with fixed use enabled count as a switch.
      _isPrevFixedUseEnable = false;
      _refreshCost.SetNewParam(cost);
      _refreshCost.Exec();
    }

    public override void InitAnim() {
      _refreshCost.InitAnim();
    }
  }
}
