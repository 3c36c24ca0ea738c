/*
 * Scripts a fixed three-turn tutorial battle. The overrides supply preset decks, opening hands,
 * identifiers and game-state numbers. Two builders return queues of per-turn action lists, one for
 * the player and one for the enemy. Each turn is a CustomQueue of TutorialAction steps (popups,
 * plays, attacks, a target selection, waits), and handlers attached to those steps add arrow
 * guides, popup effects and help dialogs. Each finished CustomQueue's Queue is wrapped in a
 * TutorialSingleTurnActions and enqueued in turn order. The steps name cards by the same ids that
 * the deck and hand builders place, so the builders and the scripts must change together.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;
using Tutorial;

namespace Wizard.Battle.Tutorial
{
    public class StoryTutorialNecromancerBattleMgr : TutorialBattleMgrBase
    {
		public
        StoryTutorialNecromancerBattleMgr( IBattleMgrContentsCreator contentsCreator ) :
            base( contentsCreator )
        {
        }

        public override
        void
        StartOpening( int FirstAttack )
        {
            // The base opening runs first, so the preset values below are applied after it has
            // finished.
            base.StartOpening( FirstAttack );

            // isPlayerFirstAttack is fixed to true here. The FirstAttack argument is only handed
            // on to the base call.
            SetupInitialGameState(
                isPlayerFirstAttack: true,
                IsPhaseSuccess: false,
                playerHealthDanger: 20,
                playerHealthNormal: 5,
                enemyHealthDanger: 20,
                enemyHealthNormal: 5,

                playerNumberOfRings: 0,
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
        /// Constant identifiers. The enemy chara id 500010 is shared by the other story tutorials,
        /// and the enemy class id equals the player chara id, as it does in those files.
        /// </summary>
        public override int TutorialNumber { get { return 8; } }
        protected override int PlayerCharaID { get { return 5; } }
        protected override int EnemyCharaID { get { return 500010; } }
        protected override int EnemyClassID { get { return 5; } }

        /// <summary>
        /// Left empty, so this battle reports nothing when an action succeeds.
        /// </summary>
        protected override
        void
        ReportSuccessfulActionToServer()
        {
        }

        protected override
        List<int>
        CreatePlayerDeck()
        {
            // Three listed cards at positions 0–2, then 27 copies of 100011010, for 30 cards in
            // all. Concat keeps the order, so the listed cards stay at the front.
            List<int> playerDeck = new List<int>()
                {
                    /* 0 */ 100511020,
                    /* 1 */ 100514010,
                    /* 2 */ 100011020,
                }
                .Concat( Enumerable.Repeat( 100011010, 27 ) )
                .ToList();
            return playerDeck;
        }

        protected override
        List<int>
        CreateEnemyDeck()
        {
            // Two listed cards followed by 28 fillers, giving 30 cards. 100011050 is the target of
            // the player's turn-two attack, and 101011030 is the card the spell selection picks in
            // turn three.
            List<int> enemyDeck = new List<int>()
                {
                    /* 0 */ 100011050,
                    /* 1 */ 101011030,
                }
                .Concat( Enumerable.Repeat( 100011010, 28 ) )
                .ToList();
            return enemyDeck;
        }

        protected override
        List<int>
        CreateInitialPlayerHand()
        {
            // One card, 100521020. It is played in turn one, attacks in turn two, and is the
            // target of the enemy's second-turn play.
            var initHand = new List<int>();
            initHand.Add( 100521020 );
            return initHand;
        }

        protected override
        List<int>
        CreateInitialEnemyHand()
        {
            // The single enemy card, 101024030, is the one the enemy plays on its second turn.
            var initHand = new List<int>();
            initHand.Add( 101024030 );
            return initHand;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreatePlayerActions()
        {
            // Builds three player turns. Within each turn, steps run in the order they are
            // enqueued.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();
            
            // 自分のターン 1:

            var action_1_1 = new CustomQueue< TutorialAction >();

            // Enqueue returns the action it added, so handlers are attached right after. When this
            // step becomes current, it subscribes CreateTutorialPopupVfx to
            // OnAfterPlayerTurnStart, so the popup effect waits for the turn to start.
            var action_1_0 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_1_0.isNeedForceShowPopup = true;   // このダイアログが表示されていている間はスキップできないフラグ
                action_1_0.OnBecomeCurrentAction += ( () =>
                {
                    BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
                } );
                action_1_0.OnActionSuccess += ( () =>
                {
                    ShowMenuButton();
                } );
            }

            // The second id is -1 for an untargeted play. The drag arrow with DRAG_1 guides the
            // card from hand onto the field.
            TutorialAction action_1_2 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100511020, -1 ) );
            {
                SetUpArrowAnimationEvents( action_1_2, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // A wait step between the two plays, configured entirely by SetUpWaitAction.
            TutorialAction action_1_3 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT, -1, -1 ) );
            {
                SetUpWaitAction( action_1_3 );
            }

            TutorialAction action_1_4 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100521020, -1 ) );
            {
                SetUpArrowAnimationEvents( action_1_4, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }
            

            // Once the last wait succeeds, the finger points at the turn-end button.
            // HideFingerAnimation is hooked to OperateMgr.OnTurnEnd so that the finger is removed
            // when the turn ends.
            TutorialAction action_1_5 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT, -1, -1 ) );
            {
                SetUpWaitAction( action_1_5 );

                action_1_5.OnActionSuccess += ( () =>
                {
                    ShowFingerAnimationOnTurnEndButton();
                    OperateMgr.OnTurnEnd += HideFingerAnimation;
                } );
            }

            // 自分のターン 2:

            var action_2_1 = new CustomQueue< TutorialAction >();

            // Same turn-start popup pattern as turn one, but without the forced-show flag. When it
            // succeeds, it opens help dialog 2013.
            var action_2_0 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_2_0.OnBecomeCurrentAction += ( () =>
                {
                    BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
                } );
                action_2_0.OnActionSuccess += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2013 } );
                } );
            }

            // 100511020 attacks 100011050, the card the enemy plays on its first turn. isShowDrag
            // is false, so the drag animation is not shown.
            TutorialAction action_2_1_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100511020, 100011050 ) );
            {
                SetUpArrowAnimationEvents( action_2_1_1, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // This popup is not tied to turn start. OnBecomeCurrentActionFunc returns the result
            // of CreateTutorialPopupVfx to its caller as soon as the step becomes current.
            var action_2_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_2_2.OnBecomeCurrentActionFunc += ( () =>
                {
                    return CreateTutorialPopupVfx();
                } );
                action_2_2.OnActionSuccess += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2014 } );
                } );
            }

            // The target is 0 instead of a card id. Every target-0 attack in these tutorials uses
            // DRAG_2 rather than DRAG_1.
            TutorialAction action_2_2_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100521020, 0 ) );
            {
                SetUpArrowAnimationEvents( action_2_2_1, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );
            }

            // After this wait, the turn-end finger is shown together with help dialog 2015.
            TutorialAction action_2_3 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT, -1, -1 ) );
            {
                SetUpWaitAction( action_2_3 );

                action_2_3.OnActionSuccess += ( () =>
                {
                    ShowFingerAnimationOnTurnEndButton();
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2015 } );
                } );
            }

            // 自分のターン 3:

            var action_3_1 = new CustomQueue< TutorialAction >();

            // On success, one call opens two dialogs, 2016 and then 2017, in list order.
            var action_3_0 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_3_0.OnBecomeCurrentAction += ( () =>
                {
                    BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
                } );

                action_3_0.OnActionSuccess += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2016,
                                                                                    2017 } );
                } );
            }

            // Plays 100514010, the second listed card of the player deck.
            var action_3_1_1 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100514010, -1 ) );
            {
                SetUpArrowAnimationEvents( action_3_1_1, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // Selects 101011030, the card the enemy plays last in its second turn. The selection
            // handling is wired by SetupSpellSelectEvents.
            var action_3_2 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.SELECT_ENEMY, 101011030, -1 ) );
            {
                SetupSpellSelectEvents( action_3_2 );
            }

            var action_3_3 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_3_3.OnBecomeCurrentActionFunc += ( () =>
                {
                    return CreateTutorialPopupVfx();
                } );
            }

            // 900511040 appears in none of the decks or hands built here. It attacks target 0 with
            // the DRAG_2 arrow.
            TutorialAction action_3_4 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 900511040, 0 ) );
            {
                SetUpArrowAnimationEvents( action_3_4, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );

                // Skip is disabled and the open dialog closed before the closing popup below
                // becomes current.
                action_3_4.OnActionSuccess += ( () =>
                {
                    DisableSkipAndCloseCurrentDialog();
                } );
            }

            // The closing popup gets no handlers here. All of its behaviour comes from
            // SetupStoryAfterWinPopupAction.
            var action_3_5 = action_3_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );

            SetupStoryAfterWinPopupAction( action_3_5 );

            // The order of the queue is the turn order: the first entry drives the player's first
            // turn.
            q.Enqueue( new TutorialSingleTurnActions( action_1_1.Queue ) );
            q.Enqueue( new TutorialSingleTurnActions( action_2_1.Queue ) );
            q.Enqueue( new TutorialSingleTurnActions( action_3_1.Queue ) );

            return q;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreateEnemyActions()
        {
            // Two enemy turns, consumed in the order they are enqueued.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();

            // 相手のターン 1:

            var action_1 = new CustomQueue<TutorialAction>();

            // An untargeted play of 100011050, the enemy deck's first card, which the player
            // attacks in turn two.
            TutorialAction action_1_1 = action_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011050, -1 ) );

            // 相手のターン 2:

            CustomQueue<TutorialAction> action_2 = new CustomQueue<TutorialAction>();

            // 101024030 is played with the player's card 100521020 as its target.
            TutorialAction action_2_1 = action_2.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101024030, 100521020 ) );
            {
                // The condition is evaluated once, while this queue is being built, not when the
                // turn is played. When it is false, the turn goes straight to the next play.
                if( NtTutorialMgr.Instance.isNeedShowTutorialPopupDilag() == true )
                {
                    var popupAction = action_2.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
                    popupAction.OnBecomeCurrentActionFunc += ( () =>
                    {
                        // タイミングによって コントローラー に正しく Power がreport されないので reportするまでのタイミングを変更
                        return CreateTutorialPopupVfx( 0.5f, () =>
                       {
                           // The callback completes this popup by raising its own OnActionSuccess.
                           // The lambda reads popupAction, which is already assigned by the time
                           // the step becomes current.
                           popupAction.OnActionSuccess.Call();
                       } );
                    } );
                }
            }

            // This play comes after the optional popup. Its card is the one the player selects in
            // turn three.
            action_2.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101011030, -1 ) );

            // Enemy turn one, then enemy turn two.
            q.Enqueue( new TutorialSingleTurnActions( action_1.Queue ) );
            q.Enqueue( new TutorialSingleTurnActions( action_2.Queue ) );


            return q;
        }
    }
}
