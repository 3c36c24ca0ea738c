/*
 * Builds a skill effect with the same four-step order as the attack effect. The move type, target
 * type and time come either from a skill's build info or from explicit arguments. Both
 * constructors go through InitializeSkillEffectVfx, and the second one also tints the particles.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx {
    /// <summary>
    /// スキル演出
    /// </summary>
    public class SkillEffectBattleVfx : EffectBattleVfxBase {
        /// <summary>
        /// SkillPrm and its ownerCard are read in the base call, before the null-effect check. They
        /// must therefore be present even when effect is null.
        /// </summary>
        public SkillEffectBattleVfx (EffectBattle effect, Func<Vector3> startPosition, IBattleResourceMgr resourceMgr, Func<Vector3> getTargetPositionFunc, float delay, bool isPlayer, SkillParameter SkillPrm, IBattleCardView targetCardView = null) : base (effect, SkillPrm.ownerCard.BattleCardView, resourceMgr, getTargetPositionFunc) {
            if (effect == null) return;

            EffectMgr.MoveType moveType = SkillPrm.buildInfo._effectMoveType;
            EffectMgr.TargetType targetType = SkillPrm.buildInfo._effectTargetType;
            InitializeSkillEffectVfx (delay, moveType, targetType, startPosition, SkillPrm.buildInfo._effectTime, isPlayer, targetCardView);
        }

        public SkillEffectBattleVfx(EffectBattle effect, IBattleCardView cardView, IBattleResourceMgr resourceMgr, Func<Vector3> startPosition, Func<Vector3> getTargetPositionFunc, float delay, float animationTime, EffectMgr.MoveType moveType, bool isPlayer, Color color) : base(effect, cardView, resourceMgr, getTargetPositionFunc)
        {
            if (effect == null) return;

            EffectMgr.TargetType targetType = EffectMgr.TargetType.NONE;
            InitializeSkillEffectVfx(delay, moveType, targetType, startPosition, animationTime, isPlayer);
            // Color.clear means no tint. Any other color is applied to the particle systems here,
            // at construction, not when the effect plays.
            if (!color.Equals(Color.clear)) MotionUtils.ChangeParticleSystemColor(_effectObject, color, null);
        }

        private void InitializeSkillEffectVfx (float delay, EffectMgr.MoveType moveType, EffectMgr.TargetType targetType, Func<Vector3> startPosition, float animationTime, bool isPlayer, IBattleCardView targetCardView = null) {
            Register (WaitVfx.Create (delay));
            Register (ParallelVfxPlayer.Create (
                CreatePlayVfx (),
                CreateStartTweenVfx (moveType, targetType, startPosition, animationTime, isPlayer, targetCardView)
            ));
            // This wait uses the same animationTime given to the positioning step, so timed
            // flights and delayed jumps end within it.
            Register (WaitVfx.Create (animationTime));
            Register (CreateAnimationAfterVfx (moveType));
        }
    }
}
