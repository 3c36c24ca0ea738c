/*
 * Replays a recorded single-player battle from an operation file. Recovery turns off the AI and
 * leader emotions, redoes the mulligan from the recorded replacement indices, starts the battle
 * and queues the recorded action commands. Each later UpdateRecovery call applies one command.
 * Once no commands remain, it restores the views and returns an effect that turns the AI and
 * emotions back on and raises the end event.
 */
using Cute;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Wizard.Battle.Operation;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View;
using Wizard.Battle.Mulligan;

namespace Wizard.Battle.Recovery
{
	public class SingleBattleRecoveryManager : RecoveryManagerBase
	{
		protected BattlePlayer _battlePlayer;
		protected BattleEnemy _battleEnemy;
		/// <summary>
		/// Holds the commands still to replay; each UpdateRecovery call shrinks it by one through
		/// Skip, so it becomes a lazily chained sequence rather than a stored collection.
		/// </summary>
		protected IEnumerable<IOperationCommand> _commands;
		private EnemyAI ai;
		protected bool _isBeforeFramePlayerTurn = true;

		public SingleBattleRecoveryManager(string filePath)
			: base(filePath)
		{
		}

		protected override List<int> CreateEnemyDeckIDList(BattleConditionEnemyInfo enemyInfo)
		{
			return enemyInfo.DeckCardInfos.Select(i => i.CardId.Value).ToList();
		}

		public override VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine)
		{
			_battlePlayer = battlePlayer;
			_battleEnemy = battleEnemy;
			ai = BattleManagerBase.GetIns().EnemyAI as EnemyAI;

			// The AI and emotions stay off while commands are replayed and are switched back on
			// only inside the final effect built by UpdateRecovery.
			_battleEnemy.EnableEnemyAI = false;

			_battlePlayer.Emotion.Enable = false;
			_battleEnemy.Emotion.Enable = false;

			BattleManagerBase.GetIns().SetupEvolCount(_operationInfo.SetupInfo.DidPlayerGoFirst);

			var mulliganMgr = new SingleMulliganMgr();
			var mulliganInfo = GameMgr.GetIns().GetGameObjMgr().AddUIContainerChildPrefab("Prefab/UI/MulliganInfo").GetComponent<MulliganInfoControl>();
			mulliganMgr.InitMulligan(mulliganInfo, battlePlayer.PlayerBattleView);

			StartRecoveryEvent.Call();
			// Without a mulligan record, both end events fire at once and _needUpdate is not set
			// here, so no recorded commands are queued for replay.
			if (!HasMulliganInfo)
			{
				EndDataRecoveryEvent.Call();
				EndRecoveryEvent.Call();
				return NullVfx.GetInstance();
			}

			var skillProcessor = new SkillProcessor();
			mulliganMgr.MulliganStartDraw(_operationInfo.SetupInfo.DidPlayerGoFirst, skillProcessor);

			foreach (var cardIndex in _operationInfo.SetupInfo.PlayerMulliganReplaceCards)
			{
				// Recorded indices are matched to hand cards by Index. An index with no card in
				// hand is skipped, and SingleOrDefault throws if two hand cards share that index.
				var mulliganAbandonCard = battlePlayer.HandCardList.SingleOrDefault(c => c.Index == cardIndex);
				if (mulliganAbandonCard != null)
				{
					mulliganMgr.AbandonList.Add(mulliganAbandonCard);
				}
			}

			mulliganMgr.Submit(BattleManagerBase.GetIns());
			mulliganMgr.GetMulliganInfo().SetPlayerReady();
			// the first turn starts as after a mulligan; the record goes on from there
			BattleManagerBase.GetIns().VfxMgr.RegisterSequentialVfx(BattleManagerBase.GetIns().StartBattle());
			_commands = _operationInfo.ActionCommands;
			_needUpdate = true;

			// Stays true until UpdateRecovery has applied every command and clears it.
			BattleManagerBase.GetIns().IsRecovery = true;
			return NullVfx.GetInstance();
		}

