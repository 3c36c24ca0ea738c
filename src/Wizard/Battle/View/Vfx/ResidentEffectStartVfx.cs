/*
 * Starts the looping buffer effect on the card's wrap object as one step that runs when the VFX
 * plays.
 */
using Wizard.Battle.View.Vfx;
namespace Wizard.Battle.View.Vfx
{
    public class ResidentEffectStartVfx : SequentialVfxPlayer
    {
        public ResidentEffectStartVfx(IBattleCardView cardView)
        {
            Register(InstantVfx.Create(() =>
            {
                GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_BUFFER_1, cardView.CardWrapObject);
            }));
        }
    }
}
