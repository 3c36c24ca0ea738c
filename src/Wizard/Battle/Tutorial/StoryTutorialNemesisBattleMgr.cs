/*
 * Scripts a fixed tutorial battle in which the player has two turns and the enemy has one. The
 * overrides supply preset decks, single-card opening hands, identifiers and game-state numbers.
 * CreatePlayerActions and CreateEnemyActions build queues of TutorialSingleTurnActions, one per
 * turn, from CustomQueues of TutorialAction steps. Handlers on those steps show arrows, popup
 * effects and help dialogs, several of them after a delay. The second player turn is long. It
 * chains popups, two plays, an evolve sequence added by SetupEvolveFromDetailPanelEventChain, a
 * spell selection, two attacks and the closing popup. The card ids in the steps must match those
 * placed by the deck and hand builders.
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
    public class StoryTutorialNemesisBattleMgr : TutorialBattleMgrBase
    {
		public
        StoryTutorialNemesisBattleMgr( IBattleMgrContentsCreator contentsCreator ) :
            base( contentsCreator )
        {
        }

        public override
        void
        StartOpening( int FirstAttack )
        {
            // The base opening runs before the preset state is applied.
            base.StartOpening( FirstAttack );

            // The player starts with one ring while the enemy starts with none. The turn limit
            // here is 8.
            SetupInitialGameState(
                isPlayerFirstAttack:    true,
                IsPhaseSuccess:   false,
                playerHealthDanger:   20,
                playerHealthNormal:   4,
                enemyHealthDanger:   20,
                enemyHealthNormal:   4,

                playerNumberOfRings:    1,
                enemyNumberOfRings:    0,
                playerNumberOfCardEvolvePossible:    0,
                enemyNumberOfCardEvolvePossible:    0,

				turnCountMax:    8,
                turnCountEnemyMax:    8,
                numberOfAddPlayerDeckForApb:   0,
                numberOfAddEnemyDeckForApb:   0,
                numberOfAddEnemyDeckForAi:   0,

                isThreeEvoAble: false
            );
        }

        /// <summary>
        /// Constant identifiers. The enemy class id equals the player chara id, and 500010 is
        /// shared with the other story tutorials.
        /// </summary>
        public override int TutorialNumber { get { return 11; } }
        protected override int PlayerCharaID { get { return 8; } }
        protected override int EnemyCharaID { get { return 500010; } }
        protected override int EnemyClassID { get { return 8; } }

        /// <summary>
        /// Left empty, so nothing is reported when an action succeeds.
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
            // Two listed cards plus 27 fillers, for 29 cards in all. 100811040 is played in turn
            // one, and 100821020 is played and evolved in turn two.
            List<int> playerDeck = new List<int>()
                { // プレイヤー
                    /* 0 */ 100811040,
                    /* 1 */ 100821020,
                }
                .Concat( Enumerable.Repeat( 100011010, 27 ) )
                .ToList();
            return playerDeck;
        }

        protected override
        List<int>
        CreateEnemyDeck()
        {
            // One listed card plus 28 fillers, for 29 cards. 101021020 is the enemy card the spell
            // selection targets.
            List<int> enemyDeck = new List<int>()
                { // 相手
                    /* 0 */ 101021020,
                }
                .Concat( Enumerable.Repeat( 100011010, 28 ) )
                .ToList();
            return enemyDeck;
        }

        protected override
        List<int>
        CreateInitialPlayerHand()
        {
            // プレイヤー

            var initHand = new List<int>();
            // The player's only hand card is played in turn two.
            initHand.Add( 100811050 );
            return initHand;
        }

        protected override
        List<int>
        CreateInitialEnemyHand()
        {
            // 相手

            var initHand = new List<int>();
            // The enemy's hand card is played first on its turn and becomes the target of the
            // player's 100821020 attack.
            initHand.Add( 101011010 );
            return initHand;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreatePlayerActions()
        {
            // Two player turns in all. Every step from the turn-two preparation through to the
            // closing popup goes into the same queue.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();
            
            // 自分のターン 1:

            var action_1_1 = new CustomQueue< TutorialAction >();

            // The first popup defers its effect until OnAfterPlayerTurnStart fires, then shows the
            // menu button once it succeeds.
            var action_1_0 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            {
                action_1_0.isNeedForceShowPopup = true;   // このダイアログが表示されていている間はスキップできないフラグ
                action_1_0.OnBecomeCurrentAction += (() =>
                {
                    BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
                } );
                action_1_0.OnActionSuccess += (() =>
                {
                    ShowMenuButton();
                } );
            }

            // When this play becomes current, help dialog 2027 is scheduled through DelayFuncCall
            // with a 0.5 delay, while the arrow is wired straight away.
            TutorialAction action_1_2 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100811040, -1 ) );
            {
                action_1_2.OnBecomeCurrentAction += (() =>
                {
                    NtTutorialMgr.Instance.DelayFuncCall( (() =>
                    {
                        NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2027 } );
                    } ), 0.5f );
                } );

                SetUpArrowAnimationEvents( action_1_2, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }
            

            // After this wait, the turn-end finger appears. It is hidden again through the
            // OperateMgr.OnTurnEnd subscription.
            TutorialAction action_1_3 = action_1_1.Enqueue( new TutorialAction( TutorialAction.ActionType.WAIT, -1, -1 ) );
            {
                SetUpWaitAction( action_1_3 );

                action_1_3.OnActionSuccess += ( () =>
                {
                    ShowFingerAnimationOnTurnEndButton();
                    OperateMgr.OnTurnEnd += HideFingerAnimation;
                } );
            }

            // 自分のターン2の準備

            var action_2_1 = new CustomQueue<TutorialAction>();

            // Three popups run in a row, each with callNextActionDelayTime set to 1. The first
            // waits for turn start, and the other two call DisplayTutorialPopup directly.
            TutorialAction action_2_1_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_2_1_1.callNextActionDelayTime = 1f;
            action_2_1_1.OnBecomeCurrentAction += ( () =>
            {
                BattlePlayer.OnAfterPlayerTurnStart += CreateTutorialPopupVfx;
            } );

            TutorialAction action_2_1_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_2_1_2.callNextActionDelayTime = 1f;
            action_2_1_2.OnBecomeCurrentAction += ( () =>
            {
                DisplayTutorialPopup();
            } );


            // 自分のターン 2:

            TutorialAction action_2_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_2_2.OnBecomeCurrentAction += ( () =>
            {
                DisplayTutorialPopup();
            } );
            // This delay is set after the handler is attached. Both are in place before the queue
            // runs, so the order does not matter.
            action_2_2.callNextActionDelayTime = 1f;
            

            // Plays the hand card 100811050, opening help dialog 2028 when the step becomes
            // current.
            TutorialAction action_2_3 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100811050, -1 ) );
            {
                action_2_3.OnBecomeCurrentAction += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2028 } );
                } );
                SetUpArrowAnimationEvents( action_2_3, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            TutorialAction action_2_4 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_2_4.OnBecomeCurrentActionFunc += ( () =>
            {
                return CreateTutorialPopupVfx();
            } );

            // Plays 100821020, the second listed deck card, with help dialog 2029. The same card
            // is passed to the evolve chain below.
            TutorialAction action_2_5 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 100821020, -1 ) );
            {
                action_2_5.OnBecomeCurrentAction += ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2029 } );
                } );
                SetUpArrowAnimationEvents( action_2_5, isShowDrag: true, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            // When this popup succeeds, help dialog 2030 is scheduled with a 0.5 delay instead of
            // opening at once.
            TutorialAction action_2_8 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_2_8.OnBecomeCurrentActionFunc += ( () =>
            {
                return CreateTutorialPopupVfx();
            } );
            action_2_8.OnActionSuccess += ( () =>
            {
                NtTutorialMgr.Instance.DelayFuncCall( ( () =>
                {
                    NtTutorialMgr.Instance.OpenPreChaterTutorial( new List<int>() { 2030 } );
                } ), 0.5f );
            } );

            // The helper receives the turn queue itself, so any steps it adds fall here, between
            // the 2030 popup and the spell selection.
            SetupEvolveFromDetailPanelEventChain( action_2_1, 100821020 );

            // The 3_x and 4_x names are labels only. These steps all belong to the second player
            // turn, because they are enqueued on action_2_1.
            var action_3_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.SELECT_ENEMY, 101021020, -1 ) );
            {
                SetupSpellSelectEvents( action_3_1 );
            }

            // A plain popup whose effect is created when it becomes current.
            TutorialAction action_3_1_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_3_1_1.OnBecomeCurrentActionFunc += ( () =>
            {
                return CreateTutorialPopupVfx();
            } );

            
            // 100821020 attacks 101011010, the card the enemy played from its hand.
            TutorialAction action_3_1_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100821020, 101011010 ) );
            {
                action_3_1_2.isNeedDelayShowArrow = true; // 敵のカードのアニメーション待ち時間を設定.
                action_3_1_2.defaultDelayTime = 2; // 敵のカードのアニメーション待ち時間を設定.
                SetUpArrowAnimationEvents( action_3_1_2, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1 );
            }

            TutorialAction action_4_1 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );
            action_4_1.OnBecomeCurrentActionFunc += ( () =>
            {
                return CreateTutorialPopupVfx();
            } );

            // 100811040, played in turn one, attacks target 0 with DRAG_2. Its success disables
            // skip and closes the open dialog before the closing popup.
            TutorialAction action_4_2 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.ATTACK, 100811040, 0 ) );
            {
                SetUpArrowAnimationEvents( action_4_2, isShowDrag: false, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2 );

                action_4_2.OnActionSuccess += ( () =>
                {
                    DisableSkipAndCloseCurrentDialog();
                } );
            }

            // All of the closing popup's behaviour comes from SetupStoryAfterWinPopupAction.
            var action_4_3 = action_2_1.Enqueue( new TutorialAction( TutorialAction.ActionType.POPUP, -1, -1 ) );

            SetupStoryAfterWinPopupAction( action_4_3 );

            // Only two player turns are enqueued, even though the turn limit is 8.
            q.Enqueue( new TutorialSingleTurnActions( action_1_1.Queue ) );
            q.Enqueue( new TutorialSingleTurnActions( action_2_1.Queue ) );

            return q;
        }

        protected override
        Queue<TutorialSingleTurnActions>
        CreateEnemyActions()
        {
            // A single enemy turn, in which it plays its hand card and then 101021020, both
            // without a target.
            Queue<TutorialSingleTurnActions> q = new Queue<TutorialSingleTurnActions>();

            // 相手のターン 1:

            var action_1 = new CustomQueue<TutorialAction>();

            TutorialAction action_1_1 = action_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101011010, -1 ) );

            TutorialAction action_1_3 = action_1.Enqueue( new TutorialAction( TutorialAction.ActionType.PLAY, 101021020, -1 ) );

            q.Enqueue( new TutorialSingleTurnActions( action_1.Queue ) );

            return q;
        }
    }
}
