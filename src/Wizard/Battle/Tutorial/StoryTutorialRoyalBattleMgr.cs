/*
 * Scripts a fixed two-turn tutorial battle. The overrides give preset decks, a one-card player
 * hand, identifiers and game-state numbers. CreateInitialEnemyHand is not overridden here, so the
 * enemy hand comes from the base class. CreatePlayerActions builds two player turns and
 * CreateEnemyActions builds one enemy turn. Each turn is a CustomQueue of TutorialAction steps
 * whose handlers show arrows, popup effects and help dialogs, and the queues are wrapped in
 * TutorialSingleTurnActions in turn order. The card ids in the steps must match the ones the deck
 * and hand builders place.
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
    public class StoryTutorialRoyalBattleMgr : TutorialBattleMgrBase
    {
		public
        StoryTutorialRoyalBattleMgr( IBattleMgrContentsCreator contentsCreator ) :
            base( contentsCreator )
        {
        }

        public override
        void
        StartOpening( int FirstAttack )
        {
            // The base opening runs before the preset state is applied.
            base.StartOpening( FirstAttack );

            // The player always moves first here, and no rings or evolves are granted. The turn
            // limit is 9.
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
        /// Constant identifiers. As in the other story tutorials, the enemy class id equals the
        /// player chara id.
        /// </summary>
        public override int TutorialNumber { get { return 5; } }
        protected override int PlayerCharaID { get { return 2; } }
        protected override int EnemyCharaID { get { return 500010; } }
        protected override int EnemyClassID { get { return 2; } }

        /// <summary>
        /// Left empty, so this battle reports no successful actions.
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
            // Two listed cards plus 28 fillers, giving 30 cards. 100211050 is played in turn one
            // and attacks in turn two, and 100222010 is played in turn two.
            List<int> playerDeck = new List<int>()
                {
                    /* 0 */ 100211050,
                    /* 1 */ 100222010,
                }
                .Concat( Enumerable.Repeat( 100011010, 28 ) )
                .ToList();
            return playerDeck;
        }

        protected override
        List<int>
        CreateEnemyDeck()
        {
            // One listed card plus 29 fillers, giving 30 cards. 101024030 is the card the enemy
            // plays on its turn.
            List<int> enemyDeck = new List<int>()
                {
                    /* 0 */ 101024030,
                }
                .Concat( Enumerable.Repeat( 100011010, 29 ) )
                .ToList();
            return enemyDeck;
        }

        protected override
        List<int>
        CreateInitialPlayerHand()
        {
            var initHand = new List<int>();
            // The single hand card is played in turn one and is the target of the enemy's play.
            initHand.Add( 100011020 );
            return initHand;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreatePlayerActions()
        {
            // Two player turns, with steps run in enqueue order within each turn.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();
            
            // プレイヤー ターン 1:

            var action_1_1 = new CustomQueue<TutorialAction>();

            // When this popup becomes current, it defers its effect until OnAfterPlayerTurnStart
            // fires, and it shows the menu button once it succeeds.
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

            // An untargeted play of the first deck card, guided by the DRAG_1 drag arrow.
            TutorialAction action_1_2 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100211050, -1 ) );
            {
                SetUpArrowAnimationEvents( action_1_2, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // The action is enqueued and its handler attached in one expression, because nothing
            // else refers to this step.
            action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) ).OnBecomeCurrentActionFunc += ( () =>
            {
                return CreateTutorialPopupVfx();
            } );

            TutorialAction action_1_4 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100011020, -1 ) );
            {
                SetUpArrowAnimationEvents( action_1_4, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // After this wait, the finger points at the turn-end button until OperateMgr.OnTurnEnd
            // fires HideFingerAnimation.
            TutorialAction action_1_5 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT, -1, -1 ) );
            {
                SetUpWaitAction( action_1_5 );

                action_1_5.OnActionSuccess += ( () =>
                {
                    ShowFingerAnimationOnTurnEndButton();
                    OperateMgr.OnTurnEnd += HideFingerAnimation;
                } );
            }

            // プレイヤー ターン 2:

            var action_2_1 = new CustomQueue<TutorialAction>();
            
            // When this popup succeeds, help dialog 2005 opens at once and dialog 2026 is
            // scheduled with a delay of 1.
            var action_2_0 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_2_0.OnBecomeCurrentAction += ( () =>
                {
                    BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
                } );
                action_2_0.OnActionSuccess += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2005 } );
                    NtTutorialMgr.Instance.DelayFuncCall( ( () =>
                    {
                        NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2026 } );
                    } ), 1f );
                } );
            }

            // Plays 100222010, the second listed deck card.
            TutorialAction action_2_1_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100222010, -1 ) );
            {
                SetUpArrowAnimationEvents( action_2_1_1, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // This popup shows its effect as soon as it becomes current, and opens help dialog
            // 2006 when it succeeds.
            var action_2_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_2_2.OnBecomeCurrentActionFunc += ( () =>
                {
                    return CreateTutorialPopupVfx();
                } );
                action_2_2.OnActionSuccess += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2006 } );
                } );
            }

            // Target 0 takes the DRAG_2 arrow. When the attack succeeds, skip is disabled and the
            // open dialog is closed before the closing popup.
            TutorialAction action_2_2_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100211050, 0 ) );
            {
                SetUpArrowAnimationEvents( action_2_2_1, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );

                action_2_2_1.OnActionSuccess += ( () =>
                {
                    DisableSkipAndCloseCurrentDialog();
                } );
            }

            // All of the closing popup's behaviour comes from SetupStoryAfterWinPopupAction.
            TutorialAction action_2_3 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                SetupStoryAfterWinPopupAction( action_2_3 );
            }

            q.Enqueue( new TutorialSingleTurnActions( action_1_1.Queue ) );
            q.Enqueue( new TutorialSingleTurnActions( action_2_1.Queue ) );

            return q;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreateEnemyActions()
        {
            // One enemy turn.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();

            // 相手 ターン 1:

            var action_1 = new CustomQueue<TutorialAction>();

            // 101024030 is played with the player's hand card 100011020 as its target.
            action_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101024030, 100011020 ) );

            // The condition is checked once, while this queue is being built. When it is false,
            // the enemy turn holds only the play.
            if( NtTutorialMgr.Instance.isNeedShowTutorialPopupDilag() )
            {
                var action_1_2 = action_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
                action_1_2.OnBecomeCurrentActionFunc += ( () =>
                {
                    // タイミングによって コントローラー に正しく Power が reportされないので reportするまでのタイミングを変更
                    return CreateTutorialPopupVfx( 0.5f, () =>
                    {
                        // The effect's callback completes the popup by raising its own
                        // OnActionSuccess. action_1_2 is already assigned when this runs.
                        action_1_2.OnActionSuccess.Call();
                    } );
                } );
            }

            q.Enqueue( new TutorialSingleTurnActions( action_1.Queue ) );

            return q;
        }
    }
}
