/*
 * Evolve chain for a card evolved by a skill: skill sound, wrap lift, a flash over the card, stat
 * refresh, in-play mask, spin back face-up, then a drop. The flash object comes as a Func, so it
 * is read only when the flash plays. LoadCardEvolveResources returns such a Func paired with a
 * load sequence that fills it.
 */
using System;

using static Cute.Toolbox;
using UnityEngine;

using BattleIns     = global::BattleManagerBase;
using BattleFx      = Wizard.Battle.Fx;
using BattleResource      = Wizard.Battle.Resource;
namespace Wizard.Battle.View.Vfx
{
	public class SkillEvolveVfx : EvolveVfxBase
	{
		private const float TRAIL_TRAJECTORY_ANGLE = 90.0f;
		private const float SPIN_WAIT_TIME         = 0.6f;
		/// <summary>
		/// Used as the flash wait, the first spin's duration, the second spin's delay and the wait
		/// after falling.
		/// </summary>
		private const float FLASH_SKILL_WAIT_TIME  = 0.3f;

		public SkillEvolveVfx(
				BattleCardBase card,
				BattleResource.IBattleResourceMgr resourceMgr,
				Func<GameObject> getEffectObject,
				BattleCardBase skillOwnerCard)
		{
            Register (InstantVfx.Create (() => {
                GameMgr.GetIns ().GetSoundMgr ().PlaySe (Se.TYPE.SYS_BATTLE_EVOLVE_SKILL);
            }));
			Register( FloatUpVfx( card));
			Register( TransformationFlashVfx( card, getEffectObject));
			Register( RefreshAttackAndHealthAfterEvolve( card));
			Register( new EvolveUnitMaskCardInPlayVfx( card.BattleCardView, false));
			Register( PostEvolveSpinVfx( card));
			Register( FallDownVfx( card));
		}

		private VfxBase WaitSkillEvolve (BattleCardBase skillOwnerCard)
        {
            return SequentialVfxPlayer.Create (
                InstantVfx.Create (() => {
                    // Starts CMN_CARD_SET_4 at the skill owner's position, recolors its particles
                    // with the skill trail color, then waits 0.5s.
                    MotionUtils.ChangeParticleSystemColor(GameMgr.GetIns()
    										.GetEffectMgr().
    										Start(EffectMgr.EffectType.CMN_CARD_SET_4,
    											  skillOwnerCard.BattleCardView.GameObject.transform.position).GetGameObjIns(),
    										Global.EVOLVE_TRAIL_COLOR_SKILL);
                }),

                WaitVfx.Create(0.5f));
		}

        private VfxBase FloatUpVfx(BattleCardBase card)
        {
			return InstantVfx.Create (() => {
				// An instant step, so the next step begins while this 0.2s lift is still running.
				iTween.MoveTo (card.BattleCardView.CardWrapObject, iTween.Hash (
					"z", -0.2f,
					"time", 0.2f,
					"easetype", iTween.EaseType.easeOutQuad
				));
			});
        }

		private VfxBase TransformationFlashVfx(BattleCardBase card, Func<GameObject> getEffectObject)
		{
			var flash = new PlayEffectVfx(
				getEffectObject,
				() => {
					// Flash position follows the wrap's current world position, with z fixed at
					// -0.22, just in front of the lifted wrap at -0.2.
					var pos = card.BattleCardView.CardWrapObject.transform.position;
					pos.z = -0.22f;
					return pos;
				}, /*parent=*/false, /*isImmediate=*/false);
			var wait  = WaitVfx.Create(FLASH_SKILL_WAIT_TIME);
			return SequentialVfxPlayer.Create(flash, wait);
		}

        private VfxBase PostEvolveSpinVfx(BattleCardBase card)
        {
			var init = InstantVfx.Create(()=> {
                // Starts facing away at y 180. It turns to y -10 over 0.3s, then to 0 over 0.7s
                // after a 0.3s delay, 1.0s of rotation in total.
                card.BattleCardView.CardWrapObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

				iTween.RotateTo(card.BattleCardView.CardWrapObject, iTween.Hash(
					"y", -10,
					"time", FLASH_SKILL_WAIT_TIME,
					"easetype", iTween.EaseType.easeOutQuad
				));
				iTween.RotateTo(card.BattleCardView.CardWrapObject, iTween.Hash(
					"y", 0,
					"time", 0.7f,
					"delay", FLASH_SKILL_WAIT_TIME,
					"easetype", iTween.EaseType.easeOutQuad
				));
			});
			// Waits 0.1s, hides the card icon, then waits 0.6s: 0.7s of registered waits against
			// 1.0s of rotation.
			var waitSpin = SequentialVfxPlayer.Create();
			waitSpin.Register(WaitVfx.Create(0.1f));
			waitSpin.Register(card.BattleCardView.HideBattleCardIcon());
			waitSpin.Register(WaitVfx.Create(SPIN_WAIT_TIME));
            return SequentialVfxPlayer.Create(init, waitSpin);
        }

        private VfxBase FallDownVfx(BattleCardBase card)
        {
            // The wrap falls back to the board, then a 0.3s wait follows.
            var fall = new FallToGroundVfx(card.BattleCardView.CardWrapObject);
            var wait = WaitVfx.Create(FLASH_SKILL_WAIT_TIME);

            return SequentialVfxPlayer.Create(fall, wait);
        }


		/// <summary>
		/// レイドボス進化対応、EvolveImageChangeVfx の使い方が普通と違うので、分離
		/// </summary>
		public static VfxWith<Func<GameObject>> LoadCardEvolveResources(BattleCardBase evolvedCard, BattleResource.IBattleResourceMgr resourceMgr)
		{
			// flashEffect stays null until loadEffect's callback runs; the returned Func reads it
			// lazily, so it yields the object only after the returned sequence has loaded it.
			GameObject flashEffect = null;
			var loadEffect = new WaitLoadEffectVfx("cmn_card_evo_5", (e) => {flashEffect = e;});
			var changeImage = new EvolveImageChangeVfx(evolvedCard, resourceMgr);
			var setFrameShader = new SetPostEvolveFrameShaderVfx(evolvedCard);
			return new VfxWith<Func<GameObject>>(SequentialVfxPlayer.Create(loadEffect, changeImage, setFrameShader), () => { return flashEffect; } );
		}

        /// <summary> EvolveVfx（稲妻）のみに必要な操作。レイドコラボボス進化では不要 </summary>
		private class SetPostEvolveFrameShaderVfx : SequentialVfxPlayer
        {
            public SetPostEvolveFrameShaderVfx(BattleCardBase evolvedCard)
            {
				// In forecast mode this vfx is marked ended at construction and registers nothing,
				// so no frame effect is loaded.
				if (BattleIns.IsForecast)
				{
					IsEnd = true;
					return;
				}
				Register(evolvedCard.BattleCardView.LoadEvolveFrameEffect());
			}
		}
	}
}
