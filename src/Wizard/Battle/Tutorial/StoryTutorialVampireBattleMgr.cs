/*
 * Scripts a fixed two-turn tutorial battle by supplying starting-state values, fixed decks, an
 * opening hand and queues of expected player and enemy actions. Each turn's TutorialAction objects
 * are enqueued into a CustomQueue, whose Queue is wrapped in a TutorialSingleTurnActions and added
 * to the returned queue. Because Queue is first-in first-out, the order of enqueueing is the order
 * the actions come back out, both within a turn and across turns. Popup actions raise tutorial
 * effects and open numbered tutorial pages when they succeed, while play and attack actions get
 * drag-arrow effects from base helpers.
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
	public class StoryTutorialVampireBattleMgr : TutorialBattleMgrBase
	{
		public StoryTutorialVampireBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
		{
		}
		public override void StartOpening(int FirstAttack)
		{
			base.StartOpening(FirstAttack);

			// Called after base.StartOpening, so these sixteen fixed values are applied after the
			// base opening has run.
			this.SetupInitialGameState(true, false, 12, 5, 20, 5, 0, 0, 0, 0, 9, 9, 0, 0, 0, false);
		}

		public override int TutorialNumber
		{
			// Overridden properties here give fixed IDs that the base class reads.
			get { return 9; }
		}

		protected override int PlayerCharaID
		{
			get { return 6; }
		}

		protected override int EnemyCharaID
		{
			get { return 2; }
		}

		protected override int EnemyClassID
		{
			get { return 2; }
		}

		protected override void ReportSuccessfulActionToServer()
		{
		}

		protected override List<int> CreatePlayerDeck()
		{
			List<int> deck = new List<int>()
			{
				100011020, 100611050
			};

			// The deck totals 30 cards: the 2 listed IDs plus 28 copies of 100011010.
			deck.AddRange(Enumerable.Repeat(100011010, 28));

			return deck;
		}

		protected override List<int> CreateEnemyDeck()
		{
			List<int> enemyDeck = new List<int>()
			{
				900031010
			};

			// The enemy deck also totals 30 cards: 1 listed ID plus 29 copies.
			enemyDeck.AddRange(Enumerable.Repeat(100011010, 29));

			return enemyDeck;
		}

		protected override List<int> CreateInitialPlayerHand()
		{
			// The hand holds only 100624010, the card the player plays in turn 2.
			return new List<int>()
			{
				100624010
			};
		}

		protected override Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			Queue<TutorialSingleTurnActions> allActions = new Queue<TutorialSingleTurnActions>();

			//turn 1
			{
				CustomQueue<TutorialAction> firstTurns = new CustomQueue<TutorialAction>();
				{
					// This is the only turn-1 popup forced to show. Rather than raising the effect
					// at once, it hooks CreateTutorialPopupVfx to OnAfterPlayerTurnStart, so the
					// effect appears once the player's turn has started.
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					action.isNeedForceShowPopup = true;
					action.OnBecomeCurrentAction += () =>
					{
						this.BattlePlayer.OnAfterPlayerTurnStart += this.CreateTutorialPopupVfx;
					};
					action.OnActionSuccess += () =>
					{
						// On success, the menu button is shown and tutorial page 2018 opens,
						// before the first card play.
						this.ShowMenuButton();

						NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2018 }, null);
					};
				}
				{
					// Plays 100011020, the first ID in the player deck list. In this file, -1
					// fills the unused target slot of every POPUP and PLAY action.
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100011020, -1));
                    SetUpArrowAnimationEvents(action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);
				}
				{
					TutorialAction action = firstTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					// Later popups use OnBecomeCurrentActionFunc and raise the effect as soon as
					// they become current, instead of waiting for turn start.
					action.OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
					action.OnActionSuccess += () =>
					{					
						this.ShowFingerAnimationOnTurnEndButton();
						// HideFingerAnimation is hooked to OnTurnEnd, so the finger shown on the
						// turn-end button is cleared when the turn ends.
						this.OperateMgr.OnTurnEnd += HideFingerAnimation;
						
						NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2019 }, null);
					}; 
				}
				allActions.Enqueue(new TutorialSingleTurnActions(firstTurns.Queue));
			}

			//turn 2
			{
				CustomQueue<TutorialAction> secondTurns = new CustomQueue<TutorialAction>();
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					action.OnBecomeCurrentAction += () =>
					{
						this.BattlePlayer.OnAfterPlayerTurnStart += this.CreateTutorialPopupVfx;
					};
					action.OnActionSuccess += () =>
					{
						NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2020, 2021 }, null);
					};
				}
				{
					// The card played in turn 1 attacks 900031010, the card the enemy plays in its
					// one scripted turn.
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100011020, 900031010));
					SetUpArrowAnimationEvents( action, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1)).OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100624010, -1));
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					action.OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
					action.OnActionSuccess += () =>
					{
					};
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.PLAY, 100611050, -1));
					action.OnActionSuccess += () =>
					{
						// Page 2022 opens 0.5 seconds after the play succeeds, not at once.
						NtTutorialMgr.Instance.DelayFuncCall(() =>
							{
								NtTutorialMgr.Instance.OpenPreChaterTutorial(new List<int>() { 2022 }, null);
							}, 0.5f);
					};
					SetUpArrowAnimationEvents( action, true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
				}
				{
					secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1)).OnBecomeCurrentActionFunc += () =>
					{
						return this.CreateTutorialPopupVfx();
					};
				}
				{
					// This is the only action here that uses CMN_TUTORIAL_DRAG_2. Its success
					// handler turns off skipping and closes the open dialog before the closing
					// popup.
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.ATTACK, 100611050, 0));
					SetUpArrowAnimationEvents( action, false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
					action.OnActionSuccess += DisableSkipAndCloseCurrentDialog;
				}
				{
					TutorialAction action = secondTurns.Enqueue(new TutorialAction(TutorialAction.ActionType.POPUP, -1, -1));
					// The last popup is configured by SetupStoryAfterWinPopupAction.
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
