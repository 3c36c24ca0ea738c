/*
 * Drives the enemy AI through whole turns in built battles and checks the outcome on the board.
 * The cases are a legal turn that never spends below zero and passes the turn, a kill found
 * through a guard, a removal spell aimed at the strongest follower, and a mulligan that sends back
 * cards too dear for the first turns. SetUpAI and PlayTurn are shared with AIRuleTests.
 * WatchedEnemyAI wraps each action the AI queues, to count how many the battle actually took.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Wizard.Battle.UI;
using Wizard.Tests.Battle;
using Xunit;

namespace Wizard.Tests.AI
{
    /// <summary>The computer player's jobs, each through the project's own AI playing the enemy's side.</summary>
    public sealed class EnemyAITests
    {
        private const int UNIT = 1;
        private const int SPELL = 4;

        /// <summary>The AI of the battle, as the battle sets it up for the enemy.</summary>
        internal static EnemyAI SetUpAI(BattleTestHelper t)
        {
            // The battle manager builds its own AI for the enemy; the cast throws if that AI is
            // not an EnemyAI.
            t.Mgr.SetupEnemyAI();
            return (EnemyAI)t.Mgr.EnemyAI;
        }

        /// <summary>The AI plays its turn, frame by frame, until it has handed the turn over.</summary>
        internal static void PlayTurn(BattleTestHelper t, IEnemyAI ai)
        {
            ai.ExecuteEnemyAI(false);
            // Frames run, each followed by t.Run(), until the enemy's turn ends or the battle
            // does; the 2000-frame cap keeps a stalled AI from hanging the test, and the
            // assertions after PlayTurn then fail instead.
            for (int frame = 0; frame < 2000 && t.Enemy.IsSelfTurn && !t.Mgr.IsBattleEnd; frame++)
            {
                UnityEngine.PlayerLoop.RunFrame();
                t.Run();
            }
        }

        /// <summary>Counts the actions the AI sends to the battle, and those the battle took (and wrote in its log).</summary>
        private sealed class WatchedEnemyAI : EnemyAI
        {
            public int Sent;
            public int Taken;

            public override void RegistActionOperationQueue(Action action)
            {
                // A null action is passed on as null. Any other action is wrapped so that, once it
                // has run, it counts as sent, and as taken only if the battle log grew while it
                // ran.
                base.RegistActionOperationQueue(action == null ? null : (Action)(() =>
                {
                    int before = BattleLogManager.GetInstance().Entries.Count;
                    action();
                    Sent++;
                    if (BattleLogManager.GetInstance().Entries.Count > before)
                    {
                        Taken++;
                    }
                }));
            }
        }

        [Fact]
        public void TheComputerPlaysALegalTurnAndEndsIt()
        {
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper()
                .Card(10, "scout", UNIT, 1, 1, 1).Card(11, "soldier", UNIT, 2, 2, 2).Card(12, "giant", UNIT, 5, 5, 5)
                .Card(13, "veteran", UNIT, 3, 3, 3).Card(14, "wall", UNIT, 2, 1, 3, "guard");
            t.Start();
            var ai = new WatchedEnemyAI();
            ai.LoadBufferedBattleState();
            ai.InitOnGame(t.Enemy, t.Player);
            t.InPlay(13, false);
            t.InPlay(14);
            t.InPlay(11);
            t.Enemy.SetEvolveWaitTurnCount(0);
            // StartTurn(false, 3) opens the enemy's turn; the giant costs 5, more than that 3, so
            // it is expected to stay in hand.
            t.StartTurn(false, 3);
            var giant = t.InHand(12, false);
            t.InHand(11, false);
            t.InHand(10, false);

            PlayTurn(t, ai);

            // At least three actions must be sent, and every one must have written a log entry, so
            // none went unheeded by the battle.
            Assert.True(ai.Sent >= 3);
            Assert.Equal(ai.Sent, ai.Taken);
            Assert.True(t.Enemy.Pp >= 0);
            Assert.Contains(giant, t.Enemy.HandCardList);
            Assert.False(t.Enemy.IsSelfTurn);
            Assert.True(t.Player.IsSelfTurn);
        }

        [Fact]
        public void TheComputerKillsTheLeaderWhenItCan()
        {
            // Neither attacker alone gets through the guard; the two small ones together open the way.
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper().Card(20, "imp", UNIT, 2, 2, 2).Card(21, "ogre", UNIT, 3, 3, 3).Card(22, "wall", UNIT, 2, 0, 4, "guard");
            t.Start();
            var ai = SetUpAI(t);
            t.InPlay(20, false);
            t.InPlay(20, false);
            t.InPlay(21, false);
            var wall = t.InPlay(22);
            // The two imps' 2+2 break the wall's 4 life, which neither the ogre's 3 nor one imp
            // can do alone; the ogre's 3 then goes to the leader the 17 damage has worn down.
            t.Run(t.Player.Class.Damage(17, false));
            t.StartTurn(false, 0);

            PlayTurn(t, ai);

            Assert.True(t.Mgr.IsBattleEnd);
            Assert.False(t.Mgr.IsPlayerWin);
            Assert.DoesNotContain(wall, t.Player.InPlayCards);
        }

        [Fact]
        public void TheComputerAimsItsSpellAtTheFollowerWorthMost()
        {
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper()
                .Card(30, "snipe", SPELL, 1, 0, 0, "destroy", "timing=when_play", "character=op&target=inplay&card_type=unit&select=user", "")
                .Card(31, "small", UNIT, 1, 1, 1).Card(32, "big", UNIT, 5, 5, 5).Card(33, "mid", UNIT, 3, 3, 2);
            t.Start();
            var ai = SetUpAI(t);
            var small = t.InPlay(31);
            var big = t.InPlay(32);
            var mid = t.InPlay(33);
            // Everything but the snipe goes back to the deck, leaving one card to play and three
            // targets for it.
            t.StartTurn(false, 1);
            t.Run(t.Enemy.MoveToDeck(t.Enemy.HandCardList.ToList()));
            t.InHand(30, false);

            PlayTurn(t, ai);

            // With no target tag in AI data, the AI picks big (5, 5, 5) over mid and small.
            Assert.DoesNotContain(big, t.Player.InPlayCards);
            Assert.Contains(small, t.Player.InPlayCards);
            Assert.Contains(mid, t.Player.InPlayCards);
        }

        [Fact]
        public void TheComputerSwapsWhatItsFirstTurnsCannotPayFor()
        {
            BattleTestHelper t;
            List<BattleCardBase> dear, cheap;
            // The opening hand is dealt by chance: deal again until it holds cards of both kinds.
            do
            {
                UnityEngine.PlayerLoop.Reset();
                t = new BattleTestHelper().Card(40, "cheap", UNIT, 2, 2, 2).Card(41, "dear", UNIT, 7, 7, 7);
                // The deck given second is the one the enemy's opening hand is drawn from, as the
                // checks on t.Enemy show: three of each card.
                t.Start(null, new[] { 41, 41, 41, 40, 40, 40 });
                SetUpAI(t);
                // Deals the opening hands; the loop deals again until the enemy holds at least one
                // of each card.
                t.Run(t.Mgr.SingleMulliganMgr.MulliganStartDraw(true, new SkillProcessor()));
                dear = t.Enemy.HandCardList.Where(c => c.CardId == 41).ToList();
                cheap = t.Enemy.HandCardList.Where(c => c.CardId == 40).ToList();
            }
            while (dear.Count == 0 || cheap.Count == 0);
            var mulligan = t.Mgr.SingleMulliganMgr;

            // Submit lets the AI choose its swaps: every 7-cost card goes back to the deck, every
            // 2-cost card stays, and the hand is refilled to FIRST_HAND_COUNT.
            t.Run(mulligan.Submit(t.Mgr));

            Assert.All(dear, c => Assert.Contains(c, t.Enemy.DeckCardList));
            Assert.All(cheap, c => Assert.Contains(c, t.Enemy.HandCardList));
            Assert.Equal(BattlePlayerBase.FIRST_HAND_COUNT, t.Enemy.HandCardList.Count);
        }
    }
}
