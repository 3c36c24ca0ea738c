using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A screen that loses its connection in the battle and comes back to it.</summary>
    public sealed class RecoveryTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public RecoveryTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            PlayerLoop.FixedStep = 0f;
            _session.Dispose();
        }

        /// <summary>
        /// The player's connection is cut in the opponent's turn; the opponent plays a card and
        /// ends its turn meanwhile. The player's connection comes back by itself to the same
        /// battle, its keep-alive tells the node what it has, and the node sends what it missed
        /// (Resume): the player's screen plays it and its turn starts.
        /// </summary>
        [Fact]
        public void AScreenThatLostItsConnectionRejoinsItsBattleAndCatchesUp()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => opponent.BattlePlayer.IsSelfTurn && player.BattleEnemy.IsSelfTurn));

            RealTimeNetworkAgent agent = _screens.Player.Agent;
            int playedBefore = _screens.Player.Played.Count;
            Assert.True(_session.Server.Battles.Drop(_session.Player.ViewerId));
            Assert.True(_screens.RunUntil(() => !agent.IsOpen()));
            BattleCardBase card = _screens.OpponentPlaysACard();
            Assert.True(_screens.RunUntil(() => !opponent.IsEchoWait() || opponent.BattlePlayer.InPlayCards.Count == 1));
            _screens.OpponentEndsItsTurn();
            Assert.True(_screens.RunUntil(() => _screens.Opponent.Agent.StockEmitCount == 0 && !opponent.BattlePlayer.IsSelfTurn));
            Assert.Empty(player.BattleEnemy.InPlayCards);

            // the connection comes back; the keep-alive (every few seconds of the game's clock)
            // asks for what was missed
            Assert.True(_screens.RunUntil(() => agent.IsOpen()));
            PlayerLoop.FixedStep = 0.25f;
            Assert.True(_screens.RunUntil(() => player.BattlePlayer.IsSelfTurn && player.BattleEnemy.InPlayCards.Count == 1));
            // all of it sent while the player was away
            Assert.Equal(new[] { "PlayActions", "TurnEndActions", "TurnEnd" }, _screens.Player.Played.Skip(playedBefore));
            Assert.Equal(card.Index, player.BattleEnemy.InPlayCards[0].Index);
            Assert.Equal(2, player.BattlePlayer.Turn);
        }
    

        /// <summary>
        /// Messages are played in the order the node numbered them: what comes after a message
        /// the player missed waits, unplayed, until the missed one is sent again.
        /// </summary>
        [Fact]
        public void AMessageThatCameAfterAMissedOneWaitsForIt()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => opponent.BattlePlayer.IsSelfTurn && player.BattleEnemy.IsSelfTurn));
            RealTimeNetworkAgent agent = _screens.Player.Agent;
            int playedBefore = _screens.Player.Played.Count;

            // the game's clock all but stands: no keep-alive asks for what was missed meanwhile
            PlayerLoop.FixedStep = 0.0001f;
            Assert.True(_session.Server.Battles.Drop(_session.Player.ViewerId));
            Assert.True(_screens.RunUntil(() => !agent.IsOpen()));
            _screens.OpponentPlaysACard();
            Assert.True(_screens.RunUntil(() => agent.IsOpen()));
            _screens.OpponentEndsItsTurn();
            Assert.True(_screens.RunUntil(() => agent.StockReceiveCount == 2));
            _screens.RunUntil(() => false, 0.3f);
            Assert.Equal(playedBefore, _screens.Player.Played.Count);
            Assert.Empty(player.BattleEnemy.InPlayCards);
            Assert.True(player.BattleEnemy.IsSelfTurn);

            PlayerLoop.FixedStep = 0.25f;
            Assert.True(_screens.RunUntil(() => player.BattlePlayer.IsSelfTurn && player.BattleEnemy.InPlayCards.Count == 1));
            Assert.Equal(new[] { "PlayActions", "TurnEndActions", "TurnEnd" }, _screens.Player.Played.Skip(playedBefore));
        }
    }
}
