/*
 * An effect that ends once a given condition returns true, or after an optional timeout in
 * Time.time seconds. In recovery or watch recovery the factory swaps in a condition that is always
 * true and drops the timeout, so the wait ends on its first update.
 */
using System;
using UnityEngine;

namespace  Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 指定した終了条件を満たせば終わるVFX
    /// </summary>
    public class WaitEventVfx : VfxBase
    {
        // 想定したイベントが実行されたかを判定するデリゲート
        private Func<bool> _func;
        // 実行待機時間、nullの場合は無限に待機する。
        private float? _timeout;
        // 開始時間
        private float? _startTime;

        private WaitEventVfx(Func<bool> func, float? timeout = null)
        {
            _func = func;
            _timeout = timeout;
        }

        public override void Update(float dt, System.Collections.Generic.List<IEffectVfx> effectVfxList)
        {
            base.Update(dt, effectVfxList);
            // The condition is polled on every update, including the first, so a condition that is
            // already true ends the effect at once.
            if (_func())
            {
                IsEnd = true;
            }
            else if (_timeout.HasValue && _startTime.HasValue)
            {
                // The start time is set only at the end of the first update, so the timeout counts
                // from that frame. For example, a timeout of 2 started at 10.0 ends on the first
                // update at or after 12.0.
                IsEnd = (Time.time >= _startTime + _timeout);
            }

            // 開始時間を記録
            if (!_startTime.HasValue)
            {
                _startTime = Time.time;
            }

        }

        /// <summary>
        /// 指定した終わったら終了とみなすメソッドを持ったマネージャクラスを指定して、待ち合わせを行うWaitEventVfxを作成する。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="timeout"></param>
        public static WaitEventVfx Create(Func<bool> func, float? timeout = null)
        {
            if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                Func<bool> func2 = () =>
                {
                    return true;
                };
                return new WaitEventVfx(func2);
            }

            return new WaitEventVfx(func, timeout);
        }
    }
}
