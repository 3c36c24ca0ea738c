/*
 * Stops the looping buffer effect on the card's wrap object as one step that runs when the VFX
 * plays.
 */
using Wizard.Battle.View.Vfx;
namespace Wizard.Battle.View.Vfx
{
    public class ResidentEffectStopVfx : SequentialVfxPlayer
    {
        public ResidentEffectStopVfx(IBattleCardView cardView)
        {
            Register(InstantVfx.Create(() =>
            {
                GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_BUFFER_1, cardView.CardWrapObject);
            }));
        }
    }
}
