/*
 * A sequence played when a card's skill activates: it starts a particle effect at the card's
 * position, then waits 0.25 seconds.
 */
namespace Wizard.Battle.View.Vfx
{
    public class WhenPlaySkillActivationVfx : SequentialVfxPlayer
    {
        private const float WAIT_TIME = 0.25f;

        public WhenPlaySkillActivationVfx(IBattleCardView cardView)
        {
            // In recovery or watch recovery nothing is registered, so the sequence has no steps.
            if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return;
            }

            // Particleエフェクト
            Register(InstantVfx.Create(() =>
            {
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.STT_ACT_PLAY_1, cardView.Transform.position, cardView.GameObject);
            }));

            Register(WaitVfx.Create(WAIT_TIME));
        }
    }
}
