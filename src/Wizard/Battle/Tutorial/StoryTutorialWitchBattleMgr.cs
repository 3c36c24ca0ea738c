/*
 * Scripts a fixed two-turn tutorial battle by supplying starting-state values, 30-card decks, a
 * one-card opening hand and queues of expected actions. Player actions are grouped per turn: each
 * TutorialAction goes into a CustomQueue, whose Queue becomes one TutorialSingleTurnActions in the
 * returned queue, and first-in first-out order keeps the sequence as written. Card plays are
 * followed by SELECT_ENEMY actions set up by SetupSpellSelectEvents, and popups between steps
 * raise tutorial effects. Turn 2 also splices in an event chain built by
 * SetupEvolveFromDetailPanelEventChain, then a wait step and a final attack.
 */
using SMNDefine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tutorial;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;

namespace Wizard.Battle.Tutorial
{
	public class StoryTutorialWitchBattleMgr : TutorialBattleMgrBase
	{
		public StoryTutorialWitchBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
		{
		}
		public override void StartOpening(int FirstAttack)
		{
			base.StartOpening(FirstAttack);

			// Applied after base.StartOpening. Compared with the other story tutorial's call, only
			// the third and seventh values differ.
			this.SetupInitialGameState(true, false, 20, 5, 20, 5, 1, 0, 0, 0, 9, 9, 0, 0, 0, false);
		}

		public override int TutorialNumber
		{
			get { return 6; }
		}

		protected override int PlayerCharaID
		{
			get { return 3; }
		}

		protected override int EnemyCharaID
		{
			get { return 500010; }
		}

		protected override int EnemyClassID
		{
			get { return 3; }
		}

		protected override void ReportSuccessfulActionToServer()
		{
		}

		protected override List<int> CreatePlayerDeck()
		{
			List<int> deck = new List<int>()
			{
				100314040, 100314030, 100321030
			};

			// The deck totals 30 cards: 3 listed IDs plus 27 copies of 100011010.
			deck.AddRange(Enumerable.Repeat(100011010, 27));

			return deck;
		}

		protected override List<int> CreateEnemyDeck()
		{
			List<int> enemyDeck = new List<int>()
			{
				900031010
			};

			// The enemy deck totals 30 cards: 1 listed ID plus 29 copies.
			enemyDeck.AddRange(Enumerable.Repeat(100011010, 29));

			return enemyDeck;
		}

		protected override List<int> CreateInitialPlayerHand()
		{
			// 100314020, the only hand card, is the first card played in turn 1.
			return new List<int>()
			{
                100314020
			};
		}

		protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			Queue<TutorialSingleTurnActions> allActions = new Queue<TutorialSingleTurnActions>();

			//turn 1
			{
				CustomQueue<TutorialAction> firstTurns = new CustomQueue<TutorialAction>();
				{
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					// The first popup is forced to show. Its effect is hooked to
					// OnAfterPlayerTurnStart, so it appears once the player's turn has started.
					action.isNeedForceShowPopup = true;
					action.OnBecomeCurrentAction += () =>
					{
						this.BattlePlayer.OnAfterPlayerTurnStart += this.CreateTutorialPopupVfx;
					};
					action.OnActionSuccess += () =>
					{
						this.ShowMenuButton();

						// The menu button is shown and tutorial page 2007 opens on success.
						NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2007 }, null);
					};
				}
				{
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100314020, -1));
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					// The selection after the play is handled by SetupSpellSelectEvents. Its
					// target here is 0, unlike turn 2's selections, which name 900031010, the
					// enemy's played card.
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 0, -1));
					SetupSpellSelectEvents( action );
				}
				{
					// This popup raises its effect as soon as it becomes current.
					firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1)).OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
				}
				{
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100314030, -1));
					// This is the only action in this file that sets isNeedDelayShowArrow and
					// defaultDelayTime before the arrow helper runs.
					action.isNeedDelayShowArrow = false;
					action.defaultDelayTime = 1.0f;
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					action.OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
					action.OnActionSuccess += () =>
					{
						this.ShowFingerAnimationOnTurnEndButton();
						// The finger on the turn-end button is cleared through OnTurnEnd.
						this.OperateMgr.OnTurnEnd += HideFingerAnimation;
					};
				}
				allActions.Enqueue(new TutorialSingleTurnActions(firstTurns.Queue));
			}

			//turn 2
			{
				CustomQueue<TutorialAction> secondTurns = new CustomQueue<TutorialAction>();
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					// The same turn-start hook as in turn 1 runs again for the first popup of turn
					// 2.
					action.OnBecomeCurrentAction += () =>
					{
						this.BattlePlayer.OnAfterPlayerTurnStart += this.CreateTutorialPopupVfx;
					};
					action.OnActionSuccess += () =>
					{
						// Page 2008 opens before the turn-2 plays.
						NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2008 }, null);
					};
				}
				{
					// Plays 100314040, the first ID in the deck list.
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100314040, -1));
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 900031010, -1));
					SetupSpellSelectEvents( action );
				}
				{
					secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1)).OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
				}
				{
					// Plays 100321030, the third deck-list card, followed by another selection on
					// 900031010.
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100321030, -1));
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.SELECT_ENEMY, 900031010, -1));
					SetupSpellSelectEvents( action );
				}
				{
					secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1)).OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
				}
				// This call takes the whole queue, so whatever it enqueues lands between the
				// preceding popup and the wait step. The 900311020 passed here is also the
				// attacker in the final ATTACK.
				SetupEvolveFromDetailPanelEventChain( secondTurns, 900311020 );
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.WAIT, -1, -1));
					// The wait step is configured by SetUpWaitAction.
					SetUpWaitAction( action );
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 900311020, 0));
					SetUpArrowAnimationEvents( action, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
					// On success, skipping is turned off and the current dialog is closed before
					// the closing popup.
					action.OnActionSuccess += DisableSkipAndCloseCurrentDialog;
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					// The closing popup is configured by SetupStoryAfterWinPopupAction.
					SetupStoryAfterWinPopupAction( action );
				}
				allActions.Enqueue(new TutorialSingleTurnActions(secondTurns.Queue));
			}

			return allActions;
		}

		protected override Queue<TutorialSingleTurnActions> CreateEnemyActions()
		{
			// The enemy gets one turn with a single PLAY of 900031010.
			Queue<TutorialSingleTurnActions> allActions = new Queue<TutorialSingleTurnActions>();
			{
				CustomQueue<TutorialAction> firstTurns = new CustomQueue<TutorialAction>();
				{
					firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 900031010, -1));
				}
				allActions.Enqueue(new TutorialSingleTurnActions(firstTurns.Queue));
			}
			return allActions;
		}
	}
}
