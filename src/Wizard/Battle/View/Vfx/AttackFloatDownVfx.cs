/*
 * Lowers a card after its attack lift, or keeps it raised if it can attack again. One 0.5-second
 * world-z tween is queued, then a 0.5-second wait so the sequence lasts as long as the move.
 * During recovery, including watch recovery, nothing is registered.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// フローティング状態を解除するエフェクトを再生する
    /// </summary>
    public class AttackFloatDownVfx : SequentialVfxPlayer
    {
        public AttackFloatDownVfx(IBattleCardView targetCardView, int numberOfAttacksLeft, bool isTargetDead)
        {
            // リカバリー中は演出不要
            if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
                return;

            //攻撃可能回数が残っていて、対象のカードが死亡していない場合、フローティングを維持する。  
            if (numberOfAttacksLeft > 0 && !isTargetDead)
            {
                Register(
                    InstantVfx.Create(
                        () =>
                        {
                            // Holds the card at z -0.29, for example when numberOfAttacksLeft is 1
                            // and isTargetDead is false. A zero count or a dead target takes the z
                            // 0 branch below.
                            iTween.MoveTo(targetCardView.GameObject, iTween.Hash("z", -0.29f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo));
                        }
                    )
                );
            }
            else
            {
                Register(
                    InstantVfx.Create(
                        () =>
                        {
                            iTween.MoveTo(targetCardView.GameObject, iTween.Hash("z", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo));
                        }
                    )
                );
            }
            Register(WaitVfx.Create(0.5f));
        }
    }
}
