/*
 * Runs the third tutorial battle, which teaches the mulligan and then lets the player fight an
 * AI-driven enemy. The enemy deck comes from the first practice AI setting, and SoloBattleEnemyAI
 * plays it. One player-turn entry holds the whole guided sequence. Its mulligan steps advance
 * through the mulligan zone, drag and submit events wired in SetupTutorialActionEvents.
 * canPlayerStartActing keeps the touch control blocked until the last intro popup succeeds. The
 * static round counter is reset at opening and advanced on each completed turn start, which times
 * a later help page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Wizard.BattleMgr;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.Mulligan;
using Cute;
using NtTutorialMgr = global::Tutorial.NtTutorialMgr;

namespace Wizard.Battle.Tutorial
{
	public class Tutorial3BattleMgr : TutorialBattleMgrBase
	{
		/// <summary>
		/// Stays false until the intro popup after the mulligan succeeds. The touch control reads
		/// it through a lambda, so it sees the change later.
		/// </summary>
		private bool canPlayerStartActing;

		public Tutorial3BattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator) {}

		protected override TouchControl CreateTouchControl() 
		{
			return new TutorialWithMulliganTouchControl(this, _battleCamera, _backGround, () => canPlayerStartActing);
		}

		protected override int CreateBackgroundId() { return 1; }

		public override void StartOpening(int FirstAttack)
		{
			base.StartOpening(FirstAttack);
			// The player goes second here.
			SetupInitialGameState(isPlayerFirstAttack:false, IsPhaseSuccess:false, 20, 10);
			// round is static and outlives any single battle, so it is reset on each opening.
			round = 1;
		}

		/// <summary>
		/// Kept empty so this battle adds no per-card event handling.
		/// </summary>
		public override void SetupCardEvent(BattleCardBase card)
		{
			// do nothing
		}

		public override void SetupEnemyAI()
		{
			// Loads the buffered battle state before the AI is assigned and initialised with the
			// enemy and then the player. The last step turns enemy AI play on.
			var enemyAI = new SoloBattleEnemyAI();
			enemyAI.LoadBufferedBattleState();
			EnemyAI = enemyAI;
			EnemyAI.InitOnGame(BattleEnemy, BattlePlayer);
			BattleEnemy.EnableEnemyAI = true;
		}

		/// <summary>
		/// Returns true for every action type, so the current step's type never blocks an input
		/// here.
		/// </summary>
		public override bool IsActionTypeExecutable(TutorialAction.ActionType actionTypeToCompare)
		{
			// マリガンはシーケンスの影響を受けないので
			return true;
		}

		protected override void SetupTutorialActionEvents()
		{
			// 必要な時だけ VFX_TRIGGER 1 を有効にするため、
			// ぶん投げた直後にアクションなしに戻して、OnStartMulligan で上書きする。

			OnEnterMulliganAbandonZone += () =>
					{
						// The null check covers the time after the last step has been dequeued.
						// Only MULLIGAN_DRAG steps react to the abandon zone.
						if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.MULLIGAN_DRAG)
							currentAction.OnActionStart.Call();  // 1個投げた直後
					};

			OnExitMulliganAbandonZone += () =>
					{
						if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.MULLIGAN_DRAG)
							currentAction.OnActionCancel.Call(); // 0個投げた直後
					};

			// A completed drag and a submit each advance only a step of the matching type.
			OnMulliganDragSuccess += () => ExecuteTutorialAction(TutorialAction.ActionType.MULLIGAN_DRAG);
			OnSubmitMulligan += () => ExecuteTutorialAction(TutorialAction.ActionType.MULLIGAN_SUBMIT);
		}

		//--------------------------------
		// チュートリアルに使用される情報
		//--------------------------------

		public override int TutorialNumber { get { return 3; } }
		protected override int PlayerCharaID { get { return 500008; } }

		//アイザック先生
		protected override int EnemyCharaID { get { return 500010; } }
		protected override int EnemyClassID { get { return 1; } }

		//--------------------------------
		// チュートリアル内容
		//--------------------------------

		protected override List<int> CreatePlayerDeck()	// フェルンメイを含む20枚
		{
			// The counts add up to 30 entries. For example, 100011020 is added 1 time and then 2
			// more, for 3 copies.
			var deck = new List<int>();
			deck.AddRange(Enumerable.Repeat(100011020, 1));	// スノーミスト
			deck.AddRange(Enumerable.Repeat(100011050, 1));	// プリズムリターン
			deck.AddRange(Enumerable.Repeat(100111070, 1));	// ブライトアーマー
			deck.AddRange(Enumerable.Repeat(100111020, 1));	// ライトブラスト
			deck.AddRange(Enumerable.Repeat(100011040, 1));	// 風の福音
			deck.AddRange(Enumerable.Repeat(100011020, 2));	// スノーミスト
			deck.AddRange(Enumerable.Repeat(100011030, 3));	// マジカルアクセル
			deck.AddRange(Enumerable.Repeat(100011040, 2));	// 風の福音
			deck.AddRange(Enumerable.Repeat(100011050, 2));	// プリズムリターン
			deck.AddRange(Enumerable.Repeat(100111010, 3));	// ファイアボール
			deck.AddRange(Enumerable.Repeat(100111020, 2));	// ライトブラスト
			deck.AddRange(Enumerable.Repeat(100111060, 3));	// フォトンバースト
			deck.AddRange(Enumerable.Repeat(100111030, 3));	// オーバーヒート・スラスター
			deck.AddRange(Enumerable.Repeat(100111070, 2));	// ブライトアーマー
			deck.AddRange(Enumerable.Repeat(100114010, 3));	// サブラインショット
			return deck;
		}

		protected override List<int> CreateEnemyDeck()
		{
			var deck = new List<int>();
			// Left empty because InitializeDeck builds the enemy deck from AI settings instead.
			return deck;
		}

		/// <summary>
		/// Advanced in the OnTurnStartComplete hook. Since it is static, every instance shares it.
		/// </summary>
		private static int round = 1;

		protected override void InitializeDeck()
		{
			var gameMgr = GameMgr.GetIns();

			var dataMgr = gameMgr.GetDataMgr();

			var playerDeck = CreatePlayerDeck();

			// Player deck data and the player character are set before Load, and the enemy
			// character and class before the AI deck and LoadEnemy.
			dataMgr.SetCurrentDeckData(playerDeck);
			dataMgr.SetPlayerCharaId(PlayerCharaID);
			dataMgr.Load();

			dataMgr.SetEnemyCharaId(EnemyCharaID);
			AreaSelectUI._selectStoryEnemyClassId = EnemyClassID;
			// Reads the practice AI setting at (0, 0) and passes its fields to build the enemy
			// deck.
			var aiSettingData = Data.Master.PracticeAISettingList.GetSettingData(0, 0);
			dataMgr.SetCurrentEnemyDeckDataFromAIDeck(0, aiSettingData.Difficulty , aiSettingData.LogicLevel, aiSettingData.MaxLife, aiSettingData.DeckId, aiSettingData.StyleId, aiSettingData.EmoteId);
			dataMgr.LoadEnemy();
		}

		/// <summary>
		/// A vfx whose only shown way to finish is StopBlocking setting IsEnd. It is used to hold a
		/// sequential player until a popup callback fires.
		/// </summary>
		public class BlockingVfx : VfxBase
		{
			public void StopBlocking()
			{
				IsEnd = true;
			}
		}

		public override void SetupNextTurnActions()
		{
			// Only one turn entry is built, so a second call finds the queue empty and clears
			// currentTurnActions.
			if (playerActions.Any())
			{
				currentTurnActions = playerActions.Dequeue();
				GetNextTutorialAction();
			}
			else
			{
				currentTurnActions = null;
			}
		}

		protected override VfxBase GetNextTutorialAction()
		{
			// Returns NullVfx when no step is left or when a popup is skipped.
			currentAction = currentTurnActions.GetNextAction();

			if (currentAction != null)
			{
				if (currentAction.actionType == TutorialAction.ActionType.POPUP)
				{
					// A popup is shown when the manager asks for popups or the step forces it.
					// Otherwise it is auto-executed after callNextActionDelayTime, for example 1
					// second for popups set to 1f.
					if (NtTutorialMgr.Instance.isNeedShowTutorialPopupDilag() ||
							currentAction.isNeedForceShowPopup)				// とにかく表示して閉じる必要がある
					{
						currentAction.OnBecomeCurrentAction.Call();

						return currentAction.OnBecomeCurrentActionFunc.GetAllFuncVfxResults();
					}
					else											// テキストを出している最中に閉じる
					{
						OnProcessIndexWhileHideDialog();

						NtTutorialMgr.Instance.DelayFuncCall(()=>ExecuteTutorialAction(TutorialAction.ActionType.POPUP), currentAction.callNextActionDelayTime);
					}
				}
				else
				{
					currentAction.OnBecomeCurrentAction.Call();

					return currentAction.OnBecomeCurrentActionFunc.GetAllFuncVfxResults();
				}
			}

			return NullVfx.GetInstance();
		}

		protected override void SetupTutorialInstantEndTurnConditions(Action baseFunctionCall)
		{
			// Calls the base behaviour directly and adds no extra instant-end conditions.
			baseFunctionCall.Call();
		}

		protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			var playerActionsCreator = new Queue<TutorialSingleTurnActions>();

			///////////////
			// 自分のターン
			///////////////
			{
				var actionCreator = new CustomQueue<TutorialAction>();

				// The first step is forced to show. It locks the turn-end button, hides skip,
				// disables mulligan submit, and shows a popup 1 second after the mulligan starts.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))	// マリガン・ドラッグ 1
						.OnBecomeCurrentAction += () => {
							BattlePlayer.PlayerBattleView.TurnEndButtonUI._isButtonForcedOff = true;
							TutoSkipBtn.gameObject.SetActive(false);

							var mulliganInfo = MulliganMgr.GetMulliganInfo();
							mulliganInfo.SubmitBtn.isEnabled = false;
							mulliganInfo.SubmitBtn.UpdateColor(true);

							mulliganInfo.OnStartMulligan += () =>
							{
								DisplayTutorialPopup(1f);
								IsRandomDraw = true;
							};
						};
				actionCreator.Last().isNeedForceShowPopup = true;
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))	// マリガンで残す／捨てる
							.OnBecomeCurrentAction += () => DisplayTutorialPopup();
				actionCreator.Last().callNextActionDelayTime = 1f;
				actionCreator.Last().OnActionSuccess += () => {
					// Re-enables the UI camera's UICamera component before help page 1010 opens
					// half a second later.
					UIManager.GetInstance().getCamera().GetComponent<UICamera>().enabled = true;
					NtTutorialMgr.Instance.DelayFuncCall(()=>NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int> { 1010 }), 0.5f);
				};

				// Each drag step opens its own help page, 1026 or 1027, when it becomes current.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.MULLIGAN_DRAG, 100011050)) // プリズムリターン
						.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int> { 1026 });
				SetupMulliganDragArrowEvents(actionCreator.Last());

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.MULLIGAN_DRAG, 100111070))	// ブライトアーマー
						.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int> { 1027 });
				SetupMulliganDragArrowEvents(actionCreator.Last());

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))	// マリガン 入れ替わり終わってからのポップアップ
							.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();
				actionCreator.Last().callNextActionDelayTime = 1f;
				// Submit stays disabled until both guided drags and this popup are done.
				actionCreator.Last().OnActionSuccess += () => {
					var mulliganInfo = MulliganMgr.GetMulliganInfo();
					mulliganInfo.SubmitBtn.isEnabled = true;
					mulliganInfo.SubmitBtn.UpdateColor(true);
				};

				var mulliganSubmit = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.MULLIGAN_SUBMIT));
				SetupMulliganSubmitEvents(mulliganSubmit);

				// Plays the popup and then a blocking vfx that ends only when the popup's callback
				// calls StopBlocking, so the sequence holds until that callback. It is kept in a
				// local so the same delegate can be unsubscribed later.
				Func<SkillProcessor, VfxBase> CreatePopupAndBlockingVfx = skillProcessor =>
				{
					var vfxPlayer = SequentialVfxPlayer.Create();
					var blockingVfx = new BlockingVfx();
					vfxPlayer.Register(CreateTutorialPopupVfx(0f, () => blockingVfx.StopBlocking()));
					vfxPlayer.Register(blockingVfx);
					return vfxPlayer;
				};

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
							.OnBecomeCurrentAction += () =>
							{
								BattlePlayer.OnTurnStartBeforeDraw += CreatePopupAndBlockingVfx;
			            };
				actionCreator.Last().callNextActionDelayTime = 1f;
				actionCreator.Last().OnActionSuccess += () =>
				{
					// Removes the turn-start hook after one use.
					BattlePlayer.OnTurnStartBeforeDraw -= CreatePopupAndBlockingVfx;
					BattlePlayer.OnPpChange += (before, after) =>
					{
						// A PP change to 1 opens help page 1028 after 3 seconds.
						if (after == 1)
						{
							NtTutorialMgr.Instance.DelayFuncCall(()=>{
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1028 });
							}, 3f);
						}
					};

					BattlePlayer.OnTurnStartComplete += () =>
					{
						// Starting from 1, the first completed turn start after this hook only
						// advances round to 2; the next one opens help page 1030 after 5 seconds.
						if (round == 2)
						{
							NtTutorialMgr.Instance.DelayFuncCall(()=>{
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1030 });
							}, 5f);
						}
            round++;
					};
				};

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
							.OnBecomeCurrentAction += () => DisplayTutorialPopup();
				actionCreator.Last().callNextActionDelayTime = 1;
				actionCreator.Last().OnActionSuccess += () =>
				{
					// Unlocks the turn-end button and skip, and sets canPlayerStartActing so touch
					// input is allowed from here.
					var ui = BattlePlayer.PlayerBattleView.TurnEndButtonUI;
					ui._isButtonForcedOff = false;
					ui.EnableButton();
					BattlePlayer.PlayerBattleView.UpdateTurnEndPulseEffect();
					TutoSkipBtn.gameObject.SetActive(true);

					canPlayerStartActing = true;

					BattlePlayer.OnPpChange += (before, after) => {
						// A PP change to 2 opens help page 1029 after 3 seconds.
						if (after == 2)
						{
							NtTutorialMgr.Instance.DelayFuncCall(()=>{
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1029 });
							}, 3f);
						}
					};
				};

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))	// 相手の先制攻撃時
						.OnBecomeCurrentAction += () =>
						{
							// Closes the dialog when the enemy class is destroyed by damage.
							BattleEnemy.Class.OnDamageDestroy += DisableSkipAndCloseCurrentDialog;

							OnWin += () =>
							{
								DisableSkipAndCloseCurrentDialog();
								// A win shows the rewards popup after 4.5 seconds, except in
								// TutorialReplay mode.
								if (AreaSelectUI.AREASELECT_MODE != AreaSelectUI.AreaSelectMode.TutorialReplay)
								{
									DisplayTutorialRewardsPopup(4.5f);
								}
							};
						};
				actionCreator.Last().isNeedForceShowPopup = true;

				playerActionsCreator.Enqueue(new TutorialSingleTurnActions(actionCreator.Queue));
			}

			return playerActionsCreator;
		}
	}
}
