using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Phase;
using Wizard.Replay;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>The replay's own buttons while it plays.</summary>
    public sealed class ReplayControlTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public ReplayControlTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            Time.timeScale = 1f;
            Wizard.Data.ReplayInfo = new ReplayInfo();
            _session.Dispose();
        }

        /// <summary>
        /// A kept battle played back and paused on its pause button once its first turn is shown:
        /// no more of its messages reach the battle while it stays paused; the same button again
        /// lets the feed go on to the recorded end.
        /// </summary>
        [Fact]
        public void PauseHoldsTheReplaysFeedUntilTappedAgain()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => _screens.Opponent.Mgr.BattlePlayer.IsSelfTurn));
            // both sides' finishes answered too: an answer sets the game's session id, and the
            // opponent's, taken later, would leave the opponent's for the player's requests below
            FinishTaskBase[] finishes = { _screens.Player.FinishTask, _screens.Opponent.FinishTask };
            player.PlayRetire();
            Assert.True(_screens.RunUntil(() => _session.Server.Matching.Find(_session.Player.ViewerId) == null && _session.Server.Matching.Find(_session.Opponent.ViewerId) == null
                && finishes.All(f => f.ResponseData != null)));
            ToolboxGame.DestroyNetworkAgent();
            GameMgr.GetIns().DestroyBattleManagements();
            ReplayInfoTask list = new ReplayInfoTask();
            list.SetParameter();
            _session.ConnectOk(list);
            ReplayInfoItem item = Assert.Single(Wizard.Data.ReplayInfo.Items);
            ReplayDetailTask detail = new ReplayDetailTask();
            detail.SetParameter(_session.Player.ViewerId, item.battle_id);
            _session.ConnectOk(detail);
            _session.LoadUserData();

            ReplayController.StartPlayReplay(item, UIManager.ViewScene.MyPage);
            NetworkReplayBattleMgr replay = null;
            Assert.True(PlayerLoop.RunUntil(() => (replay = BattleManagerBase.GetIns() as NetworkReplayBattleMgr) != null && replay.ReplayController != null
                && replay.ReplayController._replayDataHandler != null && replay.BattlePlayer.Turn >= 1, 30f));
            EventDelegate.Execute(replay.StopReplayBtn.onClick);
            Assert.True(replay.isStopReplay);
            int heldAt = replay.ReplayController._replayDataHandler.stockReceiveMessageMgr.SequenceAlreadyNumber;
            PlayerLoop.RunFor(3f);
            Assert.Equal(heldAt, replay.ReplayController._replayDataHandler.stockReceiveMessageMgr.SequenceAlreadyNumber);
            Assert.False(replay.GetCurrentPhase() is ResultPhase);

            EventDelegate.Execute(replay.StopReplayBtn.onClick);
            Assert.False(replay.isStopReplay);
            Assert.True(PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() == replay && replay.GetCurrentPhase() is ResultPhase, 30f));
            Assert.True(replay.ReplayController._replayDataHandler.stockReceiveMessageMgr.SequenceAlreadyNumber > heldAt);
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.RetireLose, replay.JudgeResultReceiveCode);
        }
    }
}
