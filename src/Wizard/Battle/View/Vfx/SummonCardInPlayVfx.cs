/*
 * Assembles a card's on-board summon as steps that run one after another. The full constructor
 * resets the view, places the card and switches it to its field look, then plays a summon effect.
 * It then makes the card appear with optional voice, drops it onto the board, clears the draw flag
 * and starts summon skill effects. The one-argument constructor keeps only the reset, placement
 * and reveal. In BattleManagerBase recovery, the effect and landing helpers return NullVfx, and
 * the appearance helper only activates the object.
 */
using UnityEngine;

using System;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class SummonCardInPlayVfx : SequentialVfxPlayer
	{
	   /// <summary>
	   /// Registers nothing, so a subclass can register its own steps from scratch.
	   /// </summary>
	   public SummonCardInPlayVfx()
	   {
	   }

		public SummonCardInPlayVfx(BattleCardBase pickCard, bool playVoice, IBattleResourceMgr resourceMgr, VfxBase summonEffect, bool isEvoVoice = false, float voiceWaitTime = -1)
		{

			this.Register(InstantVfx.Create(() =>
			{
				/* CardPlayView.ResetCardView has caused an error when some skill deactivated. like Kendra's spirit hp reset */
				pickCard.BattleCardView.ResetCardView(pickCard.BaseParameter);
			}));

			// ChangeInPlayViewVfx resets the view again, so base stats hold both before and after
			// placement.
			this.Register(PrepareCardForSummonVfx(pickCard));
			this.Register(LoadAndPlaySummonEffectVfx(pickCard, resourceMgr, summonEffect));
			this.Register(CardAppearanceVfx(pickCard, playVoice, isEvoVoice, voiceWaitTime));
			this.Register(CardLandingVfx(pickCard));
			this.Register(InstantVfx.Create(() =>
			{
				// The draw flag is cleared only if the card is still in play when this step runs.
				if (pickCard.IsInplay)
				{
					pickCard.SetOnDraw(false);
				}
			}));
			// Summon skill effects are registered last, so they start after landing.
			this.Register(pickCard.SkillApplyInformation.AllSkillEffectStartOnSummon());
		}

		public SummonCardInPlayVfx(BattleCardBase pickCard)
		{

			this.Register(InstantVfx.Create(() =>
			{
				/* CardPlayView.ResetCardView has caused an error when some skill deactivated. like Kendra's spirit hp reset */
				pickCard.BattleCardView.ResetCardView(pickCard.BaseParameter);
			}));

			// No summon effect, voice or landing here; the card is shown by activating its object
			// directly.
			this.Register(PrepareCardForSummonVfx(pickCard));
			this.Register(InstantVfx.Create(() =>
			{
				pickCard.BattleCardView.GameObject.SetActive(true);
				if (pickCard.IsInplay)
				{
					pickCard.SetOnDraw(false);
				}
			}));
		}

		/// <summary>
		/// Runs placement and the field-look switch in parallel. It resets the scale to one, marks
		/// the card as not hidden from the in-play view, and moves it to the local position the
		/// in-play view gives for it.
		/// </summary>
		protected VfxBase PrepareCardForSummonVfx(BattleCardBase pickCard)
		{
			return ParallelVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					pickCard.BattleCardView.GameObject.transform.localScale = Vector3.one;
					pickCard.BattleCardView.isHiddenFromInPlayView = false;
					var cardPos = pickCard.SelfBattlePlayer.BattleView.InPlayView.GetPositionInView(pickCard.BattleCardView);
					pickCard.BattleCardView.GameObject.transform.localPosition = cardPos;
				}),
				new ChangeInPlayViewVfx(pickCard.BattleCardView)
			);
		}

		/// <summary>
		/// Checks in order: recovery, then the stored SHOW_BATTLE_EFFECT preference (true returns
		/// NullVfx), then a caller-supplied effect. Otherwise it builds a sequence that loads the
		/// card's summon effect and sound, then plays the effect on the card.
		/// </summary>
		protected VfxBase LoadAndPlaySummonEffectVfx(BattleCardBase pickCard, IBattleResourceMgr resourceMgr, VfxBase summonEffect)
		{
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				return NullVfx.GetInstance();
			}

			if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT))
			{
				return NullVfx.GetInstance();
			}

			if (summonEffect != null)
			{
				return summonEffect;
			}

			var baseParam = pickCard.BaseParameter;

			// The load callback fills effectBattle, so the factory passed to DelaySetupVfx reads
			// it when called, not now while it is still null.
			EffectBattle effectBattle = null;
			var sequentialVfxPlayer = SequentialVfxPlayer.Create();
			sequentialVfxPlayer.Register(new SkillBase.WaitEffectLoadVfx(
				baseParam.SummonEffectPath,
				baseParam.SummonEffectType,
				baseParam.SummonSePath,
				resourceMgr,
				eb =>
				{
					effectBattle = eb;
				}));

			sequentialVfxPlayer.Register(new DelaySetupVfx(() =>
			{
				return new SummonEffectBattleVfx(
					effectBattle,
					pickCard.BattleCardView,
					resourceMgr,
					() => pickCard.BattleCardView.Transform.position);
			}));

			return sequentialVfxPlayer;
		}

		/// <summary>
		/// Builds the appearance: the unit mask step first, then either a bare activation in
		/// recovery or, otherwise, optional voice loading and a lift to local z -0.2 with a random
		/// tilt over 0.2 s. The voice steps follow, then a 0.1 s pause.
		/// </summary>
		protected VfxBase CardAppearanceVfx(BattleCardBase pickCard, bool playVoice, bool isEvoVoice = false, float voiceWaitTime = -1)
		{
			var seq = SequentialVfxPlayer.Create();
			seq.Register(pickCard.CreateMaskCardInPlayVfx());
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				seq.Register(InstantVfx.Create(() =>
				{
					pickCard.BattleCardView.GameObject.SetActive(true);
				}));
			}
			else
			{
				if (playVoice)
				{
					// Waiting for the voice resource comes before the card is shown, so the clip
					// is loaded by the time the voice steps run.
					seq.Register(new WaitLoadVoiceResourceVfx(pickCard.BattleCardView, pickCard.BattleCardView.VoiceInfo.VoiceId));
				}

				seq.Register(InstantVfx.Create(() =>
				{
					/* ランダムで現れる */
					var ofs = new Vector3((UnityEngine.Random.value * 40) - 20, (UnityEngine.Random.value * 40) - 20, 0);
					pickCard.BattleCardView.GameObject.SetActive(true);
					iTween.MoveTo(pickCard.BattleCardView.CardWrapObject,
							iTween.Hash("z", -0.2f, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad)
						);
					iTween.RotateTo(pickCard.BattleCardView.CardWrapObject,
							iTween.Hash("rotation", ofs, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad)
						);
				}));

				if (playVoice)
				{
					var view = pickCard.BattleCardView;

					var unionBurstVoice = new UnionBurstVoice(view);
					var skyboundArtVoice = new SkyboundArtVoice(view);
					var superSkyboundArtVoice = new SuperSkyboundArtVoice(view);

					// All three checks run here, but at most one skill voice is used. Evolution
					// wins first, then union burst, super skybound art and skybound art. For
					// example, if both skybound checks are true, only the super one plays.
					var isUnionBurst = unionBurstVoice.CheckSkillActivation();
					var isSkyboundArt = skyboundArtVoice.CheckSkillActivation();
					var isSuperSkyboundArt = superSkyboundArtVoice.CheckSkillActivation();

					var parallel = ParallelVfxPlayer.Create();

					var playVoiceVfx = SequentialVfxPlayer.Create();

					IReadOnlyVoiceInfo voiceInfo = pickCard.BattleCardView.VoiceInfo;
					// A summon-token voice takes priority over the play voice, which depends on
					// the players and the fixed-use cost index.
					var summonVoice =
						(voiceInfo.HasSummonTokenVoice
							? voiceInfo.GetSummonTokenVoice()
							: voiceInfo.GetPlayVoice(
								pickCard,
								pickCard.BattleCardView.PlayerInfoPair,
								pickCard.ExecutedFixedUseCostIndex));
					var playVoiceName = summonVoice.Voice;

					// If this name is empty, no voice step is registered at all, not even the
					// evolution or skill voices.
					if (string.IsNullOrEmpty(playVoiceName) == false)
					{
						// -1 means no wait before the voice.
						if (voiceWaitTime != -1)
						{
							playVoiceVfx.Register(WaitVfx.Create(voiceWaitTime));
						}
						if (isEvoVoice)
						{
							playVoiceVfx.Register(new PlayCRISoundVfx(view, view.VoiceInfo.GetEvolutionVoice().Voice));
						}
						else if (isUnionBurst)
						{
							unionBurstVoice.UpdateDirectlySkillVoiceIndex();
							playVoiceVfx.Register(unionBurstVoice.CreatePlayVoice());
							// The skill voice goes into parallel, which seq plays after the play
							// voice.
							parallel.Register(unionBurstVoice.CreateSkillVoice());
						}
					    else if (isSuperSkyboundArt)
						{
							superSkyboundArtVoice.UpdateDirectlySkillVoiceIndex();
							playVoiceVfx.Register(superSkyboundArtVoice.CreatePlayVoice());
							parallel.Register(superSkyboundArtVoice.CreateSkillVoice());
						}
						else if (isSkyboundArt)
						{
							skyboundArtVoice.UpdateDirectlySkillVoiceIndex();
							playVoiceVfx.Register(skyboundArtVoice.CreatePlayVoice());
							parallel.Register(skyboundArtVoice.CreateSkillVoice());
						}
						else
						{
							playVoiceVfx.Register(new PlayCRISoundVfx(view, playVoiceName));
						}
					}

					// With a wait time set, the voice sequence is not a step of seq; it is handed
					// to the battle VfxMgr through RegisterImmediateVfx when this step runs.
					// Without a wait time it is a step of seq, so later steps begin only after it
					// ends.
					if (voiceWaitTime != -1)
					{
						seq.Register(InstantVfx.Create(() =>
						{
							BattleManagerBase.GetIns()
							                 .VfxMgr.RegisterImmediateVfx(playVoiceVfx);
						}));
					}
					else
					{
						seq.Register(playVoiceVfx);
					}

					seq.Register(parallel);
				}

				seq.Register(WaitVfx.Create(0.1f));
			}

			return seq;
		}

		/// <summary>
		/// Empty in recovery. Otherwise it runs the fall animation, a 0.25 s pause, the landing
		/// sound, the landing effect and a 0.05 s pause.
		/// </summary>
		protected VfxBase CardLandingVfx(BattleCardBase pickCard)
		{
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				return NullVfx.GetInstance();
			}
			else
			{
				var seq = SequentialVfxPlayer.Create();
				seq.Register(new FallToGroundVfx(pickCard.BattleCardView.CardWrapObject));
				seq.Register(WaitVfx.Create(0.25f));
				seq.Register(InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_LANDING);
				}));
				seq.Register(InstantVfx.Create(() =>
				{
					var fixPos = pickCard.BattleCardView.GameObject.transform.position;
					// The effect starts 0.02 world units below the card's position.
					fixPos.y -= 0.02f;
					GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_LANDING_1, fixPos);
				}));
				seq.Register(WaitVfx.Create(0.05f));

				return seq;
			}
		}
	}
}
