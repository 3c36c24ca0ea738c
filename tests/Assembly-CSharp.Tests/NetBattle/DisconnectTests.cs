using System;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.Battle.Phase;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>What a lost connection does to a network battle.</summary>
    public sealed class DisconnectTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public DisconnectTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            TimeUtil.SetServerTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            PlayerLoop.FixedStep = 0f;
            _session.Dispose();
        }

        /// <summary>
        /// The player's connection is cut and the game's clock passes the time a side may stay
        /// away: the player's battle ends, lost by disconnection, and its end is reported.
        /// </summary>
        [Fact]
        public void AConnectionLostPastTheTimeOutLosesTheBattle()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            RealTimeNetworkAgent agent = _screens.Player.Agent;

            Assert.True(_session.Server.Battles.Drop(_session.Player.ViewerId));
            Assert.True(_screens.RunUntil(() => !agent.IsOpen() && player.disconnectToLoseChecker.IsDisconnect()));
            Assert.False(player.IsBattleEnd);
            TimeUtil.SetServerTime(TimeUtil.GetTimeStamp(true) + 91);
            Assert.True(_screens.RunUntil(() => player.IsBattleEnd && player.GetCurrentPhase() is ResultPhase));
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.DisconnectLose, player.JudgeResultReceiveCode);
            Assert.Equal(BattleManagerBase.FINISH_TYPE.DISCONNECT, player.GetFinishTypeByStatus());
            Assert.False(player.IsPlayerWin);
            // the end is reported: the player has left the server's matching
            Assert.True(_screens.RunUntil(() => _session.Server.Matching.Find(_session.Player.ViewerId) == null));
            Assert.NotNull(_session.Server.Matching.Find(_session.Opponent.ViewerId));
        }
    

        /// <summary>
        /// The opponent's connection is cut: the player's keep-alive hears it is away and the
        /// player's screen says so, until the opponent's connection comes back by itself.
        /// </summary>
        [Fact]
        public void TheOpponentsLostConnectionIsShownUntilItIsBack()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            RealTimeNetworkAgent agent = _screens.Player.Agent;
            // the keep-alive goes every few seconds of the game's clock
            PlayerLoop.FixedStep = 0.25f;
            Assert.False(agent.IsOpponentDisconnected);

            Assert.True(_session.Server.Battles.Drop(_session.Opponent.ViewerId));
            Assert.True(_screens.RunUntil(() => agent.IsOpponentDisconnected && player.IsShowOpponentDisconnectPanel));
            Assert.False(player.IsBattleEnd);
            Assert.True(_screens.RunUntil(() => !agent.IsOpponentDisconnected && !player.IsShowOpponentDisconnectPanel));
            Assert.True(_screens.Opponent.Agent.IsOpen());
        }
    }
}
