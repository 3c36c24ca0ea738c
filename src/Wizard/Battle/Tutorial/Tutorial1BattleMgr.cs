/*
 * Scripts the first tutorial battle: a fixed background, fixed characters, fixed 30-card decks,
 * and a prescribed sequence of steps for each player turn and each enemy turn. CreatePlayerActions
 * builds five per-turn queues of TutorialAction steps (popups, card plays, attacks, waits), built
 * in turn order and, within a turn, in the order the player performs them. Each step's events show
 * popups, drag arrows, finger hints on the turn-end button and numbered dialogs.
 * CreateEnemyActions builds four one-play enemy turns whose cards are the targets of several
 * player attacks. Two helpers lift the PP panel above a popup through a UIPanel sorting order and
 * drop it back when the open dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Tutorial;
using Wizard.BattleMgr;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.Model;

namespace Wizard.Battle.Tutorial
{
	public class Tutorial1BattleMgr : TutorialBattleMgrBase
	{
		//===========================================================
		// 内部定数宣言
		//===========================================================
		// （ターン）
		private static int round = 1;

		//===========================================================
		// constructor
		//===========================================================
		public Tutorial1BattleMgr( IBattleMgrContentsCreator contentsCreator ) : base( contentsCreator )
		{
		}

		//===========================================================
		// フィールド生成確率
		//===========================================================
		protected override int CreateBackgroundId()
		{
			return 1;
		}

		//===========================================================
		// チュートリアル
		//===========================================================
		public override void StartOpening( int FirstAttack )
		{
			base.StartOpening( FirstAttack );
			// The base opening runs first, and the tutorial's fixed starting state is applied on
			// top of it with the same literal values every time.
			SetupInitialGameState( true, false, 20, 9 );
		}

		//===========================================================
		// チュートリアル（データ処理用）
		//===========================================================
		/// <summary>
		/// プロパティ：チュートリアル番号
		/// </summary>
		public override int TutorialNumber
		{
			get { return 1; }
		}

		/// <summary>
		/// プロパティ：プレイヤーキャラクターのID
		/// </summary>
		protected override int PlayerCharaID
		{
			get { return 500008; }
		}

		/// <summary>
		/// プロパティ：敵キャラクターのID
		/// </summary>
		protected override int EnemyCharaID
		{
			get { return 500010; }
		}

		/// <summary>
		/// プロパティ：敵キャラクターのクラスID
		/// </summary>
		protected override int EnemyClassID
		{
			get { return 1; }
		}

		/// <summary>
		/// プレイヤーキャラクターのデッキ生成処理
		/// </summary>
		protected override List<int> CreatePlayerDeck()
		{
			// Five distinct cards in this order, then 25 more copies of the first, giving 30
			// entries in which 100011010 appears 26 times.
			var deck = new List<int>( new int[] { 100011010, 100011020, 100011030, 100011050, 100011040 } );

			deck.AddRange( Enumerable.Repeat( 100011010, 25 ) );  // チャットディスペルを25枚追加
			return deck;
		}

		/// <summary>
		/// エネミーキャラクターのデッキ生成処理
		/// </summary>
		protected override List<int> CreateEnemyDeck()
		{
			var deck = new List<int>( new int[] { 900111010, 900111010, 101021020, 900031010 } );
			// 4 listed cards plus 26 copies gives 30 entries; 900111010 appears twice, matching
			// the enemy's first two scripted plays.
			deck.AddRange( Enumerable.Repeat( 100011010, 26 ) );  // チャットディスペルを26枚追加
			return deck;
		}

		// ターンごとの内容を保持するQueueを生成するメソッド
		protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			// Each turn is built in a CustomQueue whose Enqueue hands back the step, so events are
			// attached after enqueueing; only each CustomQueue's Queue is passed on at the end.
			var playerTurnActionQueue = new Queue<TutorialSingleTurnActions>();
			var action_1_1_1 = new CustomQueue<TutorialAction>();
			var popupEventAction = action_1_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			// This opening popup is forced to show. While it is current the skip button is hidden
			// and the popup vfx is hooked to run after the player's turn starts. On success the
			// skip button returns and dialogs 1000 and, 0.5 seconds later, 1001 open.
			popupEventAction.isNeedForceShowPopup = true;
			popupEventAction.OnBecomeCurrentAction += () =>
				{
					TutoSkipBtn.gameObject.SetActive( false );
					BattlePlayer.OnAfterPlayerTurnStart += () => SequentialVfxPlayer.Create( CreateTutorialPopupVfx() );
				};
			popupEventAction.OnActionSuccess += () =>
				{
					TutoSkipBtn.gameObject.SetActive( true );
					NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1000 } );
					NtTutorialMgr.Instance.DelayFuncCall( () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1001 } ), 0.5f );
				};
			var play1_1_event1 = action_1_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011010 ) );
			// In this method the arrow flag is true for every PLAY step and false for every ATTACK
			// step.
			SetUpArrowAnimationEvents( play1_1_event1, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			var action_1_2_1 = action_1_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			// Unlike the turn-start hooks, the Func variant returns the popup vfx directly, so it
			// plays as soon as this step becomes current.
			action_1_2_1.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();
			action_1_2_1.OnActionSuccess += () =>
				{
					// After the first play, the finger points at the turn-end button and is hidden
					// on OnTurnEnd; success is reported before the player's turn ends, and dialog
					// 1002 opens.
					ShowFingerAnimationOnTurnEndButton();
					OperateMgr.OnTurnEnd += HideFingerAnimation;
					OperateMgr.OnBeforePlayerTurnEnd += ReportSuccessfulActionToServer;
					NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1002 } );
				};

			var action_2_1_1 = new CustomQueue<TutorialAction>();
			var action_2_1_2 = action_2_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			// The turn's first popup is not shown at once; its vfx is attached to
			// OnAfterPlayerTurnStart so it appears only once the new turn has started.
			action_2_1_2.OnBecomeCurrentAction += (() => 
				BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx );

			action_2_1_2.OnActionSuccess += () => 
				{
					NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1005 } );
					// Dialog 1005 opens at once and dialog 1003 one second later.
					NtTutorialMgr.Instance.DelayFuncCall( () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1003 } ), 1f );
				};

			// The target 900111010 is the card the enemy plays in its first scripted turn.
			var attack_1_1_event1 = action_2_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011010, 900111010 ) );
			SetUpArrowAnimationEvents( attack_1_1_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			attack_1_1_event1.OnBecomeCurrentAction += () => { };

			var action_2_1_3 = action_2_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			// The popup vfx and the PP panel raise play in sequence; wrapping the raise in an
			// InstantVfx lets it run at its place in that sequence.
			action_2_1_3.OnBecomeCurrentActionFunc += () => SequentialVfxPlayer.Create( CreateTutorialPopupVfx(), SetUIRenderLayerAbovePopup( BattlePlayer.StatusPanelControl.GetPPPanel() ) );
			action_2_1_3.OnActionSuccess += () =>
				{
					// This runs before dialog 1006 is requested, so the lowering is tied to
					// whichever dialog is open at success time.
					SetUIRenderLayerBelowPopup( BattlePlayer.StatusPanelControl.GetPPPanel() );
					NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1006 } );
				};

			var play_1_1_event2 = action_2_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011020 ) );
			play_1_1_event2.OnBecomeCurrentAction += () => { };
			SetUpArrowAnimationEvents( play_1_1_event2, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			var wait_1_1_event1 = action_2_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_1_1_event1 );
			// A WAIT follows each play or attack; after the turn's last wait the finger points at
			// the turn-end button.
			wait_1_1_event1.OnActionSuccess += () => ShowFingerAnimationOnTurnEndButton();

			var action_2_2_1 = new CustomQueue<TutorialAction>();
			var action_2_2_2 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_2_2.OnBecomeCurrentAction += () =>
				BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
			action_2_2_2.OnActionSuccess += () => 
				NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1015 } );

			// Attacks with target 0 use the DRAG_2 arrow throughout, while attacks on a card use
			// DRAG_1.
			var attack_2_1_event1 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011010, 0 ) );
			attack_2_1_event1.OnActionSuccess += () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1016 } );
			SetUpArrowAnimationEvents( attack_2_1_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
			var wait_2_1_event1 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_1_event1 );
			var action_2_2_3 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_2_3.isNeedForceShowPopup = true;
			// A forced popup that drives itself: after 1 second dialog 1017 opens, and after this
			// step's callNextActionDelayTime ExecuteTutorialAction(POPUP) is called from code,
			// with no tap needed.
			action_2_2_3.OnBecomeCurrentAction += () =>
				{
					NtTutorialMgr.Instance.DelayFuncCall( () => 
						{ 
							NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1017 } );
							NtTutorialMgr.Instance.DelayFuncCall( () => ExecuteTutorialAction( TutorialAction.ActionType.POPUP ), action_2_2_3.callNextActionDelayTime );
						}, 1f );
				};

			var attack_2_3_event1 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011020, 900111010 ) );
			SetUpArrowAnimationEvents( attack_2_3_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			var wait_2_3_event1 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_3_event1 );

			var action_2_2_4 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_2_4.isNeedForceShowPopup = true;
			// Same self-driving pattern as the earlier forced popup, opening dialog 1018 instead.
			action_2_2_4.OnBecomeCurrentAction += () =>
				{
					NtTutorialMgr.Instance.DelayFuncCall( () => 
						{ 
							NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1018 } );
							NtTutorialMgr.Instance.DelayFuncCall( () => ExecuteTutorialAction( TutorialAction.ActionType.POPUP ), action_2_2_4.callNextActionDelayTime );
						}, 1f );
				};

			var play_2_1_event2 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011030 ) );
			SetUpArrowAnimationEvents( play_2_1_event2, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			var wait_2_3_event2 = action_2_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_3_event2 );
			wait_2_3_event2.OnActionSuccess += () => ShowFingerAnimationOnTurnEndButton();

			var action_2_4_1 = new CustomQueue<TutorialAction>();
			var action_2_4_2 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_4_2.isNeedForceShowPopup = true;
			// Both handlers fire when the step becomes current: dialog 1007 is only scheduled 2
			// seconds out, while ExecuteTutorialAction(POPUP) runs immediately. The dialog can
			// therefore appear after later steps have begun.
			action_2_4_2.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.DelayFuncCall( () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1007 } ), 2f );
			action_2_4_2.OnBecomeCurrentAction += () => ExecuteTutorialAction( TutorialAction.ActionType.POPUP );

			var action_2_4_3 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_4_3.OnBecomeCurrentAction += () =>
				BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;

			// 101021020 is the enemy's third-turn play.
			var attack_2_2_event1 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011020, 101021020 ) );
			attack_2_2_event1.OnBecomeCurrentAction += (() => { } );
			SetUpArrowAnimationEvents( attack_2_2_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
			var wait_2_5_event1 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_5_event1 );

			var attack_2_3_event2 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011010, 0 ) );
			// When this step becomes current, a handler on OnTurnStartComplete is added that opens
			// dialog 1008 two seconds after the turn start completes.
			attack_2_3_event2.OnBecomeCurrentAction += () =>
				BattlePlayer.OnTurnStartComplete += () => NtTutorialMgr.Instance.DelayFuncCall( () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1008 } ), 2f );
			SetUpArrowAnimationEvents( attack_2_3_event2, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );

			var wait_2_6_event1 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_6_event1 );
			var attack_2_4_event1 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011030, 0 ) );
			SetUpArrowAnimationEvents( attack_2_4_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
			var wait_2_6_event2 = action_2_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_6_event2 );
			wait_2_6_event2.OnActionSuccess += () => ShowFingerAnimationOnTurnEndButton();

			var action_2_5_1 = new CustomQueue<TutorialAction>();

			var action_2_5_2 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			action_2_5_2.OnBecomeCurrentAction += () =>
				BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;

			var play_2_1_event3 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011040 ) );
			play_2_1_event3.OnActionSuccess += () => { };
			SetUpArrowAnimationEvents( play_2_1_event3, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
			var wait_2_7_event1 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_7_event1 );

			// The evolve steps for 100011040 are inserted into this turn after its play and wait,
			// so evolving comes before the popup and attacks below.
			SetupEvolveFromDetailPanelEventChain( action_2_5_1, 100011040 );

			var oiTest = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			oiTest.OnBecomeCurrentActionFunc += (() => CreateTutorialPopupVfx());

			// 900031010 is the enemy's fourth-turn play; the arrow for this attack is shown only
			// after a 2.2 second delay.
			var attack_2_5_event1 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011040, 900031010 ) );
			attack_2_5_event1.isNeedDelayShowArrow = true;
			attack_2_5_event1.defaultDelayTime = 2.2f;
			SetUpArrowAnimationEvents( attack_2_5_event1, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );

			var oiTest2 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP ) );
			oiTest2.OnBecomeCurrentActionFunc += (() => CreateTutorialPopupVfx());

			var attack_2_4_event2 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011010, 0 ) );
			attack_2_4_event2.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int> { 1009 } );
			SetUpArrowAnimationEvents( attack_2_4_event2, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
			var wait_2_8_event1 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT ) );
			SetUpWaitAction( wait_2_8_event1 );

			var attack_2_5_event2 = action_2_5_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100011030, 0 ) );
			SetUpArrowAnimationEvents( attack_2_5_event2, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
			// The final scripted step: its success disables skip and closes the open dialog.
			attack_2_5_event2.OnActionSuccess += DisableSkipAndCloseCurrentDialog;

			// Turn order here is the order of the player's five scripted turns.
			playerTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_1_1_1.Queue ) );
			playerTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_2_1_1.Queue ) );
			playerTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_2_2_1.Queue ) );
			playerTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_2_4_1.Queue ) );
			playerTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_2_5_1.Queue ) );
			return playerTurnActionQueue;
		}

		protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
		{
			var enemyTurnActionQueue = new Queue<TutorialSingleTurnActions>();

			//1ターン目
			var action_1_1 = new Queue<TutorialAction>();
			action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 900111010 ) );

			//2ターン目
			var action_2_1 = new Queue<TutorialAction>();
			// Kept in a variable only so a success handler can be attached; the handler writes a
			// log at error level.
			var action_2_2 = new TutorialAction( TutorialAction.ActionType.PLAY, 900111010 );
			action_2_2.OnActionSuccess += () => 
			{
				Debug.LogError("Enemy play 1007 teatch point");
			};
			action_2_1.Enqueue( action_2_2 );

			//3ターン目
			var action_3_1 = new Queue<TutorialAction>();
			action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101021020 ) );

			//4ターン目
			var action_4_1 = new Queue<TutorialAction>();
			action_4_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 900031010 ) );

			// Four enemy turns of one play each: 900111010 twice, then 101021020, then 900031010.
			enemyTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_1_1 ) );
			enemyTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_2_1 ) );
			enemyTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_3_1 ) );
			enemyTurnActionQueue.Enqueue( new TutorialSingleTurnActions( action_4_1 ) );

			return enemyTurnActionQueue;
		}

		private VfxBase SetUIRenderLayerAbovePopup( GameObject uiObject )
		{
			// The work is deferred until the vfx plays, and it is skipped if
			// wasTutorialMissionFailed is set by then. A UIPanel is added if absent. The object is
			// turned off and on again so its widgets re-enable under that panel, and sorting order
			// 2 is set.
			return InstantVfx.Create( () =>
				{
					if ( wasTutorialMissionFailed )
					{
						return;
					}
					var uiPanel = NGUITools.AddMissingComponent<UIPanel>( uiObject );
					uiObject.SetActive( false );
					uiObject.SetActive( true );
					uiPanel.sortingOrder = 2;
				} );
		}

		private void SetUIRenderLayerBelowPopup( GameObject uiObject )
		{
			// With no open dialog nothing is scheduled, so the PP panel keeps its raised panel.
			DialogBase nowDialog = UIManager.GetInstance().NowOpenDialog;
			if ( nowDialog == null )
			{
				return;
			}
			nowDialog.OnClose += () =>
				{
					// On close the added UIPanel is destroyed immediately, and the off/on toggle
					// re-enables the widgets without it.
					UnityEngine.Object.DestroyImmediate( uiObject.GetComponent<UIPanel>() );
					uiObject.SetActive( false );
					uiObject.SetActive( true );
				};
		}

		private GameObject GetPpIconObject()
		{
			// Transform.Find returns null when no child is named PPIcon, and reading gameObject
			// from it then throws.
			return BattlePlayer.StatusPanelControl.GetPPPanel().transform.Find( "PPIcon" ).gameObject;
		}
	}
}
