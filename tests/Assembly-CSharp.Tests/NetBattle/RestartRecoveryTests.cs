using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Recovery;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A network battle cut off on one side by the program's end, taken up again at the next start.</summary>
    public sealed class RestartRecoveryTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public RestartRecoveryTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            RecoveryRecordManagerBase.DeleteRecoveryFile();
            UIManager.GetInstance().isBattleRecovery = false;
            _session.Dispose();
        }

        /// <summary>
        /// The player's program ends in its second turn (its connection and its battle gone); the
        /// opponent plays on. At the next start the load tells of the battle, the title's recovery
        /// brings its record (battle/get_recovery_params) and its last step makes the battle again
        /// (NextSceneSwitcher): the battle the node played so far is played again, the player's
        /// second turn with the same hand, and the player's turn end starts the opponent's turn.
        /// </summary>
        [Fact]
        public void ABattleCutOffIsResumedIntoTheBattleTheOpponentStillPlays()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase cut = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            cut.VfxMgr.RegisterSequentialVfx(cut.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => opponent.BattlePlayer.IsSelfTurn && opponent.VfxMgr.IsEnd && !opponent.IsEchoWait()));
            _screens.OpponentEndsItsTurn();
            Assert.True(_screens.RunUntil(() => cut.BattlePlayer.IsSelfTurn && cut.BattlePlayer.Turn == 2 && cut.VfxMgr.IsEnd && !cut.IsEchoWait()));
            var hand = cut.BattlePlayer.HandCardList.Select(c => c.Index).ToList();

            // the program ends
            Assert.True(_session.Server.Battles.Drop(_session.Player.ViewerId));
            ToolboxGame.DestroyNetworkAgent();
            GameMgr.GetIns().DestroyBattleManagements();
            // the next start: the load, the title's recovery and its last step
            _session.LoadUserData();
            Assert.Equal(1, Wizard.Data.Load.data.BattleRecoveryStatus);
            RecoveryTask recovery = new RecoveryTask();
            recovery.SetParameter();
            _session.ConnectOk(recovery);
            UIManager.GetInstance().isBattleRecovery = true;
            new Wizard.Title.NextSceneSwitcher(null, null, null).Initialize();
            NetworkBattleManagerBase resumed = null;
            Assert.True(PlayerLoop.RunUntil(() => (resumed = BattleManagerBase.GetIns() as NetworkBattleManagerBase) != null && resumed != cut && !resumed.IsRecovery
                && resumed.BattlePlayer.IsSelfTurn && resumed.VfxMgr.IsEnd, 30f));
            Assert.Equal(DataMgr.BattleType.FreeBattle, GameMgr.GetIns().GetDataMgr().m_BattleType);
            Assert.Equal(2, resumed.BattlePlayer.Turn);
            Assert.Equal(hand, resumed.BattlePlayer.HandCardList.Select(c => c.Index).ToList());

            _screens.Player.Agent = ToolboxGame.RealTimeNetworkAgent;
            _screens.Player.Mgr = resumed;
            resumed.VfxMgr.RegisterSequentialVfx(resumed.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => opponent.BattlePlayer.IsSelfTurn && opponent.BattlePlayer.Turn == 2));
        }
    }
}
