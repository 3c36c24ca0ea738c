using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Phase;
using Wizard.Replay;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>The replays: a network battle the node server kept, listed and played back.</summary>
    public sealed class ReplayTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public ReplayTests()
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
        /// A free match the player gives up after its first turn: once both sides reported its end,
        /// the player's replays list it (lost, against the opponent), its detail holds both sides'
        /// messages in the order they were played, and the replay plays them in a battle of its own
        /// to the recorded end.
        /// </summary>
        [Fact]
        public void AFinishedNetworkBattleIsListedAndPlayedBack()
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
            Assert.Equal(long.Parse(_screens.BattleId), item.battle_id);
            Assert.Equal("Opponent", item.opponent_name);
            Assert.False(item.is_win);

            ReplayDetailTask detail = new ReplayDetailTask();
            detail.SetParameter(_session.Player.ViewerId, item.battle_id);
            _session.ConnectOk(detail);
            ReplayDetailInfo replay = Wizard.Data.ReplayBattleInfo;
            Assert.Equal(_session.Player.ViewerId, replay.viewer_id);
            Assert.Equal(_session.Player.ViewerId, replay.first_turn);
            List<object> plays = (List<object>)replay.play_list["playlist"];
            List<string> uris = plays.Cast<Dictionary<string, object>>().Select(p => p["vid"] + " " + p["uri"]).ToList();
            Assert.Equal(_session.Player.ViewerId + " TurnStart", uris.First(u => u.EndsWith("TurnStart")));
            Assert.Contains(_session.Player.ViewerId + " Retire", uris);

            // the battle's start screen shows both players' honours
            _session.LoadUserData();
            ReplayController.StartPlayReplay(item, UIManager.ViewScene.MyPage);
            Assert.True(PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() is NetworkReplayBattleMgr && BattleManagerBase.GetIns().GetCurrentPhase() is ResultPhase, 30f));
            BattleManagerBase played = BattleManagerBase.GetIns();
            Assert.Equal(1, played.BattlePlayer.Turn);
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.RetireLose, ((NetworkBattleManagerBase)played).JudgeResultReceiveCode);
        }
    }
}
