/*
 * Four one-shot effects that start or stop a looping buff effect on a card's wrap object through
 * the effect manager. One pair uses the skill-invincible loop type for the shield, and the other
 * pair uses the sneak loop type. Each Play issues one start or stop request and sets IsEnd in the
 * same call, so a vfx player moves on at once while the loop keeps running.
 */
using UnityEngine;

namespace Wizard
{
	namespace Battle.View.Vfx
	{
        /// <summary>
        /// カード魔力負担時シールド生成演出.
        /// </summary>
        public class SkillShieldStartVfx : VfxBase
        {
            /// <summary>
            /// Only its CardWrapObject is used, as the object the buff effect attaches to.
            /// </summary>
            private IBattleCardView cardView;

            public SkillShieldStartVfx(IBattleCardView cardView)
            {
                this.cardView = cardView;
            }

            public override void Play()
            {
                GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_SKILL_INVINCIBLE_1, cardView.CardWrapObject);
                // Marked finished right after the request, so the sequence does not wait on an
                // effect that loops.
                IsEnd = true;
            }
        }

        /// <summary>
        /// カード魔力負担時シールド停止演出.
        /// </summary>
        public class SkillShieldStopVfx : VfxBase
        {
            private IBattleCardView cardView;

            public SkillShieldStopVfx(IBattleCardView cardView)
            {
                this.cardView = cardView;
            }

            public override void Play()
            {
                // Pairs with SkillShieldStartVfx by passing the same effect type and the same
                // card's CardWrapObject.
                GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_SKILL_INVINCIBLE_1, cardView.CardWrapObject);
                IsEnd = true;
            }
        }

        /// <summary>
        /// カード忍べる時の演出.
        /// </summary>
        public class SneakStartVfx : VfxBase
        {
            private IBattleCardView cardView;

            public SneakStartVfx(IBattleCardView cardView)
            {
                this.cardView = cardView;
            }

            public override void Play()
            {
                // Same start-then-finish pattern as the shield start, using the sneak loop type
                // instead.
                GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_SNEAK_1, cardView.CardWrapObject);
                IsEnd = true;
            }
        }

        /// <summary>
        /// 忍をやめるときの演出
        /// </summary>
        public class SneakStopVfx : VfxBase
        {
            private IBattleCardView cardView;

            public SneakStopVfx(IBattleCardView cardView)
            {
                this.cardView = cardView;
            }

            public override void Play()
            {
                // Counterpart of SneakStartVfx: same effect type, same CardWrapObject.
                GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_SNEAK_1, cardView.CardWrapObject);
                IsEnd = true;
            }
        }
	}
}