		public override VfxBase UpdateRecovery()
		{
			if (!_needUpdate)
				return NullVfx.GetInstance();

			BattleManagerBase battleManager = BattleManagerBase.GetIns();

			if (_battleEnemy.IsSelfTurn)
			{
				foreach (var handCard in _battleEnemy.HandCardList)
				{
					handCard.SetOnDraw(false);
				}
			}

			_isBeforeFramePlayerTurn = _battlePlayer.IsSelfTurn;

			var curCommand = _commands.FirstOrDefault();
			if (curCommand != null)
			{
				// The AI's virtual field is refreshed before each replayed command and once more
				// after the last one.
				if (ai != null)
				{
					ai.UpdateAICurrentVirtualField();
				}
				curCommand.Operation(battleManager);
			}

			_commands = _commands.Skip(1);

			// Returning here while commands remain limits each call to one command. The finishing
			// steps below run only on the call that finds the sequence empty.
			if (_commands.Any() || _commands is TurnEndOperationCommand)
				return NullVfx.GetInstance();

			if (ai != null)
			{
				ai.UpdateAICurrentVirtualField();
			}

			EndDataRecovery();
			RecoveryTurnStartPanel();

			_battlePlayer.PlayerBattleView.ClearPlayQueue();
			if (_battlePlayer.IsSelfTurn)
			{
				_battlePlayer.TurnStartEffectEnd();
			}

			_battleEnemy.BattleView.ClearPlayQueue();

			// These run in parallel: a font change, both board views and both battlers rebuilding
			// their state. The player's view gets DidPlayerGoFirst and the enemy's view gets its
			// negation.
			var backgroundVfx = ParallelVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetBattleCtrl().StartCoroutine(FontChanger.FontChange(null));
				}),
				_battlePlayer.BattleView.Recovery(_operationInfo.SetupInfo.DidPlayerGoFirst),
				_battleEnemy.BattleView.Recovery(!_operationInfo.SetupInfo.DidPlayerGoFirst),
				_battlePlayer.Recovery(),
				_battleEnemy.Recovery()
				);

			var playerSkinId = GameMgr.GetIns().GetDataMgr().GetPlayerSkinId();
			// Skin ids are zero-padded to two digits, so 7 becomes "07", forming the asset key
			// whose load the effect waits for.
			var playerCharaId = playerSkinId.ToString("00");

			var enemyCharaId = GameMgr.GetIns().GetDataMgr().GetEnemySkinId().ToString("00");

			backgroundVfx.Register(new WaitLoadResourceVfx(playerCharaId.GetAssetTypePath(Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
			backgroundVfx.Register(new WaitLoadResourceVfx(enemyCharaId.GetAssetTypePath(Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));

			IBattlePlayerView currentTargetOwnerView = _battleEnemy.IsSelfTurn ? _battleEnemy.BattleView : _battlePlayer.BattleView;

			var turnStartVfx = SequentialVfxPlayer.Create();

			turnStartVfx.Register(backgroundVfx);
			turnStartVfx.Register(HandViewBase.CreateHideCardMeshesVfx(_battleEnemy.HandCardList));
			// This step is sequenced after the parallel restore and the mesh hiding, so the AI,
			// emotions and end event resume only once those effects have finished.
			turnStartVfx.Register(InstantVfx.Create(() =>
			{
				_battleEnemy.EnableEnemyAI = true;

				_battlePlayer.Emotion.Enable = true;
				_battleEnemy.Emotion.Enable = true;

				ResetLeaderAnimation(_battlePlayer, _battleEnemy);

				_battlePlayer.UpdateHandCardsPlayability(false);

				Dump(_battlePlayer, _battleEnemy);

				EndRecoveryEvent.Call();
			}));
			turnStartVfx.Register(currentTargetOwnerView.RecoveryTurnStart());

			// Cleared when the effect is built, not when it finishes playing, so the returned
			// effect still plays after recovery is marked over.
			battleManager.IsRecovery = false;

			return turnStartVfx;
		}

		public SetupConditionInfo GetSetupConditionInfo()
		{
			if (_operationInfo == null)
			{
				return null;
			}

			return _operationInfo.SetupInfo;
		}

		public void CreateRecoveryFileFromTempFile()
		{
			if (!SingleBattleRecoveryRecordManager.IsExistsTempSingleRecoveryFile())
			{
				return;
			}

			var recordBaseDirPath = OperationRecorderBase.RecordDirectoryPath;
			var tempFilePath = recordBaseDirPath + "temp_recovery_single.json";
			var recoveryFilePath = recordBaseDirPath + RecoveryRecordManagerBase.SingleRecoveryWrapper;

			// The copy overwrites any existing recovery file. The temp file is deleted only after
			// the copy returns, so a copy that throws leaves it in place.
			System.IO.File.Copy(tempFilePath, recoveryFilePath, true);
			SingleBattleRecoveryRecordManager.DeleteTempRecoveryFile();
		}
	}
}
