/*
 * Plays a flag effect at the owner card's skill icon, then waits 0.1 s. Nothing is registered
 * during recovery. The effect step is added only when the card has both a template and a skill
 * icon, while the wait is always added.
 */
using Wizard.Battle.UI;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// リアクティブ発動演出
    /// </summary>
    public class ReactiveSkillActivationVfx : SequentialVfxPlayer
    {
        // リアクティブのウェイト
        private const float WAIT_REACTIVE_TIME = 0.1f;
        
        // カード情報からスキル情報を取得してリアクティブ演出を行う
        public ReactiveSkillActivationVfx(BattleCardBase ownerCard)
        {
            // OCFastで使える孤立リソースがなくなったため、Loadをキャンセルする。
            // 念のためリプレイデータから復帰している際は除外する。
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            // Checked at construction; the icon's position is read later, when the step plays.
            if (null != ownerCard.BattleCardView.CardTemplate 
                && null != ownerCard.BattleCardView.CardTemplate.SkillIconTemp)   // スキル効果「所持カードの〇が発動したら」のスキルの増発対応で生じた、不正データによるエラーの回避対応
            {
                Register(InstantVfx.Create(() =>
                {
                    // リアクティブスキルを放つキャラクターにエフェクトを付ける（プロジェクタエフェクト）
                    var position = ownerCard.BattleCardView.CardTemplate.SkillIconTemp.transform.position;
                    GameMgr.GetIns().GetEffectMgr().Start(
                        EffectMgr.EffectType.STT_ACT_FLAG_1,
                        position,
                        ownerCard.BattleCardView.CardTemplate.SkillIconTemp.gameObject);
                }));
            }

            // Added even when no effect step was registered, so the VFX still takes 0.1 s.
            Register(WaitVfx.Create(WAIT_REACTIVE_TIME));
        }
    }
}
