/*
 * Plays the berserk activation effect and sound at the card's transform, passing 0.5f to
 * LoadAndPlayEffectVfx.
 */
namespace Wizard.Battle.View.Vfx
{

    /// <summary>
    /// 【berserk】発動演出のVfxクラスです。
    /// </summary>
    public class BerserkSkillActivationVfx : LoadAndPlayEffectVfx
    {
        public BerserkSkillActivationVfx(IBattleCardView cardView)
            : base("stt_act_berserk_1", "se_stt_act_berserk_1", cardView.Transform, 0.5f)
        {
        }
    }
}
