/*
 * Starts and stops the STT_LOOP_HOLD_4 looping effect on a card's CardWrapObject for the forced
 * cannot-attack state. Each class finishes within one Play call. The stop must target the same
 * card wrap object as the start for the loop to end.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 「攻撃不可」を発動した時の演出
    /// </summary>
    public class ForceCantAttackPlay : VfxBase
    {
        IBattleCardView cardView;

        public ForceCantAttackPlay(IBattleCardView cardView)
        {
            this.cardView = cardView;
        }

        public override void Play()
        {
            GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_HOLD_4, cardView.CardWrapObject);
            IsEnd = true;
        }
    }

    /// <summary>
    /// 「攻撃不可」が発動中から外れた時の演出
    /// </summary>
    public class ForceCantAttackStop : VfxBase
    {
        IBattleCardView cardView;
        public ForceCantAttackStop(IBattleCardView cardView)
        {
            this.cardView = cardView;
        }

        public override void Play()
        {
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_HOLD_4, cardView.CardWrapObject);
            IsEnd = true;
        }
    }
}
