/*
 * Player battle view with no scene objects behind it. The base is built with null, and the hand,
 * in-play and play queue views are their null variants. Every override returns an empty VFX,
 * returns null names or does nothing. The one exception is the side log control, which is handed
 * out from BattleMgr.PSideLogControl.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
  public class NullBattleView : BattlePlayerViewBase
  {
    protected override string HandDeckObjectName { get { return null; } }
    protected override string InPlayCardObjectName { get { return null; } }
    protected override string CemeteryObjectName { get { return null; } }
    protected override string BanishObjectName { get { return null; } }

    public NullBattleView() : base( null)
    {
      // The constructor sets all three child views itself. The hand view and play queue come from
      // the factories below, and the in-play view is created directly.
      HandView = this.CreateHandView( null);
      InPlayView = new NullInPlayView();
      PlayQueueView = CreatePlayQueueView();
    }

    public override void Setup(GameObject statusPanel, GameObject uiContainer, GameObject btlContainer, GameObject battle3DContainer) { }
    public override VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> cards, bool isEvol) { return NullVfx.GetInstance(); }
    public override VfxBase StartShowChoice(BattleCardBase actCard, SkillBase skill, List<BattleCardBase> cards, bool isEvol, BattleCardBase accelerateCard) { return NullVfx.GetInstance(); }
    public override VfxBase Recovery(bool doseFirst) { return NullVfx.GetInstance(); }
    public override VfxBase RecoveryInHandCards() { return NullVfx.GetInstance(); }
    public override VfxBase RecoveryBattleUI() { return NullVfx.GetInstance(); }
    public override VfxBase RecoveryMulligan() { return NullVfx.GetInstance(); }
    public override VfxBase RecoveryTurnStart() { return NullVfx.GetInstance(); }
    public override VfxBase UpdateHandsSelectState(bool isSelecting) { return NullVfx.GetInstance(); }
    public override void ClearPlayQueue() { }
    public override void ShowCommonPanel() { }
    public override void HideCommonPanel() { }
    public override void RegisterPlayCard(BattleCardBase actCard) { }
    public override void ShowChoiceSelectUI(BattleCardBase actCard, IList<BattleCardBase> choiceCards, SkillBase skill, bool isEvolve) { }
    public override void DisableSettingFlag() { }
    /// <summary>
    /// The same shared side log control is returned whatever isSkillTargetSelect is.
    /// </summary>
    public override SideLogControl GetSideLogControl(bool isSkillTargetSelect) { return BattleMgr.PSideLogControl; }
    public override void SetTouchable(bool enable) { }
    public override void CancelPlayCard(BattleCardBase actCard, bool isPlay) { }
    public override VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget) { return NullVfx.GetInstance(); }

    protected override HandViewBase CreateHandView(GameObject gameObject)
    {
      return new NullHandView();
    }

    protected override InPlayViewBase CreateInPlayView(GameObject gameObject)
    {
      return new NullInPlayView();
    }

    protected override PlayQueueViewBase CreatePlayQueueView()
    {
      // The null play queue view is also built with null.
      return new NullPlayQueueView(null);
    }

    public override VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards) { return NullVfx.GetInstance(); }
  }
}
