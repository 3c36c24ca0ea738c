/*
 * Scripts the second tutorial battle as fixed data: the opening game state, a 30-card deck for
 * each side, the steps the player is expected to take on each of four turns, and the enemy's plays
 * on each of three turns. Each player step is a TutorialAction whose handlers open numbered help
 * pages, show drag arrows or finger hints, and toggle the skip button. Handlers added inside
 * OnBecomeCurrentAction subscribe to BattlePlayer or OperateMgr events, so those hooks attach only
 * once that step is reached. Both action queues are built in turn order, with one
 * TutorialSingleTurnActions per turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Wizard.BattleMgr;
using Wizard.Battle.View.Vfx;
using EventExtension = Cute.EventExtension;
using NtTutorialMgr = global::Tutorial.NtTutorialMgr;

namespace Wizard.Battle.Tutorial
{
	/// <summary>
	/// Binds the second tutorial's fixed data and scripted steps onto TutorialBattleMgrBase.
	/// </summary>
	public class Tutorial2BattleMgr : TutorialBattleMgrBase
	{
		public Tutorial2BattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator) {}

		protected override int CreateBackgroundId() { return 1; }

		public override void StartOpening(int FirstAttack)
		{
			base.StartOpening(FirstAttack);
			// Runs after base.StartOpening, so this fixed state follows the base opening. The
			// player attacks first whatever FirstAttack holds; FirstAttack is only passed on to
			// the base call.
			SetupInitialGameState(isPlayerFirstAttack:true, IsPhaseSuccess:false, 10, 9, 10, 9, 2, 3, 3, 2, 3, 3);
		}

		//--------------------------------
		// チュートリアルに使用される情報
		//--------------------------------

		public override int TutorialNumber { get { return 2; } }
		protected override int PlayerCharaID { get { return 500008; } }

		//アイザック先生
		protected override int EnemyCharaID { get { return 500010; } }
		protected override int EnemyClassID { get { return 1; } }

		//--------------------------------
		// チュートリアル内容
		//--------------------------------

		protected override List<int> CreatePlayerDeck()
		{
			// Four single cards plus 26 repeats give 30 entries.
			var deck = new List<int>
			{
				100011020,	// スノーミスト
				100012010,	// ラピッドバンク
				100111070,	// ブライトアーマー
				100114010	// サブラインショット
			};

			// フェルンメイ
			deck.AddRange(Enumerable.Repeat(100011010, 26));	// ヤンググリーン

			return deck;
		}

		protected override List<int> CreateEnemyDeck()
		{
			var deck = new List<int>
			{
				900031010,	// アメリア
				101021020	// コールドアイズ
			};

			// フェルンメイ
			deck.AddRange(Enumerable.Repeat(100011010, 28));	// ヤンググリーン

			return deck;
		}

		protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			var playerActionsCreator = new Queue<TutorialSingleTurnActions>();

			//-----------------
			// 自分のターン 1
			//-----------------
			{
				var actionCreator = new CustomQueue<TutorialAction>();

				// The first step hides the skip button and hooks CreateTutorialPopupVfx onto the
				// start of the player's turn. Later turns re-add that hook in the same way.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentAction += () =>
						{
							TutoSkipBtn.gameObject.SetActive(false);
							BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
						};
				// Last() refers back to the step that was just enqueued, because the handler chain
				// above does not keep a reference to it.
				actionCreator.Last().isNeedForceShowPopup = true;
				// Shows the skip button again once this popup succeeds, pairing with the hide when
				// the step became current.
				actionCreator.Last().OnActionSuccess += () => {
					TutoSkipBtn.gameObject.SetActive(true);
				};

				// Help page 1019 opens 2 seconds after the card is played, not at once.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100011020))	// スノーミスト
						.OnActionSuccess += () => NtTutorialMgr.Instance.DelayFuncCall(() => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1019 }), 2f);
				SetUpArrowAnimationEvents(actionCreator.Last(), true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

				// This wait step's success moves the hint onto the turn-end button.
				var waitAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
				SetUpWaitAction(waitAction);
				waitAction.OnActionSuccess += () =>
				{
					ShowFingerAnimationOnTurnEndButton();
					// Both handlers are added with += and are not removed here, so they stay
					// attached for later turn ends.
					OperateMgr.OnTurnEnd += HideFingerAnimation;
					OperateMgr.OnBeforePlayerTurnEnd += ReportSuccessfulActionToServer;
				};

				// The CustomQueue's inner Queue becomes this turn's step list.
				playerActionsCreator.Enqueue(new TutorialSingleTurnActions(actionCreator.Queue));
			}

			//-----------------
			// 自分のターン 2
			//-----------------
			{
				var actionCreator = new CustomQueue<TutorialAction>();

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentAction += () => BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
				actionCreator.Last().OnActionSuccess += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1020 });

				// Target 0 is passed as written. The arrow uses DRAG_2, unlike the DRAG_1 used for
				// card plays.
				var attackAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100011020, 0));	// 自分の列にスノーミスト->自分の場

				SetUpArrowAnimationEvents(attackAction, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);

				// ヴェンデッタとラピッドバンク
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();
				// Help page 1021 opens when this play becomes current, before the player acts, not
				// on success.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100012010))	// ラピッドバンク（USE_SP1回復）
						.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1021 });
				SetUpArrowAnimationEvents(actionCreator.Last(), true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();
				// After this popup, the player is pointed at the turn-end button and help page
				// 1011 opens.
				actionCreator.Last().OnActionSuccess += () =>
				{
					ShowFingerAnimationOnTurnEndButton();
					NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1011 });
					NtTutorialMgr.Instance.DelayFuncCall(() => {
					}, 1);
				};

				playerActionsCreator.Enqueue(new TutorialSingleTurnActions(actionCreator.Queue));
			}

			//-----------------
			// 自分のターン 3
			//-----------------
			{
				var actionCreator = new CustomQueue<TutorialAction>();

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentAction += () => BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
				actionCreator.Last().OnActionSuccess += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1022 });

				// ブライトアーマー（攻撃力+1）
				var playSblightArmor = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100111070));
				// The arrow for this play is flagged to appear with a delay.
				playSblightArmor.isNeedDelayShowArrow = true;
				// Help page 1023 follows the play after 1 second.
				playSblightArmor.OnActionSuccess += () => NtTutorialMgr.Instance.DelayFuncCall(() => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1023 }), 1f);
				SetUpArrowAnimationEvents(playSblightArmor, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();
				actionCreator.Last().OnActionSuccess += () => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1024 });

				// 攻撃
				var attackAction =
							actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100011020, 900031010));	// 自分の1->敵の1
				SetUpArrowAnimationEvents(attackAction, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

				var waitAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));
				SetUpWaitAction(waitAction);
				// Unlike turn one, only the finger hint is shown here; no turn-end handlers are
				// added.
				waitAction.OnActionSuccess += () => ShowFingerAnimationOnTurnEndButton();

				playerActionsCreator.Enqueue(new TutorialSingleTurnActions(actionCreator.Queue));
			}

			//-----------------
			// 自分のターン 4
			//-----------------
			{
				var actionCreator = new CustomQueue<TutorialAction>();

				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentAction += () => BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;

				// サブラインショットと射撃対象
				var playSublineShot = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100114010));
				// The play arrow is delayed, and help page 1013 opens 2 seconds after the step
				// becomes current.
				playSublineShot.isNeedDelayShowArrow = true;
				playSublineShot.OnBecomeCurrentAction += () => NtTutorialMgr.Instance.DelayFuncCall(() => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1013 }), 2f);
				playSublineShot.OnActionSuccess += () =>
				{
				};
				SetUpArrowAnimationEvents(playSublineShot, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);

				// The card to select is the one the enemy plays on its third scripted turn, just
				// before this player turn.
				var selectEnemyAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 101021020));	// 敵のコールドアイズ
				// The 4.5 second delay pushes help page 1014 back by that much after the spell
				// target is chosen.
				selectEnemyAction.OnActionSuccess += () => NtTutorialMgr.Instance.DelayFuncCall(() => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1014 }), 4.5f);

				// Wires the spell-target selection events for this step.
				SetupSpellSelectEvents(selectEnemyAction);

				// ヴェンデッタとラピッドバンク
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentActionFunc += () => CreateTutorialPopupVfx();

				// 歪んだ戦地のヘルプ
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP))
						.OnBecomeCurrentAction += () => DisplayTutorialPopup();
				actionCreator.Last().OnActionSuccess += () => NtTutorialMgr.Instance.DelayFuncCall(() => NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>{ 1025 }), 1);
				// An evolve is taught by dragging, and its arrows are set up by
				// SetupEvolveDragArrowEvents.
				var evolveAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.EVOLVE_DRAG, 100111070));	// ブライトアーマー（攻撃力+2 耐久力+1）

				SetupEvolveDragArrowEvents(evolveAction);

				// Holds the sequence until this wait step succeeds, before the attack step becomes
				// current.
				actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT));	// 歪んだ戦場終了待ち
				SetUpWaitAction(actionCreator.Last());

				var blightAttackAction = actionCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100111070, 0)); // 自分の3->自分の場にいるアイザック先生
				SetUpArrowAnimationEvents(blightAttackAction, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
				// Success of the last scripted step disables skip and closes the open dialog.
				blightAttackAction.OnActionSuccess += () => DisableSkipAndCloseCurrentDialog();

				playerActionsCreator.Enqueue(new TutorialSingleTurnActions(actionCreator.Queue));
			}

			return playerActionsCreator;
		}

		protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
		{
			var enemyActionsCreator = new Queue<TutorialSingleTurnActions>();

			//-----------------
			// 敵のターン 1
			//-----------------
			{
				var actionsCreator = new Queue<TutorialAction>();
				// Turn one still gets an entry, holding only NO_ACTION, so the enemy's later plays
				// stay on their turns.
				actionsCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.NO_ACTION));
				enemyActionsCreator.Enqueue(new TutorialSingleTurnActions(actionsCreator));
			}

			//-----------------
			// 敵のターン 2
			//-----------------
			{
				var actionsCreator = new Queue<TutorialAction>();
				// The enemy's second turn puts the first attack target on the field.
				actionsCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 900031010));	// 戦乙女アメリア
				enemyActionsCreator.Enqueue(new TutorialSingleTurnActions(actionsCreator));
			}

			//-----------------
			// 敵のターン 3
			//-----------------
			{
				var actionsCreator = new Queue<TutorialAction>();
				// The enemy's third turn puts the spell target on the field.
				actionsCreator.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 101021020));	// コールドアイズ
				enemyActionsCreator.Enqueue(new TutorialSingleTurnActions(actionsCreator));
			}

			return enemyActionsCreator;
		}
	}
}
