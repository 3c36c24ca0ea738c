/*
 * Cost display with two numbers: the normal cost on the card template, and the fixed-use cost on
 * the hand parameter's cost icon. Each number is refreshed through its own scaling refresher.
 * OnEnter shows the icon grayed out, and OnExit hides it and resets its animation.
 */
using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View {
  public class HandCostViewFixedUse : HandCostViewBase {
    /// <summary>
    /// Neutral gray at 130 of 255 in each channel.
    /// </summary>
    private static readonly Color ICON_COL_GRAY = new Color(130/255.0f, 130/255.0f, 130/255.0f);
    protected RefreshCardParamBase _refreshCostCard;
    protected RefreshCardParamBase _refreshCostHandParam;

    public HandCostViewFixedUse(IBattleCardView view, Func<int, bool> funcIsFixedUseEnable, Func<bool> funcIsInHandNoDraw, Func<bool> getIsInPlayQueue): base(view, funcIsFixedUseEnable, funcIsInHandNoDraw, getIsInPlayQueue) {
      // The labels are passed as getters rather than read at construction.
      _refreshCostCard = new RefreshCardParamScale(() => { return _view.CardTemplate.NormalCostLabelTemp; });
      _refreshCostHandParam = new RefreshCardParamScale(() => { return _view.HandParam._costLabel; });
    }

    public override void OnEnter() {
      _view.HandParam._costSprite.color = ICON_COL_GRAY;
      _view.HandParam._costLabel.color = ICON_COL_GRAY;
      _view.HandParam._costIcon.SetActive(true);
    }

    public override void OnExit() {
      _view.HandParam._costIcon.SetActive(false);
      _refreshCostHandParam.InitAnim();
    }

    public override void UpdateCost(int cost, int fixedUseCost, bool isGenerateInHand, bool playEffect = true) {
      bool isFixedUseEnable = _funcIsFixedUseEnable(cost);

      // The previous normal cost is the card refresher's current value, so this comparison must
      // happen before SetNewParam below overwrites it.
      if (playEffect && IsCreateEffect(isFixedUseEnable, cost, _refreshCostCard.GetNewParam())) {
        CreateCostSwitchEffect(isGenerateInHand);
      }
      // Stored even when no effect played, so the next call compares against this update.
      _isPrevFixedUseEnable = isFixedUseEnable;

      int newCost = cost;
      int newHandCost = fixedUseCost;

      // 通常
      _refreshCostCard.SetNewParam(newCost);
      _refreshCostCard.Exec();

      // 固定
      _refreshCostHandParam.SetNewParam(newHandCost);
      _refreshCostHandParam.Exec();
    }

    public override void UpdateCostWithoutFixedUse(int cost) {
      // Clearing the flag means a later UpdateCost with fixed use enabled counts as a switch and
      // can play the effect.
      _isPrevFixedUseEnable = false;
      _refreshCostCard.SetNewParam(cost);
      _refreshCostCard.Exec();
    }

    public override void InitAnim() {
      _refreshCostCard.InitAnim();
      _refreshCostHandParam.InitAnim();
    }
  }
}
