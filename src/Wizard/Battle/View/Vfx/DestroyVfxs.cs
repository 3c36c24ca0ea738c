/*
 * Defines the card destruction effects, each built in a constructor on a base that splits work
 * into a loading phase and a main phase. Each subclass queues the steps for one case: a board
 * card, a card removed by resource limits, an action card, a class defeat, a hand card, and banish
 * from the board or the hand. The base picks effect and sound file names from the death-type flags
 * and plays the common break sound only for plain destruction. For evolved cards it also supplies
 * an unload step, which callers queue last. Most constructors return before queueing anything
 * during recovery.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	// カード破壊演出のスーパークラス
	public abstract class DestroyVfx : VfxWithLoadingSequential
	{
		/// <summary>
		/// Used by BanishVfx as the pause between hiding the card and taking it off the board view.
		/// </summary>
		protected const float BANISH_WAIT_TIME = 0.5f;
		protected readonly IBattleCardView _view;
		protected readonly IBattleResourceMgr _resourceMgr;

		/// <summary>
		/// Pairs an effect file name with its sound file name; the one-argument form derives the
		/// sound by prefixing se_, so cmn_card_destroy_6 gives se_cmn_card_destroy_6.
		/// </summary>
		public class FileNamePair
		{
			public string ObjectFileName { get; private set; }
			public string SeFileName { get; private set; }

			public FileNamePair(string baseName)
			{
				ObjectFileName = baseName;
				SeFileName = "se_" + baseName;
			}

			public FileNamePair(string objectFileName, string seFileName)
			{
				ObjectFileName = objectFileName;
				SeFileName = seFileName;
			}
		}

		protected DestroyVfx(IBattleCardView view, IBattleResourceMgr resourceMgr)
		{
			_view = view;
			_resourceMgr = resourceMgr;
		}

		/// <summary>
		/// Only evolved cards get an unload step; for other cards it returns the shared no-op
		/// effect, so callers can register the result without checking.
		/// </summary>
		protected VfxBase CreateUnloadResourceVfx()
		{
			if(!_view.CardInfo.IsEvolution)
			{
				return NullVfx.GetInstance();
			}

			return _resourceMgr.UnloadCardImageMaterial(_view.CardInfo.CardId, _view.CardInfo.IsEvolution, _view.CardInfo.IsUnit);
		}

		// 破壊演出ファイル名取得
		protected FileNamePair GetDestroyEffectFileNames(BattleCardBase.DeathTypeInformation deathTypes, IBattleCardView battleCardView)
		{
			// The checks run in priority order: burial rite, fusion material, banish, then the
			// on-destroy cases; the first match wins, so a card flagged for both banish and killer
			// gets the banish effect.
			if(deathTypes.BurialRite) { return new FileNamePair("cmn_card_destroy_9"); }
			if(deathTypes.UseFusionIngredient) { return new FileNamePair("cmn_card_fusion_1"); }
			if(deathTypes.BanishDestroy) { return new FileNamePair("cmn_card_destroy_6"); }
			if(deathTypes.WhenDestroy)
			{
				// カード固有の破壊演出設定ファイル名
				string fileNameToDestroyPerformance = battleCardView.CardInfo.BaseParameter.DestroyEffectPath;
				// A card-specific destroy effect path overrides every generic on-destroy choice
				// below, and its sound name is still derived with the se_ prefix.
				if(!string.IsNullOrEmpty(fileNameToDestroyPerformance)) { return new FileNamePair(fileNameToDestroyPerformance); }
				// キラーをもつキャラに破壊される
				if(deathTypes.DestroyedByKiller) { return new FileNamePair("cmn_card_destroy_4"); }
				// 詠唱成功
				if(deathTypes.ChantDestroy) { return new FileNamePair("cmn_card_destroy_5"); }
				// 秘文
				if(deathTypes.MysteriesDestroy) { return new FileNamePair("cmn_card_destroy_8"); }
				// それ以外
				return new FileNamePair("cmn_card_destroy_3");
			}

			// キラーをもつキャラに破壊される
			if(deathTypes.DestroyedByKiller) { return new FileNamePair("cmn_card_destroy_2"); }
			// 秘文
			if(deathTypes.MysteriesDestroy) { return new FileNamePair("cmn_card_destroy_8"); }
			// This is the plain-destruction fallback, and it is the only pair built with no sound
			// file name; callers that also run PlayDestroySE add the common break sound for this
			// case.
			return new FileNamePair("cmn_card_destroy_1", null);
		}

		/// <summary>
		/// Plays the common break sound only when none of the banish, on-destroy, killer, chant or
		/// mysteries flags is set; each of those cases gets an se_ sound paired with its own effect
		/// file.
		/// </summary>
		protected void PlayDestroySE(BattleCardBase.DeathTypeInformation deathTypes)
		{
			// SE再生のキャンセルを行わないタイプの破壊時
			if(deathTypes.BanishDestroy
			|| deathTypes.WhenDestroy
			|| deathTypes.DestroyedByKiller
			|| deathTypes.ChantDestroy
			|| deathTypes.MysteriesDestroy)
			{
				return;
			}

			// カード共通SE
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BREAK_CHARACTER);
		}
	}


	//boardにいるキャラ破壊演出
	public class DestroyInPlayCardVfx : DestroyVfx
	{
		public DestroyInPlayCardVfx(IBattleCardView targetToDestroyView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			// During recovery the constructor returns with nothing queued, so none of the voice,
			// effect, removal, reparenting or unload steps run.
			if(BattleManagerBase.GetIns().IsRecovery) { return; }

			// Loading the voice data in the loading phase lets the first main step play the death
			// voice straight away, when the view allows it.
			RegisterToLoadingVfx(new WaitLoadVoiceResourceVfx(targetToDestroyView, targetToDestroyView.VoiceInfo.VoiceId));

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				if(targetToDestroyView.playVoiceOnDeath)
				{
					new PlayCRISoundVfx(targetToDestroyView, targetToDestroyView.VoiceInfo.GetDestroyVoice(targetToDestroyView.CardInfo.IsEvolution, targetToDestroyView.CardInfo.IsExecutedEarthRite).Voice).Play();
				}
			}));

			var fileNames = GetDestroyEffectFileNames(deathTypes, targetToDestroyView);
			var effectVfx = new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.Transform);
			RegisterToLoadingVfx(effectVfx.LoadingVfx);
			// The effect and the optional common break sound start in the same step.
			RegisterToMainVfx(ParallelVfxPlayer.Create(
				effectVfx.MainVfx,
				InstantVfx.Create(() => { PlayDestroySE(deathTypes); })
			));

			// 消す演出
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				// 親をあらかじめ戦場にしておくことでエフェクトを同時に再生している
				targetToDestroyView.GameObject.SetActive(false);
				// The removal uses 0.1 s, and the wait right after it matches that time before the
				// card is moved under the cemetery.
				battlePlayerBase.BattleView.InPlayView.RemoveCardFromView(targetToDestroyView, 0.1f);
			}));
			RegisterToMainVfx(WaitVfx.Create(0.1f));

			// 墓地へ
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.CemeteryParent.transform;
			}));

			// Queued last so the image material is unloaded only after the card is hidden and
			// reparented.
			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}

	// デッキ/戦場リソース上限処理で邪魔なカードを破壊する演出
	public class DestroyOverflowCard : DestroyVfx
	{
		public DestroyOverflowCard(IBattleCardView targetToDestroyView, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			// During recovery only the effect is skipped; hiding, moving under the cemetery and
			// unloading still run.
			if(!BattleManagerBase.GetIns().IsRecovery)
			{
				// 演出
				var fileNames = new FileNamePair("cmn_card_destroy_6");
				// Always uses the same banish-style effect whatever the death type, placed on the
				// card wrap object rather than the card transform.
				RegisterVfxWithLoading(new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.CardWrapObject.transform));
			}

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.GameObject.SetActive(false);
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.CemeteryParent.transform;
			}));

			RegisterToMainVfx(WaitVfx.Create(0.1f));

			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}


	// フィールド魔法破壊
	public class DestroyActionCardVfx : DestroyVfx
	{
		public DestroyActionCardVfx(IBattleCardView targetToDestroyView, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			// Has no effect and no recovery check: the card is only hidden, moved under the
			// cemetery and, if evolved, unloaded.
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.GameObject.SetActive(false);
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.CemeteryParent.transform;
			}));

			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}


	// クラスキャラに限らずキャラの破壊時に攻撃表示が詰まるのを防ぐため高速化（なるべくこちらのクラスを利用するように対応！）
	public class DestroyClassVfx : DestroyVfx
	{
		private const string COMMON_CLASS_DESTROY_EFFECT_NAME = "cmn_class_destroy_1";
		private const string BELPHOMET_DESTROY_EFFECT_NAME = "cmn_class_destroy_st1";

		public DestroyClassVfx(IBattleCardView targetToDestroyView, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr, bool isRetire)
			: base(targetToDestroyView, resourceMgr)
		{
			// In a puzzle battle, the player's own class gets no destruction sequence unless this
			// is a retire, because the constructor returns before queueing anything.
			if(BattleManagerBase.GetIns().IsPuzzleMgr && !isRetire && targetToDestroyView.PlayerInfoPair.ReadOnlySelf.IsPlayer) { return; }

			// 破壊演出
			string effectFileBaseName = COMMON_CLASS_DESTROY_EFFECT_NAME;
			Se.TYPE seType = Se.TYPE.SYS_BREAK_LEADER;
			// ストーリー特殊演出スキップ判定
			var isBelphomet = false;
			// For the opponent, when this story data flag is set, the alternative effect and sound
			// are used and isBelphomet drops the hide-and-shake tail further down.
			if(!battlePlayerBase.IsPlayer && GameMgr.GetIns().GetDataMgr().SkipStorySpecialBatlleResult)
			{
				effectFileBaseName = BELPHOMET_DESTROY_EFFECT_NAME;
				seType = Se.TYPE.SYS_BREAK_LEADER_ST1;
				isBelphomet = true;
			}

			var soundMgr = GameMgr.GetIns().GetSoundMgr();
			var fileNames = new FileNamePair(effectFileBaseName);
			// Picks the retire emotion for a retire and the default one otherwise; for the
			// opponent in a story battle, the story-lose emotion overrides both.
			var emotionType =  isRetire ? ClassCharaPrm.EmotionType.RETIRE : ClassCharaPrm.EmotionType.INVALID_PRESS_CHARA_3_2;
			if(!battlePlayerBase.IsPlayer && GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Story)
			{
				emotionType = ClassCharaPrm.EmotionType.STORY_LOSE;
			}

			ParallelVfxPlayer emotion = ParallelVfxPlayer.Create();
			var battlePlayer = battlePlayerBase.BattleMgr.BattlePlayer;
			var battleEnemy = battlePlayerBase.BattleMgr.BattleEnemy;

			// Handed to the manager's immediate queue instead of this sequence; it hides the
			// turn-end and menu buttons and clears the battle view.
			battlePlayerBase.BattleMgr.VfxMgr.RegisterImmediateVfx(InstantVfx.Create(() =>
			{
				battlePlayer.PlayerBattleView.HideTurnEndButton();
				battlePlayer.BattleMgr.MenuButtonObject.gameObject.SetActive(false);
				battlePlayer.BattleMgr.OperateMgr.AllClearBattleView();
			}));

			// When both classes are dead, only the side whose turn it is plays the emotion, while
			// the other waits the same 2 s; when only one class is dead, the emotion always plays.
			if(battlePlayer.Class.IsDead && battleEnemy.Class.IsDead && battlePlayerBase.IsSelfTurn)
			{
				emotion.Register(battlePlayerBase.Emotion.PlayEmotion(emotionType, 2.0f));
			}
			//相打ちの時
			else if(battlePlayer.Class.IsDead && battleEnemy.Class.IsDead && !battlePlayerBase.IsSelfTurn)
			{
				emotion.Register(WaitVfx.Create(2.0f));
			}
			else
			{
				emotion.Register(battlePlayerBase.Emotion.PlayEmotion(emotionType, 2.0f));
			}

			var sharkingEmption = SequentialVfxPlayer.Create();

			// Without a game object or transform, no effect is loaded and this sequence stays
			// empty.
			if(targetToDestroyView.GameObject != null && targetToDestroyView.Transform != null)
			{
				var effectVfx = new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.Transform);
				RegisterToLoadingVfx(effectVfx.LoadingVfx);
				sharkingEmption.Register(effectVfx.MainVfx);
			}

			var shakingAndDestoryClassVfx = SequentialVfxPlayer.Create();

			// Timeline: a 1 s wait; then the effect, hand unfocus, break sound and BGM stop in
			// parallel; then the shake.
			shakingAndDestoryClassVfx.Register(WaitVfx.Create(1.0f));
			shakingAndDestoryClassVfx.Register(ParallelVfxPlayer.Create(sharkingEmption, battlePlayerBase.BattleView.HandView.HandUnfocus(), InstantVfx.Create(() =>
			{
				soundMgr.PlaySe(seType);
				soundMgr.StopBGM();
			})));
			shakingAndDestoryClassVfx.Register(InstantVfx.Create(() =>
			{
				// Queues ten shakes 0.1 s apart whose amount grows by 0.005 each time, from 0 on
				// the first to 0.045 on the tenth, covering about 1 s in all.
				for(int count = 0; count < 10; count++)
				{
					iTween.ShakePosition(targetToDestroyView.GameObject, iTween.Hash("amount", Vector3.one * (count * 0.005f), "time", 0.1f, "delay", count * 0.1f));
				}
			}));

			// On the normal path the class is hidden 1 s into the shake, then the camera and field
			// shake for 2 s before ShakeComplete is queued.
			if(!isBelphomet)
			{
				shakingAndDestoryClassVfx.Register(WaitVfx.Create(1.0f));
				shakingAndDestoryClassVfx.Register(InstantVfx.Create(() =>
				{
					targetToDestroyView.GameObject.SetActive(false);
				}));
				// カメラを振動させる
				shakingAndDestoryClassVfx.Register(targetToDestroyView.m_BattleCamera.ShakeCamera(Vector3.one * 0.2f, 2.0f));
				shakingAndDestoryClassVfx.Register(InstantVfx.Create(() =>
				{
					targetToDestroyView.m_BackGround.StartFieldShake();
				}));
				shakingAndDestoryClassVfx.Register(WaitVfx.Create(2.0f));

				shakingAndDestoryClassVfx.Register(targetToDestroyView.m_BattleCamera.ShakeComplete());
			}

			// Disables the class card's collider in parallel with the emotion and destruction
			// tracks.
			var vfk = InstantVfx.Create(() => { targetToDestroyView.GameObject.GetComponent<CardTemplate>().Collider.enabled = false; });

			RegisterToMainVfx(ParallelVfxPlayer.Create(emotion, shakingAndDestoryClassVfx, vfk));
		}
	}

	// 手札からの破壊演出
	public class DestroyHandCardVfx : DestroyVfx
	{
		public DestroyHandCardVfx(IBattleCardView targetToDestroyView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			// During recovery nothing is queued for the hand card.
			if(BattleManagerBase.GetIns().IsRecovery) { return; }

			var fileNames = GetDestroyEffectFileNames(deathTypes, targetToDestroyView);
			var effectVfx = new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.Transform);
			RegisterToLoadingVfx(effectVfx.LoadingVfx);
			// The effect, the sound check and the removal from the hand all start in one parallel
			// step, so the card disappears while the effect plays at its transform.
			RegisterToMainVfx(ParallelVfxPlayer.Create(
				effectVfx.MainVfx,
				InstantVfx.Create(() =>
				{
					// 秘文による破壊かどうかで SE が異なる
					if(!targetToDestroyView.CardInfo.SkillApplyInformation.IsDestroyByBanish)
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BREAK_CHARACTER);
					}
				}),

				SequentialVfxPlayer.Create(
					InstantVfx.Create(() =>
					{
						// 消す演出
						battlePlayerBase.BattleView.HandView.RemoveCardFromView(targetToDestroyView, 0.1f); //手札から
						targetToDestroyView.GameObject.SetActive(false);     //不可視にする(この後すぐに親が変わるので、移動した状態ですぐに表示がされるのを防ぐ為先に不可視にしていない)

						// 場にはあらかじめ子としてつけて置いて、ユーザーから見えない位置、例えば墓地にしておくことで、できるだけ移動による不自然のないようにしている。
						targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.CemeteryParent.transform;
					})
				)
			));

			// Queued after the parallel step, so unloading happens only once the card has been
			// hidden and reparented.
			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}

	// カードのBanish演出
	public class BanishVfx : DestroyVfx
	{
		public BanishVfx(IBattleCardView targetToDestroyView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			// During recovery nothing is queued, so the card stays where it is.
			if(BattleManagerBase.GetIns().IsRecovery) { return; }

			// 演出
			var fileNames = GetDestroyEffectFileNames(deathTypes, targetToDestroyView);
			var effectVfx = new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.Transform);
			RegisterToLoadingVfx(effectVfx.LoadingVfx);
			RegisterToMainVfx(ParallelVfxPlayer.Create(
				effectVfx.MainVfx,
				InstantVfx.Create(() => { PlayDestroySE(deathTypes); })
			));

			// 消す演出
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.GameObject.SetActive(false);  //不可視にする(この後すぐに親が変わるので、移動した状態ですぐに表示がされるのを防ぐ為先に不可視にしていない)
			}));
			// Holds for BANISH_WAIT_TIME, 0.5 s, with the card hidden before it is taken off the
			// board view and moved to the banish zone.
			RegisterToMainVfx(WaitVfx.Create(BANISH_WAIT_TIME));

			// Banishゾーン
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				// 最初に戦場に置いていない場合を考えて二重での削除を行なっている(基本ここのRemoveされる)
				battlePlayerBase.BattleView.InPlayView.RemoveCardFromView(targetToDestroyView, 0.1f);
				// Moving the card under the banish parent rather than the cemetery keeps banished
				// cards apart from destroyed ones.
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.BanishParent.transform;
			}));

			// 少し待つ
			RegisterToMainVfx(WaitVfx.Create(0.1f)); // とりあえず適当な値にしておいた。

			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}

	// カードBanish 手札
	public class BanishHandVfx : DestroyVfx
	{
		public BanishHandVfx(IBattleCardView targetToDestroyView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr)
			: base(targetToDestroyView, resourceMgr)
		{
			if(BattleManagerBase.GetIns().IsRecovery) { return; }

			// 演出
			var fileNames = GetDestroyEffectFileNames(deathTypes, targetToDestroyView);
			// Registers the effect's loading and main steps together.
			RegisterVfxWithLoading(new LoadAndPlayEffectVfx(fileNames.ObjectFileName, fileNames.SeFileName, targetToDestroyView.Transform, 0.3f));
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				// 消す演出
				targetToDestroyView.GameObject.SetActive(false);  //不可視にする(この後すぐに親が変わるので、移動した状態ですぐに表示がされるのを防ぐ為先に不可視にしていない)
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.BanishParent.transform;  //移動
			}));
			// 破壊演出にかかる時間分待つ(とりあえずで、0.25秒待つ)
			RegisterToMainVfx(WaitVfx.Create(0.25f));

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				// Removal from the hand view comes only after the card is hidden, reparented and a
				// 0.25 s wait; with the second wait, 0.5 s passes before the unload step.
				battlePlayerBase.BattleView.HandView.RemoveCardFromView(targetToDestroyView, 0.1f);//手札から消す
			}));

			RegisterToMainVfx(WaitVfx.Create(0.25f)); // とりあえず適当な値にしておいた。

			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}
}
