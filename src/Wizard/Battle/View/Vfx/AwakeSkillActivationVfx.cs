/*
 * Plays the awake activation effect and sound at the card's transform, passing 0.5f to
 * LoadAndPlayEffectVfx.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 【awake】(付与)発動演出のVfxクラスです。
    /// </summary>
    public class AwakeSkillActivationVfx : LoadAndPlayEffectVfx
    {
        public AwakeSkillActivationVfx(IBattleCardView cardView)
            : base("stt_act_awake_1", "se_stt_act_awake_1", cardView.Transform,0.5f)
        {
        }
    }
}
