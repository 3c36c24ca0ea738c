/*
 * Builds an attack effect as four steps registered in this order: a wait of delay, the play step
 * beside the positioning step for moveType, a wait of attackTime, then the after step. A null
 * effect registers nothing.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx {
    /// <summary>
    /// 攻撃演出
    /// </summary>
    public class AttackEffectBattleVfx : EffectBattleVfxBase {
        public AttackEffectBattleVfx (EffectBattle effect, IBattleCardView cardView, Vector3 startPosition, IBattleResourceMgr resourceMgr, Func<Vector3> getTargetPositionFunc, EffectMgr.MoveType moveType, float delay, float attackTime, bool isPlayer) : base (effect, cardView, resourceMgr, getTargetPositionFunc) {
            if (effect == null) return;

            Register (WaitVfx.Create (delay));
            // The fixed start point is wrapped in a function. With TargetType.NONE and no target
            // card, DIRECT_DECK picks the attacker's own deck and DIRECT_LEADER keeps its
            // rotation.
            Register (ParallelVfxPlayer.Create (
                CreatePlayVfx (), CreateStartTweenVfx (moveType, EffectMgr.TargetType.NONE, () => {
                    return startPosition;
                }, attackTime, isPlayer)
            ));
            Register (WaitVfx.Create (attackTime));
            Register (CreateAnimationAfterVfx (moveType));
        }
    }
}
