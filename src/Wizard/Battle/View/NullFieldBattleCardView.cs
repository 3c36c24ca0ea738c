/*
 * Field card view with no visible card. Its object is the dummy from VirtualCardDummyGameObject,
 * its resource loads return an empty VFX, and its parameter, cost, frame effect and voice updates
 * do nothing. Members it does not override, such as InitializeVoiceInfo and ResetCardView, keep
 * FieldBattleCardView's behavior.
 */
using Wizard.Battle.View.Vfx;
using UnityEngine;

namespace Wizard.Battle.View
{
  public class NullFieldBattleCardView : FieldBattleCardView
  {
    public NullFieldBattleCardView(BuildInfo buildInfo) : base(buildInfo)
    {
    }

    public override GameObject GameObject {
      // Returns the object from VirtualCardDummyGameObject.GetInstance() in place of a built card.
      get { return VirtualCardDummyGameObject.GetInstance(); }
    }

    public override void UpdateMovability() { }

    /// <summary>
    /// リソース読み込み 修復時のみ行う
    /// </summary>
    public override VfxBase LoadResource()
    {
      // Returning the empty VFX means the field card's material and shader setup never runs for
      // this view.
      return NullVfx.GetInstance();
    }

    /// <summary>
    /// 変化対象のカードのリソースを読み込み
    /// </summary>
    public override VfxBase LoadChoiceTransformCardsResources(BattleCardBase card)
    {
      return NullVfx.GetInstance();
    }

    public override void HideCanPlayEffect() {

    }

    public override void SetupIconAnimations(BattleCardBase card, SkillCollectionBase skills) { }

    /// <summary>
    /// 手札にあるカードでフレームエフェクトの表示切り替え
    /// </summary>
    public override void ShowInHandFrameEffect(bool enable)
    {
    }

    /// <summary>
    /// 手札にあるカードでフレームエフェクトの表示切り替え
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="type">エフェクトの種類（引数が無い場合、自動で各カードステータスから判別）</param>
    public override void ShowInHandFrameEffect(bool enable, HandCardFrameEffectType type)
    {
    }

    protected override void SetupVoiceObject()
    {
    }

    /// <summary>
    /// カードのパラメータ反映の汎用的な処理
    /// 召喚時とフィールド上の表示物を反映させます
    /// </summary>
    public override void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField, bool isRecovery = false)
    {
    }

    /// <summary>
    /// 攻撃力を更新
    /// </summary>
    public override void UpdateOffence(int offence)
    {
    }

    /// <summary>
    /// 体力の更新
    /// </summary>
    public override void UpdateLife(int life)
    {
    }

    /// <summary>
    /// コストの更新
    /// </summary>
    public override void UpdateCost(int cost, bool isGenerateInhand, bool playEffect, bool isForceUpdate)
    {
    }

    /// <summary>
    /// 通常コストの表示ON/OFF
    /// </summary>
    public override void SetNormalLabelEnable(bool isEnable)
    {
    }
  }
}
