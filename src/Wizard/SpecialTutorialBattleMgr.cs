/*
 * Scripts three fixed story tutorial battles, each a subclass of TutorialBattleMgrBase that
 * supplies 30-card decks, opening hands, character and class IDs, a starting game state and a
 * scripted list of player and enemy moves. StartOpening runs the base opening and then applies the
 * battle's settings through SetupInitialGameState. CreatePlayerActions and CreateEnemyActions each
 * return a FIFO queue holding one TutorialSingleTurnActions per turn, built from a CustomQueue of
 * TutorialAction steps whose handlers open guide dialogs, drag arrows, finger hints and popup
 * effects. Card IDs tie these methods together: enemy turns place the cards that later player
 * attacks and spell selections name, and the deck and hand lists hold the cards the PLAY steps
 * use.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Wizard.BattleMgr;
using Wizard.Battle.View;
using Tutorial;

namespace Wizard
{
    namespace Battle
    {
        namespace Tutorial
        {
			/// <summary>
			/// Bishop story battle. The player moves first, and the script has three player turns
			/// against two enemy turns.
			/// </summary>
			public class StoryTutorialBishopBattleMgr : TutorialBattleMgrBase
			{
				/// <summary>
				/// コンストラクタ
				/// </summary>
				public StoryTutorialBishopBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
				{
				}

				/// <summary>
				/// プレイヤーターン開始時アクション
				/// </summary>
				public override void StartOpening(int FirstAttack)
				{
					// 基底クラス処理実行
					base.StartOpening(FirstAttack);

					// Called after base.StartOpening, so these values are applied after the base
					// opening has run. isPlayerFirstAttack is true, so player turn 1 from
					// CreatePlayerActions comes before enemy turn 1.
					SetupInitialGameState(
						isPlayerFirstAttack: true,
						IsPhaseSuccess: false,
						playerHealthDanger: 20,
						playerHealthNormal: 3,
						enemyHealthDanger: 20,
						enemyHealthNormal: 3,
						playerNumberOfRings: 1,
						enemyNumberOfRings: 0,
						playerNumberOfCardEvolvePossible: 0,
						enemyNumberOfCardEvolvePossible: 0,
						turnCountMax: 9,
						turnCountEnemyMax: 9,
						numberOfAddPlayerDeckForApb: 0,
						numberOfAddEnemyDeckForApb: 0,
						numberOfAddEnemyDeckForAi: 0,
						isThreeEvoAble: false
					);
				}

				/// <summary>
				/// チュートリアル番号
				/// </summary>
				public override int TutorialNumber => 10;

				/// <summary>
				/// プレイヤーキャラクターのID
				/// </summary>
				protected override int PlayerCharaID => 7;

				/// <summary>
				/// 敵キャラクターのID
				/// </summary>
				protected override int EnemyCharaID => 500010;

				/// <summary>
				/// 敵キャラクターのクラス
				/// </summary>
				protected override int EnemyClassID => 7;

				/// <summary>
				/// サーバにレスポンス送信
				/// </summary>
				protected override void ReportSuccessfulActionToServer()
				{
				}

				/// <summary>
				/// プレイヤーのデッキの生成
				/// </summary>
				/// <returns>プレイヤーのデッキ</returns>
				protected override List<int> CreatePlayerDeck()
				{
					// The three named cards are the ones the player's PLAY steps use, one each in
					// turns 1, 2 and 3. Twenty-seven copies of 100011010 fill the rest, giving 3 +
					// 27 = 30 cards.
					List<int> deckList = new List<int>
					{
						100713010,
						100721010,
						100714020
					};
					deckList.AddRange(Enumerable.Repeat(100011010, 27));

					return deckList;
				}

				/// <summary>
				/// 敵のデッキの生成
				/// </summary>
				/// <returns>敵のデッキ</returns>
				protected override List<int> CreateEnemyDeck()
				{
					// 100011050 and 101021010 are the cards enemy turns 1 and 2 play from this
					// deck. They later become the target of the player's turn-2 attack and of the
					// turn-3 spell selection. Twenty-eight filler copies make 2 + 28 = 30.
					List<int> deckList = new List<int>
					{
						100011050,
						101021010
					};
					deckList.AddRange(Enumerable.Repeat(100011010, 28));

					return deckList;
				}

				/// <summary>
				/// 敵の初期手札の生成
				/// </summary>
				/// <returns>敵の初期手札</returns>
				protected override List<int> CreateInitialEnemyHand()
				{
					// The enemy's opening hand is only 101011020. Enemy turn 1 plays it first and
					// enemy turn 2 attacks with it, so changing it here breaks both steps.
					List<int> deckList = new List<int>
					{
						101011020
					};

					return deckList;
				}

				/// <summary>
				/// プレイヤーが行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
				{
					// Holds one entry per player turn, dequeued in order. This battle enqueues
					// three.
					var actionQueue = new Queue<TutorialSingleTurnActions>();

					{
						// 1ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// スキップボタンを表示
						var popup0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// The forced popup is the first step of the battle and is reached before
						// any card is played.
						popup0.isNeedForceShowPopup = true;
						// Subscribes the popup effect to the player's turn-start event instead of
						// creating it now, so the effect waits for the turn to begin. Each later
						// turn opens with the same pattern.
						popup0.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};
						popup0.OnActionSuccess += () =>
						{
							ShowMenuButton();
						};

						// The player must play 100713010, the first card in CreatePlayerDeck.
						// isShowDrag is true for every arrow-guided PLAY in this file and false
						// for every ATTACK.
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100713010));
						SetUpArrowAnimationEvents(
							action: play
							,isShowDrag:true
							,showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ポップアップを表示
						var popup1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// Hands CreateTutorialPopupVfx to OnBecomeCurrentActionFunc, so this
						// mid-turn popup gets its effect when it becomes current rather than at
						// turn start.
						popup1.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;
						popup1.OnActionSuccess += () =>
						{
							// ターン終了ボタンに指アニメーション表示
							ShowFingerAnimationOnTurnEndButton();
							// Hooks HideFingerAnimation to turn end so the finger hint shown just
							// above goes away when the player ends the turn. Dialog 2023 opens
							// from the same success handler.
							this.OperateMgr.OnTurnEnd += HideFingerAnimation;
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2023 });
						};

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						// 2ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// Turn 2 opens with the turn-start popup effect, as turn 1 does. It does
						// not force the popup or show the menu button.
						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};

						// ポップアップを表示
						var popup2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// Opens dialog 2024 and then calls ExecuteTutorialAction with POPUP from
						// inside this step's own become-current handler. Code therefore drives
						// this step, rather than a popup effect as with the other popups.
						popup2.OnBecomeCurrentAction += () => {
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2024 });
							ExecuteTutorialAction(TutorialAction.ActionType.POPUP);
						};

						var play3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100721010));
						SetUpArrowAnimationEvents(
							action: play3,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

						// ポップアップを表示
						var popupAfterPlay3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popupAfterPlay3.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						// カードの進化
						SetupEvolveFromDetailPanelEventChain(singleTurnActionQueue, 900711020);

						// ウエイト
						var wait0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						// The evolve chain just above enqueues its steps into this turn's queue
						// with ID 900711020, and this WAIT follows them. The ATTACK below uses the
						// same ID as its attacker, and enemy turn 2 uses it as its target, so all
						// three must change together.
						SetUpWaitAction(wait0);

						// Targets 100011050, the card enemy turn 1 played from its deck.
						var attack2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 900711020, 100011050));
						SetUpArrowAnimationEvents(
							action: attack2,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

						// 攻撃アニメーション待ち
						var wait2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						// The second WAIT comes after the attack, and only its success shows the
						// turn-end finger hint. No HideFingerAnimation hook is added here, unlike
						// in turn 1.
						SetUpWaitAction(wait2);
						// ターン終了ボタンに指アニメーション表示
						wait2.OnActionSuccess += ShowFingerAnimationOnTurnEndButton;

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						// 3ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// Turn 3 opens with the same deferred popup effect as the earlier turns.
						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};

						var popup2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup2.OnBecomeCurrentAction += () =>
						{
							// Same pattern as turn 2: dialog 2025 opens and the POPUP step is
							// executed from its own become-current handler.
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2025 });
							ExecuteTutorialAction(TutorialAction.ActionType.POPUP);
						};

						// 100714020 is the third card in CreatePlayerDeck.
						var play1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100714020));
						SetUpArrowAnimationEvents(
							action: play1,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

						// 対象の選択
						var select = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 101021010));
						// The SELECT_ENEMY step right after the PLAY picks the target for the card
						// just played. 101021010 must already be on the enemy side, and enemy turn
						// 2 puts it there.
						SetupSpellSelectEvents(select);

						// ポップアップを表示
						var popup2c = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup2c.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						// Unlike the card-ID targets above, this attack uses target 0 and the
						// DRAG_2 effect. The attacker 100721010 is the card played in turn 2.
						var attack3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100721010, 0));
						SetUpArrowAnimationEvents(
							action: attack3,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
						// Once the final attack succeeds, skipping is disabled and the current
						// dialog is closed before the closing popup below becomes current.
						attack3.OnActionSuccess += DisableSkipAndCloseCurrentDialog;

						// ポップアップを表示
						var popup3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// STORY後ポップアップ設定
						SetupStoryAfterWinPopupAction(popup3);

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					// Returns the three turns in the order they were enqueued.
					return actionQueue;
				}

				/// <summary>
				/// 敵が行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
				{
					// Two enemy turns, consumed in order like the player queue.
					var actionQueue = new Queue<TutorialSingleTurnActions>();
					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();

						// Enemy turn 1 plays its opening-hand card 101011020 first, then 100011050
						// from its deck. Both are needed later: the first as an attacker, the
						// second as the player's turn-2 attack target.
						var sleep = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101011020));

						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100011050));
						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();

						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101021010));

						// Enemy turn 2 plays 101021010 for the player's turn-3 selection. It then
						// attacks 900711020, the ID used by the player's turn-2 evolve chain and
						// attack, with the card played in enemy turn 1.
						var attack = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 101011020, 900711020));

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					return actionQueue;
				}
			}

			/// <summary>
			/// Dragon story battle. The enemy moves first, and the script has two player turns.
			/// </summary>
			public class StoryTutorialDragonBattleMgr : TutorialBattleMgrBase
			{
				/// <summary>
				/// コンストラクタ
				/// </summary>
				public StoryTutorialDragonBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
				{
				}

				/// <summary>
				/// プレイヤーターン開始時アクション
				/// </summary>
				public override void StartOpening(int FirstAttack)
				{
					// 基底クラス処理実行
					base.StartOpening(FirstAttack);

					// isPlayerFirstAttack is false, so enemy turn 1 runs before player turn 1, and
					// the player's first attack can target a card the enemy has already played.
					// playerNumberOfRings is 2 and turnCountMax is 5 here, where the other two
					// battles use 1 and 9.
					SetupInitialGameState(
						isPlayerFirstAttack: false,
						IsPhaseSuccess: false,
						playerHealthDanger: 20,
						playerHealthNormal: 5,
						enemyHealthDanger: 20,
						enemyHealthNormal: 5,
						playerNumberOfRings: 2,
						enemyNumberOfRings: 0,
						playerNumberOfCardEvolvePossible: 0,
						enemyNumberOfCardEvolvePossible: 0,
						turnCountMax: 5,
						turnCountEnemyMax: 5,
						numberOfAddPlayerDeckForApb: 0,
						numberOfAddEnemyDeckForApb: 0,
						numberOfAddEnemyDeckForAi: 0,
						isThreeEvoAble: false
					);
				}

				/// <summary>
				/// チュートリアル番号
				/// </summary>
				public override int TutorialNumber => 7;

				/// <summary>
				/// プレイヤーキャラクターのID
				/// </summary>
				protected override int PlayerCharaID => 4;

				/// <summary>
				/// 敵キャラクターのID
				/// </summary>
				protected override int EnemyCharaID => 500010;

				/// <summary>
				/// 敵キャラクターのクラス
				/// </summary>
				protected override int EnemyClassID => 4;

				/// <summary>
				/// サーバにレスポンス送信
				/// </summary>
				protected override void ReportSuccessfulActionToServer()
				{
				}

				/// <summary>
				/// プレイヤーのデッキの生成
				/// </summary>
				/// <returns>プレイヤーのデッキ</returns>
				protected override List<int> CreatePlayerDeck()
				{
					// Gives 2 + 28 = 30 cards. 100411010 is played, evolved and attacks in turn 1,
					// then attacks again in turn 2. 100421010 is played, evolved and attacks in
					// turn 2.
					List<int> deckList = new List<int>
					{
						100411010,
						100421010
					};

					deckList.AddRange(Enumerable.Repeat(100011010, 28));

					return deckList;
				}

				/// <summary>
				/// 敵のデッキの生成
				/// </summary>
				/// <returns>敵のデッキ</returns>
				protected override List<int> CreateEnemyDeck()
				{
					// Enemy turn 2 plays both of these cards. 101021020 becomes the player's
					// turn-2 spell selection and 101011010 the turn-2 attack target.
					List<int> deckList = new List<int>
					{
						101011010,
						101021020
					};
					deckList.AddRange(Enumerable.Repeat(100011010, 28));

					return deckList;
				}

				/// <summary>
				/// プレイヤーの初期手札の生成
				/// </summary>
				/// <returns>プレイヤーの初期手札</returns>
				protected override List<int> CreateInitialPlayerHand()
				{
					// This is the only class here that overrides the player's opening hand.
					// 100414010 is not in the deck list and is played from hand as the second PLAY
					// of turn 1.
					List<int> deckList = new List<int>
					{
						100414010
					};

					return deckList;
				}

				/// <summary>
				/// 敵の初期手札の生成
				/// </summary>
				/// <returns>敵の初期手札</returns>
				protected override List<int> CreateInitialEnemyHand()
				{
					// Enemy turn 1 plays 100011050, which runs before any player step, and it is
					// the target of the player's turn-1 attack.
					List<int> deckList = new List<int>
					{
						100011050
					};

					return deckList;
				}

				/// <summary>
				/// プレイヤーが行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
				{
					var actionQueue = new Queue<TutorialSingleTurnActions>();

					{
						// 1ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// スキップボタンを表示
						var popup0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup0.isNeedForceShowPopup = true;
						popup0.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};
						popup0.OnActionSuccess += () =>
						{
							ShowMenuButton();
							// Unlike the other two battles, the first popup's success also opens
							// dialog 2009 alongside the menu button.
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2009 });
						};

						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100411010));
						play.OnActionSuccess += () =>
						{
							// Dialog 2010 opens through DelayFuncCall with 1f, after a delay
							// rather than directly inside the success handler.
							NtTutorialMgr.Instance.DelayFuncCall(() =>
							{
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2010 });
							}, 1f);
						};
						SetUpArrowAnimationEvents(
							action: play
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ポップアップを表示
						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						// Plays 100414010 from the opening hand.
						var play2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100414010));
						SetUpArrowAnimationEvents(
							action: play2,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ポップアップを表示
						var popup3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup3.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;
						// Dialog 2011 opens when this popup succeeds, just before the evolve-chain
						// steps for 100411010 are enqueued below.
						popup3.OnActionSuccess += () =>
						{
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2011 });
						};

						// 進化
						SetupEvolveFromDetailPanelEventChain(singleTurnActionQueue, 100411010);

						// ウエイト
						var wait = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						// Follows the evolve chain for 100411010. The ATTACK below uses the same
						// ID, so the two must match.
						SetUpWaitAction(wait);

						// Targets 100011050, played in enemy turn 1.
						var attack = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100411010, 100011050));
						SetUpArrowAnimationEvents(
							action: attack
							,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ウエイト
						var wait2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						SetUpWaitAction(wait2);
						wait2.OnActionSuccess += () =>
						{
							// ターン終了ボタンに指アニメーション表示
							ShowFingerAnimationOnTurnEndButton();
							// Shows the turn-end finger hint and removes it on turn end, the same
							// pair Bishop turn 1 sets up.
							this.OperateMgr.OnTurnEnd += HideFingerAnimation;
						};

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						// 2ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();

						var popup2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// Turn 2 opens with the deferred popup effect, and dialog 2012 opens once
						// this popup succeeds.
						popup2.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};
						popup2.OnActionSuccess += () =>
						{
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2012 });
						};

						var play1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100421010));
						SetUpArrowAnimationEvents(
							action: play1,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ウエイト
						var wait0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						// Waits after playing 100421010. The evolve chain for that same ID is then
						// enqueued.
						SetUpWaitAction(wait0);

						// 進化
						SetupEvolveFromDetailPanelEventChain(singleTurnActionQueue, 100421010);

						// 対象の選択
						var select = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 101021020));
						// Selects 101021020, which enemy turn 2 played.
						SetupSpellSelectEvents(select);

						// ポップアップを表示
						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						var attack2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100421010, 101011010));
						// The arrow for this attack appears after a defaultDelayTime of 2f instead
						// of at once. It is the only step in this file with isNeedDelayShowArrow
						// set.
						attack2.isNeedDelayShowArrow = true;
						attack2.defaultDelayTime = 2f;
						SetUpArrowAnimationEvents(
							action: attack2,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ポップアップを表示
						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						// The final attack uses 100411010, the card played in turn 1, with target
						// 0 and the DRAG_2 effect.
						var attack1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100411010, 0));
						SetUpArrowAnimationEvents(
							action: attack1,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2
						);
						// Disables skip and closes the current dialog before the after-win popup,
						// as in the other two battles.
						attack1.OnActionSuccess += DisableSkipAndCloseCurrentDialog;

						// ポップアップを表示
						var popup3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// STORY後ポップアップ設定
						SetupStoryAfterWinPopupAction(popup3);

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					return actionQueue;
				}

				/// <summary>
				/// 敵が行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
				{
					// Two enemy turns. The first runs before player turn 1 because this battle has
					// the enemy moving first.
					var actionQueue = new Queue<TutorialSingleTurnActions>();

					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// Plays the enemy's only opening-hand card.
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100011050));

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101011010));
						// Both cards are played in one enemy turn. The player's turn-2 selection
						// and attack rely on both being on the board.
						var play2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101021020));

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					return actionQueue;
				}
			}

			/// <summary>
			/// Elf story battle. The player moves first, with three player turns and two enemy
			/// turns, and this class does not override either opening hand.
			/// </summary>
			public class StoryTutorialElfBattleMgr : TutorialBattleMgrBase
			{
				/// <summary>
				/// コンストラクタ
				/// </summary>
				public StoryTutorialElfBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
				{
				}

				/// <summary>
				/// プレイヤーターン開始時アクション
				/// </summary>
				public override void StartOpening(int FirstAttack)
				{
					// 基底クラス処理実行
					base.StartOpening(FirstAttack);

					// Uses the same settings as the Bishop battle, except that both health-normal
					// values are 5 instead of 3.
					SetupInitialGameState(
						isPlayerFirstAttack: true,
						IsPhaseSuccess: false,
						playerHealthDanger: 20,
						playerHealthNormal: 5,
						enemyHealthDanger: 20,
						enemyHealthNormal: 5,
						playerNumberOfRings: 1,
						enemyNumberOfRings: 0,
						playerNumberOfCardEvolvePossible: 0,
						enemyNumberOfCardEvolvePossible: 0,
						turnCountMax: 9,
						turnCountEnemyMax: 9,
						numberOfAddPlayerDeckForApb: 0,
						numberOfAddEnemyDeckForApb: 0,
						numberOfAddEnemyDeckForAi: 0,
						isThreeEvoAble: false
					);
				}

				/// <summary>
				/// チュートリアル番号
				/// </summary>
				public override int TutorialNumber => 4;

				/// <summary>
				/// プレイヤーキャラクターのID
				/// </summary>
				protected override int PlayerCharaID => 1;

				/// <summary>
				/// 敵キャラクターのID
				/// </summary>
				protected override int EnemyCharaID => 500002;

				/// <summary>
				/// 敵キャラクターのクラス
				/// </summary>
				protected override int EnemyClassID => 2;

				/// <summary>
				/// サーバにレスポンス送信
				/// </summary>
				protected override void ReportSuccessfulActionToServer()
				{
				}

				/// <summary>
				/// プレイヤーのデッキの生成
				/// </summary>
				/// <returns>プレイヤーのデッキ</returns>
				protected override List<int> CreatePlayerDeck()
				{
					// Gives 3 + 27 = 30 cards. 100111060 is played in turn 1, attacks in turn 2,
					// and is evolved and attacks again in turn 3. 100114010 and 100121020 are
					// played in turn 3, each followed by a spell selection.
					List<int> deckList = new List<int>
					{
						100111060,
						100114010,
						100121020
					};
					deckList.AddRange(Enumerable.Repeat(100011010, 27));

					return deckList;
				}

				/// <summary>
				/// 敵のデッキの生成
				/// </summary>
				/// <returns>敵のデッキ</returns>
				protected override List<int> CreateEnemyDeck()
				{
					// 101011010, played in enemy turn 1, is the player's turn-2 attack target.
					// 101011030, played in enemy turn 2, is selected twice in turn 3.
					List<int> deckList = new List<int>
					{
						101011010,
						101011030
					};
					deckList.AddRange(Enumerable.Repeat(100011010, 28));

					return deckList;
				}

				/// <summary>
				/// プレイヤーが行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
				{
					var actionQueue = new Queue<TutorialSingleTurnActions>();

					{
						// 1ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// スキップボタンを表示
						var popup0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup0.isNeedForceShowPopup = true;
						popup0.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};
						popup0.OnActionSuccess += () =>
						{
							ShowMenuButton();
						};

						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100111060));
						SetUpArrowAnimationEvents(
							action: play
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ウエイト
						var wait = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						SetUpWaitAction(wait);
						wait.OnActionSuccess += () =>
						{
							// ターン終了ボタンに指アニメーション表示
							ShowFingerAnimationOnTurnEndButton();
							// Turn 1 ends with the turn-end finger hint and its removal hook on
							// OnTurnEnd.
							this.OperateMgr.OnTurnEnd += HideFingerAnimation;
						};

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						// 2ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						var popup1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup1.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};

						// Attacks with the card played in turn 1 against 101011010 from enemy turn
						// 1.
						var attack = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100111060, 101011010));
						SetUpArrowAnimationEvents(
							action: attack
							,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;

						// Unlike the other PLAY cards here, 900111010 is not in CreatePlayerDeck.
						// The turn-3 PLAY and the last attack of the battle use the same ID.
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 900111010));
						play.OnActionSuccess += () =>
						{
							// Dialog 2001 opens 2.5f after this play succeeds, through
							// DelayFuncCall.
							NtTutorialMgr.Instance.DelayFuncCall(() =>
							{
								// チュートリアル開始
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2001 });
							}, 2.5f);
						};

						SetUpArrowAnimationEvents(
							action: play
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ウエイト
						var wait = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						SetUpWaitAction(wait);
						// Shows the finger hint but adds no HideFingerAnimation hook. Only turn 1
						// adds one.
						wait.OnActionSuccess += () =>
						{
							// ターン終了ボタンに指アニメーション表示
							ShowFingerAnimationOnTurnEndButton();
						};

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						// 3ターン目
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						var popup1 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup1.OnBecomeCurrentAction += () =>
						{
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};

						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100114010));
						SetUpArrowAnimationEvents(
							action: play
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// 対象の選択
						var select = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 101011030));
						// Selects 101011030, which enemy turn 2 played.
						SetupSpellSelectEvents(select);

						// ウエイト
						var wait0 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						SetUpWaitAction(wait0);

						singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP)).OnBecomeCurrentAction += () =>
						{
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2002 });
							// Dialog 2002 opens, and this POPUP step is executed from its own
							// become-current handler, the same pattern as in the Bishop battle.
							ExecuteTutorialAction(TutorialAction.ActionType.POPUP);
						};

						// Plays 900111010 again, the same ID played in turn 2.
						var play2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 900111010));
						SetUpArrowAnimationEvents(
							action: play2
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// ポップアップを表示
						var popup2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup2.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;
						// This popup gets both handlers, so the popup effect and dialog 2003 are
						// both triggered when it becomes current.
						popup2.OnBecomeCurrentAction += () =>
						{
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2003 });
						};

						var play3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100121020));
						SetUpArrowAnimationEvents(
							action: play3
							,
							isShowDrag: true,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1
						);

						// 対象の選択
						var select2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 101011030));
						// The second spell in this turn targets the same 101011030 as the first
						// selection.
						SetupSpellSelectEvents(select2);

						// ポップアップを表示
						var popup4 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						popup4.OnBecomeCurrentActionFunc += CreateTutorialPopupVfx;
						// Dialog 2004 opens here, just before the evolve-chain steps for 100111060
						// are enqueued.
						popup4.OnBecomeCurrentAction += () =>
						{
							NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2004 });
						};

						// 進化
						SetupEvolveFromDetailPanelEventChain(singleTurnActionQueue, 100111060);
						var wait = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						// Follows the evolve chain. The attack below uses the same ID 100111060,
						// so the two must match.
						SetUpWaitAction(wait);

						// First of two target-0 attacks with the DRAG_2 effect.
						var attack2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100111060, 0));
						SetUpArrowAnimationEvents(
							action: attack2
							,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2
						);

						// ウエイト
						var wait2 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
						SetUpWaitAction(wait2);

						// The second target-0 attack, by 900111010. Only this last attack disables
						// skip and closes the dialog.
						var attack3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 900111010, 0));
						SetUpArrowAnimationEvents(
							action: attack3
							,
							isShowDrag: false,
							showEffect: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2
						);
						attack3.OnActionSuccess += DisableSkipAndCloseCurrentDialog;

						// ポップアップを表示
						var popup3 = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP));
						// STORY後ポップアップ設定
						SetupStoryAfterWinPopupAction(popup3);

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					return actionQueue;
				}

				/// <summary>
				/// 敵が行うアクション群
				/// </summary>
				/// <returns>アクション群のキュー</returns>
				protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
				{
					var actionQueue = new Queue<TutorialSingleTurnActions>();

					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// Enemy turn 1 plays 101011010, the player's turn-2 attack target.
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101011010));

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					{
						var singleTurnActionQueue = new CustomQueue<TutorialAction>();
						// Enemy turn 2 plays 101011030, which both turn-3 spell selections target.
						var play = singleTurnActionQueue.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101011030));

						actionQueue.Enqueue(new TutorialSingleTurnActions(singleTurnActionQueue.Queue));
					}

					return actionQueue;
				}
			}
		}
	}
} //----- End of File -----
