using System;
using Wizard;
using Wizard.Battle.Phase;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>What a side still has to send when its battle ends and its connection closes.</summary>
    public sealed class BattleEndTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public BattleEndTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            _session.Dispose();
        }

        /// <summary>
        /// The player ends its turn and, before the acks of what that sent are back, retires: the
        /// turn end and the retire wait in the stock when the battle's end closes the player's
        /// connection, and still go out, so the opponent's screen sees the turn end, then the
        /// retire, and its battle ends won.
        /// </summary>
        [Fact]
        public void AMessageWaitingForAnAckWhenTheBattleEndsStillReachesTheOpponent()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            Assert.True(_screens.RunUntil(() => player.VfxMgr.IsEnd && _screens.Player.Agent.StockEmitCount == 0));

            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.TurnEndOperation(true));
            NetBattleScreens.Run(player);
            Assert.True(_screens.Player.Agent.StockEmitCount > 1);
            player.PlayRetire();
            Assert.False(_screens.Player.Agent.IsOpen());
            Assert.True(_screens.RunUntil(() => opponent.GetCurrentPhase() is ResultPhase));
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.RetireWin, opponent.JudgeResultReceiveCode);
            Assert.True(opponent.IsPlayerWin);
            Assert.Equal(new[] { "TurnEndActions", "TurnEnd", "Retire" }, _screens.Opponent.Played.GetRange(_screens.Opponent.Played.Count - 3, 3));
        }
    }
}
