/*
 * Lifts a card at the start of an attack by tweening its world z to -0.0390625 in 0.04 seconds. It
 * then waits 0.06 seconds, so the lift is done before the sequence moves on. During recovery or
 * watch recovery nothing is registered.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 攻撃時にカードを浮かせるエフェクトを再生する
    /// </summary>
    public class AttackFloatUpVfx : SequentialVfxPlayer
    {
        public AttackFloatUpVfx( IBattleCardView targetCardView )
        {
            // リカバリー中は演出不要
            if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
                return;

            Register(
                InstantVfx.Create(
                   () =>
                   {
					       iTween.MoveTo(targetCardView.GameObject, iTween.Hash("z", -0.0390625f, "time", 0.04f, "easetype", iTween.EaseType.easeInOutExpo));
                   }
                )
            );   
            Register(WaitVfx.Create(0.06f));
        }
    }
}
