/*
 * An effect that ends once the frame deltas add up to the given wait time. In recovery or watch
 * recovery the factory builds it with a wait of zero.
 */
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
    // 指定した時間待つVFX
    public class WaitVfx : VfxBase
    {
        // 待機時間
        private float _timer;

        private WaitVfx(float waitTime)
        {
            _timer = waitTime;
        }

        // VFX待機時間を減らしていく
        public override void Update(float dt, List<IEffectVfx> effectVfxList)
        {
            base.Update(dt, effectVfxList);

            _timer -= dt;

            // A wait of zero or less ends on the first update. For example, 0.25 at 0.1 per update
            // leaves 0.15, then 0.05, then -0.05, so it ends on the third update.
            if (_timer <= 0)
            {
                IsEnd = true;
            }
        }

        /// <summary>
        /// 指定した時間を待つVFXを作成する。
        /// </summary>
        /// <param name="waitTime"></param>
        public static WaitVfx Create(float waitTime)
        {
            var ins = BattleManagerBase.GetIns();
            if ((ins != null && ins.IsRecovery) || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return new WaitVfx(0);
            }

            return new WaitVfx(waitTime);
        }
    }
}
