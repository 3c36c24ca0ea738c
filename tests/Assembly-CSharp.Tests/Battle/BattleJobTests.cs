/*
 * Runs single battle actions against the computer through the real battle manager. Each test
 * defines its own cards with BattleTestHelper.Card; as the assertions bear out, the last three
 * numbers are cost, attack and life. Start deals the battle, InPlay and InHand place or find
 * cards, StartTurn opens a turn, and Run drives a manager coroutine to its end. Results are read
 * from the two players and from the BattleLogManager singleton.
 */
using System.Linq;
using Wizard.Battle.Mulligan;
using Wizard.Battle.UI;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>The jobs of a battle against the computer, each through the engine.</summary>
    public sealed class BattleJobTests
    {
        [Fact]
        public void MulliganSwapsTheMarkedCardsForNewOnes()
        {
            var t = new BattleTestHelper().Card(10, "keep", 1, 1, 1, 1).Card(11, "swap", 1, 9, 9, 9);
            // The deck is one swap card followed by five keep cards.
            t.Start(new[] { 11, 10, 10, 10, 10, 10 });
            var mulligan = t.Mgr.SingleMulliganMgr;
            t.Run(mulligan.MulliganStartDraw(true, new SkillProcessor()));
            Assert.Equal(BattlePlayerBase.FIRST_HAND_COUNT, t.Player.HandCardList.Count);
            var swapped = t.Player.HandCardList.First();
            // The first card in the opening hand is marked to be swapped.
            mulligan.PlayerMlgCtrl.RegisterAbandonCard(swapped);
            t.Run(mulligan.Submit(t.Mgr));
            Assert.Equal(BattlePlayerBase.FIRST_HAND_COUNT, t.Player.HandCardList.Count);
            Assert.DoesNotContain(swapped, t.Player.HandCardList);
            // After submitting, the hand is refilled to FIRST_HAND_COUNT and the marked card goes
            // back into the deck.
            Assert.Contains(swapped, t.Player.DeckCardList);
        }

        [Fact]
        public void PlayingACardPaysItsCostAndRunsItsFanfare()
        {
            var t = new BattleTestHelper().Card(20, "knight", 1, 2, 2, 2, "damage", "timing=when_play", "character=op&target=inplay&card_type=class", "damage=2");
            t.Start();
            // The player opens a turn with 3 play points. The knight costs 2, which leaves 1.
            t.StartTurn(true, 3);
            var knight = t.InHand(20);
            t.Run(t.Mgr.OperateMgr.InitSetCard(knight, true, false));
            Assert.Contains(knight, t.Player.InPlayCards);
            Assert.Equal(1, t.Player.Pp);
            // The fanfare hits the enemy leader for 2: 20 becomes 18.
            Assert.Equal(18, t.Enemy.Class.Life);
            // the play is in the battle log and in the side's played cards
            Assert.Contains(BattleLogManager.GetInstance().Entries, e => e.LogType == LogType.Play && e.Card == knight);
            // The played-card log, flattened, holds only the knight's id.
            Assert.Equal(new[] { 20 }, BattleLogManager.GetInstance().GetCardIdListList(BattleLogWindow.BattleLogType.PlayCardLog, true).SelectMany(ids => ids));
        }

        [Fact]
        public void AnAttackDamagesBothFollowersAndDestroysTheFallen()
        {
            var t = new BattleTestHelper().Card(30, "big", 1, 3, 3, 4).Card(31, "small", 1, 1, 1, 2);
            t.Start();
            var big = t.InPlay(30);
            // Passing false places the small follower on the enemy's side.
            var small = t.InPlay(31, false);
            t.StartTurn(true, 1);
            t.Run(t.Mgr.OperateMgr.Attack(big, small, true));
            // Big (attack 3, life 4) takes small's 1 damage and is left at 3. Small (life 2) takes
            // 3 and falls into the cemetery.
            Assert.Equal(3, big.Life);
            Assert.DoesNotContain(small, t.Enemy.InPlayCards);
            Assert.Contains(small, t.Enemy.CemeteryList);
            Assert.Equal(1, big.SkillApplyInformation.GetSpecificTurnDamageValue(big, "me", 0));
            Assert.Equal(3, small.SkillApplyInformation.GetSpecificTurnDamageValue(small, "op", 0));
        }

        [Fact]
        public void EvolvingUsesAPointAndRaisesTheFollower()
        {
            var t = new BattleTestHelper().Card(40, "squire", 1, 2, 2, 2);
            t.Start();
            var squire = t.InPlay(40);
            // A wait count of 0 lets the follower evolve on this turn.
            t.Player.SetEvolveWaitTurnCount(0);
            t.StartTurn(true, 2);
            int points = t.Player.CurrentEpCount;
            t.Run(t.Mgr.OperateMgr.EvolutionCard(squire, true, null));
            Assert.True(squire.IsEvolution);
            Assert.Equal(4, squire.Atk);
            // Evolving adds 2 to both stats: 2/2 becomes 4/4, for one evolve point.
            Assert.Equal(4, squire.Life);
            Assert.Equal(points - 1, (int)t.Player.CurrentEpCount);
        }

        [Fact]
        public void ASkillHitsItsTargets()
        {
            var t = new BattleTestHelper()
                .Card(50, "blast", 4, 2, 0, 0, "damage", "timing=when_play", "character=op&target=inplay&card_type=unit", "damage=2")
                .Card(51, "frail", 1, 1, 1, 2).Card(52, "sturdy", 1, 3, 3, 3);
            t.Start();
            var frail = t.InPlay(51, false);
            var sturdy = t.InPlay(52, false);
            t.StartTurn(true, 2);
            // The blast costs 2 and the turn gives 2 play points.
            t.Run(t.Mgr.OperateMgr.InitSetCard(t.InHand(50), true, false));
            Assert.DoesNotContain(frail, t.Enemy.InPlayCards);
            Assert.Equal(1, sturdy.Life);
            // The skill targets only followers (card_type=unit), so the leader keeps its full 20.
            Assert.Equal(20, t.Enemy.Class.Life);
            // the battle log tells of each blow the skill dealt
            var hits = BattleLogManager.GetInstance().Entries.Where(e => e.LogType == LogType.DamageSkill).ToList();
            // One DamageSkill entry is logged per follower hit, each for 2.
            Assert.Equal(2, hits.Count);
            Assert.Contains(hits, e => e.Card == frail);
            Assert.Contains(hits, e => e.Card == sturdy);
            Assert.All(hits, e => Assert.Equal(2, e.Value));
        }

        [Fact]
        public void EndingTheTurnStartsTheEnemysTurn()
        {
            var t = new BattleTestHelper();
            t.Start();
            // The player's turn must have started before ending it can hand the turn over.
            t.Run(t.Mgr.TurnStart(t.Player));
            int enemyHand = t.Enemy.HandCardList.Count;
            t.Run(t.Mgr.OperateMgr.TurnEndOperation(true));
            Assert.False(t.Player.IsSelfTurn);
            Assert.True(t.Enemy.IsSelfTurn);
            Assert.Equal(1, t.Enemy.PpTotal);
            // The enemy's first turn gives it 1 play point and draws one card.
            Assert.Equal(enemyHand + 1, t.Enemy.HandCardList.Count);
        }

        [Fact]
        public void TheEnemysLeaderFallingIsAWin()
        {
            var t = new BattleTestHelper().Card(60, "bomb", 4, 1, 0, 0, "damage", "timing=when_play", "character=op&target=inplay&card_type=class", "damage=20");
            t.Start();
            t.StartTurn(true, 1);
            // A 20-damage fanfare brings the enemy leader from 20 to 0, which ends the battle as a
            // CLASS_DEAD win.
            t.Run(t.Mgr.OperateMgr.InitSetCard(t.InHand(60), true, false));
            Assert.True(t.Mgr.IsBattleEnd);
            Assert.True(t.Mgr.IsPlayerWin);
            Assert.Equal(BattleManagerBase.FINISH_TYPE.CLASS_DEAD, t.Mgr.FinishType);
        }

        [Fact]
        public void DrawingFromAnEmptyDeckIsALoss()
        {
            var t = new BattleTestHelper();
            // Starting with an empty deck means the draw at turn start fails, and the battle ends
            // in a DECK_OUT loss.
            t.Start(new int[0]);
            t.Run(t.Mgr.TurnStart(t.Player));
            Assert.True(t.Mgr.IsBattleEnd);
            Assert.False(t.Mgr.IsPlayerWin);
            Assert.Equal(BattleManagerBase.FINISH_TYPE.DECK_OUT, t.Mgr.FinishType);
        }
    }
}
