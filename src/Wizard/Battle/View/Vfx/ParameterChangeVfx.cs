/*
 * Updates a card's displayed health and attack after a parameter change. ParameterChangeVfx
 * refreshes both numbers at once for a living card and then pauses. StartBuffInHandVfx refreshes
 * them one after the other and then plays a buff or debuff effect with its sound.
 */
using System;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// A dead card gets nothing registered, so the sequence is empty. Otherwise the two refreshes
    /// run in parallel, followed by a 0.3-second wait unless isEvolve is set.
    /// </summary>
    public class ParameterChangeVfx : SequentialVfxPlayer
    {
        public ParameterChangeVfx(IBattleCardView targetCardView, BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool isDead, bool isEvolve)
        {
            ParallelVfxPlayer parallelVfx = ParallelVfxPlayer.Create();

            if (!isDead)
            {
                parallelVfx.Register( new RefreshHealthVfx(targetCardView, parameterChangeInfo.CurrentHealth, parameterChangeInfo.MaxHealth, parameterChangeInfo.BaseHealth));
                parallelVfx.Register( new RefreshAttackVfx(targetCardView, parameterChangeInfo.CurrentAtk, parameterChangeInfo.BaseAtk, false));

                Register( parallelVfx );

                if (!isEvolve)
                {
                    // 進化は別でwaitを挟むので、ここのwaitは入れない。
                    Register(WaitVfx.Create(0.3f));
                }
            }
        }

    }


    /// <summary>
    /// 手札のカードに対してのバフ演出を行います。
    /// </summary>
    public class StartBuffInHandVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// Effect and sound names for the buff and debuff cases; isDebuff picks the pair.
        /// </summary>
        const String BUFF_EFFECT = "stt_act_costdown_1";
        const String BUFF_EFFECT_SE = "se_stt_act_costdown_1";
        const String DEBUFF_EFFECT = "stt_act_costup_1";
        const String DEBUFF_EFFECT_SE = "se_stt_act_costup_1";


        /// <summary>
        /// 手札のカードに対してのバフ演出を作成する
        /// </summary>
        /// <param name="targetCardView">対象のカードの表示データ</param>
        /// <param name="parameterChangeInfo">カードの変化情報</param>
        /// <param name="isDebuff">デバフかどうか</param>
        public StartBuffInHandVfx(IBattleCardView targetCardView, BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool isDebuff = false)
        {
            Register(new RefreshHealthVfx(targetCardView, parameterChangeInfo.CurrentHealth, parameterChangeInfo.MaxHealth, parameterChangeInfo.BaseHealth));
            Register(new RefreshAttackVfx(targetCardView, parameterChangeInfo.CurrentAtk, parameterChangeInfo.BaseAtk, false));
            //エフェクトを表示するのはプレイヤーのカードか、観戦時のみ
            if (targetCardView.CardInfo.IsPlayer || GameMgr.GetIns().IsAdminWatch)
            {
                // The load step stores the loaded object in this local through its callback, and
                // the play step reads it through a lambda when it runs. So the play step must stay
                // after the load step in the sequence.
                GameObject effectGameObject = null;
                String effectPath = isDebuff ? DEBUFF_EFFECT : BUFF_EFFECT;
                String sePath = isDebuff ? DEBUFF_EFFECT_SE : BUFF_EFFECT_SE;
                Register(new WaitLoadEffectAndSetSeVfx(effectPath, sePath, gameObject => effectGameObject = gameObject));
                Register(new PlayEffectAndSeVfx(() => effectGameObject, targetCardView.Transform));
            }
        }
    }

}
