/*
 * Base for card views that stand for a class leader rather than a normal card. The visible object,
 * resource loading and recovery all go through the subclass's IClassCharacter. Subclasses supply
 * that character and the motion queries, and pass the forecast icon position to this constructor.
 * Hand frame effects and the voice hooks are overridden to do nothing, and unloading returns an
 * empty VFX.
 */
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
  public abstract class ClassBattleCardViewBase : BattleCardView, IClassBattleCardView
  {
    /// <summary>
    /// クラスのモデル
    /// </summary>
    public abstract IClassCharacter ClassCharacter { get; }

    /// <summary>
    /// クラスのSpineオブジェクトを破棄する
    /// </summary>
    public abstract void ClearSpineObject();

    /// <summary>
    /// クラスを見えなくする
    /// </summary>
    public abstract void StartOutFrame();

    /// <summary>
    /// クラスを見える状態に戻す
    /// </summary>
    public abstract void StartIntoFrame();

    /// <summary>
    /// 現在のモーション時間
    /// </summary>
    /// <returns></returns>
    public abstract float GetCurrentClipTime();

    /// <summary>
    /// 終了したモーションとの比較
    /// </summary>
    /// <param name="motionType"></param>
    /// <returns></returns>
    public abstract bool GetCurrentClipIsName(ClassCharaPrm.MotionType motionType);

    // 一時的にプロパティをオーバーライドしています。
    public override GameObject GameObject
    {
      // The object is always the class character's, so the setter deliberately has no effect.
      get { return ClassCharacter.GameObject; }
      protected set { }
    }

    // 一時的にプロパティをオーバーライドしています。
    public override bool InPlayModelActive
    {
      // The active state follows the character's object, and writes are ignored.
      get { return GameObject.activeSelf; }
      set { }
    }

    public override Vector3 ForecastIconPosition {
      get { return _forecastIconPosition; }
    }

    public override Vector3 ForecastIconScale {
      // The forecast icon uses a fixed small scale for every class view, whatever its position.
      get { return new Vector3(0.04f, 0.04f, 1.0f); }
    }

    private Vector3 _forecastIconPosition = Vector3.zero;

    protected ClassBattleCardViewBase(BuildInfo buildInfo, Vector3 pos) : base(buildInfo)
    {
      _forecastIconPosition = pos;
    }

    public override VfxBase LoadResource()
    {
      return ClassCharacter.CreateLoadResouceVfx();
    }

    public override VfxBase UnloadResource()
    {
      return NullVfx.GetInstance();
    }

    public override void ShowInHandFrameEffect(bool enable) {
    }

    public override void ShowInHandFrameEffect(bool enable, HandCardFrameEffectType type) {
    }
    
    protected override void SetupVoiceObject() {
    }

    public override void SetVoiceFileCueName(string cueName) {
    }

    public override void PlayVoice(string voiceName) {
    }

    public override VfxBase RecoveryInPlay()
    {
      // The steps run in sequence, so the object is activated only after the character's load VFX
      // has finished.
      return SequentialVfxPlayer.Create(LoadResource(), InstantVfx.Create(() =>
      {
        GameObject.SetActive(true);
      }));
    }
  }
}
