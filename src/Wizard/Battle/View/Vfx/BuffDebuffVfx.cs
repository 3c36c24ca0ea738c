/*
 * Starts or stops the STT_LOOP_UP_1 looping buff effect on a card's CardWrapObject through the
 * effect manager, each as one instant step of a sequence. Start and stop must use the same effect
 * type and object to pair up.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// バフを開始する演出を行います。
    /// </summary>
    public class StartBuffVfx : SequentialVfxPlayer
    {
        public StartBuffVfx(IBattleCardView targetCardView, BattleCardBase.ParameterChangeInformation parameterChangeInfo)
        {
            Register(
                InstantVfx.Create(
                    () =>
                    {
                        // The effect starts when this step plays, not when the Vfx is constructed.
                        GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_UP_1, targetCardView.CardWrapObject);
                    }));
        }
    }

    /// <summary>
    /// バフを停止する演出を行います。
    /// </summary>
    public class StopBuffVfx : SequentialVfxPlayer
    {
        public StopBuffVfx(IBattleCardView targetCardView, BattleCardBase.ParameterChangeInformation parameterChangeInfo)
        {
            Register(
                InstantVfx.Create(
                    () =>
                    {
                        GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_UP_1, targetCardView.CardWrapObject);
                    }));
        }
    }
}
