using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>The free battle's matching of the game (Matching_Free) against the server stand-in.</summary>
    public sealed class MatchingTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();

        public void Dispose()
        {
            Cute.TimeUtil.SetServerTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            _session.Dispose();
        }

        /// <summary>
        /// The opponent waits in the queue; the player's matching finds it, connects to the node
        /// server and asks for the battle; the opponent joins the battle it was given on its own
        /// connection. Both are told the other, and the player's battle opens against the
        /// opponent's deck.
        /// </summary>
        [Fact]
        public void TwoPlayersOfTheFreeBattleArePairedIntoOneBattle()
        {
            Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_WAITING, _session.DoMatching(_session.Opponent, 1).matchingState);
            LoadTask load = new LoadTask();
            load.SetParameter();
            _session.ConnectOk(load);

            // the matching screen runs the matching each frame
            Matching_Free matching = new Matching_Free();
            matching.FirstSetting(NetBattleSession.CLASS_ID, 1, false);
            Func<Func<bool>, bool> run = until => PlayerLoop.RunUntil(() => { matching.UpdateOffLineMatching(); return until(); }, 20f);
            Assert.True(run(() => ToolboxGame.RealTimeNetworkAgent != null && ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.Connect));
            RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
            Assert.True(agent.IsInitNetworkSuccess());

            string battleId = _session.DoMatching(_session.Opponent, 0).battleId;
            List<Dictionary<string, object>> received = new List<Dictionary<string, object>>();
            RealTimeNetworkAgent opponent = new GameObject("Opponent").AddComponent<RealTimeNetworkAgent>();
            opponent.OnReceivedEvent = m => received.Add(m);
            opponent.Connect(_session.Opponent.ViewerId, battleId, () => { });
            Assert.True(run(() => opponent.IsOpen()));
            BattleManagerBase before = BattleManagerBase.GetIns();
            opponent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitBattle);
            Assert.True(run(() => received.Count > 0 && BattleManagerBase.GetIns() != before));

            Assert.Equal("Matched", received[0]["uri"]);
            Assert.Equal(battleId, received[0]["bid"]);
            Assert.Equal((long)_session.Player.ViewerId, ((Dictionary<string, object>)received[0]["oppoInfo"])["viewerId"]);
            Assert.Equal(battleId, agent.GetBattleId().ToString());
            Assert.Equal(RealTimeNetworkAgent.MatchingStatus.StartLoad, agent.CurrentMatchingStatus);
            NetworkUserInfoData info = GameMgr.GetIns().GetNetworkUserInfoData();
            Assert.Equal(_session.Opponent.ViewerId, info.GetOpponentUserID());
            Assert.Equal("Opponent", info.GetOpponentName());
            Assert.True(matching.GetMatchingDataReady());
            Assert.Equal(Enumerable.Repeat(NetBattleSession.FIGHTER_ID, NetBattleSession.DECK_SIZE), GameMgr.GetIns().GetDataMgr().GetCurrentEnemyDeckData());
            Assert.Equal(UIManager.ViewScene.Battle, UIManager.GetInstance().GetCurrentScene());
            Assert.IsType<NetworkStandardBattleMgr>(BattleManagerBase.GetIns());
        }
    

        /// <summary>
        /// No opponent comes: the matching asks again and again until the time the server gave
        /// it runs out (by the game's clock), then stops and offers to try again.
        /// </summary>
        [Fact]
        public void AMatchingNobodyAnswersTimesOutAndOffersARetry()
        {
            Matching_Free matching = new Matching_Free();
            matching.FirstSetting(NetBattleSession.CLASS_ID, 1, false);
            Func<Func<bool>, bool> run = until => PlayerLoop.RunUntil(() => { matching.UpdateOffLineMatching(); return until(); }, 20f);
            Assert.True(run(() => Wizard.Data.DoMatchingDetail != null && Wizard.Data.DoMatchingDetail.data != null && Wizard.Data.DoMatchingDetail.data.matchingState == (int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_WAITING));
            Assert.Equal(GameServer.Matchmaking.TIMEOUT_PERIOD, Wizard.Data.DoMatchingDetail.data.timeoutPeriod);
            PlayerLoop.RunFor(0.2f);
            Assert.False(UIManager.GetInstance().isOpenDialog());

            // the clock stays past the time-out, though each answer to the matching's retries sets it back
            long late = Cute.TimeUtil.GetTimeStamp(true) + GameServer.Matchmaking.TIMEOUT_PERIOD + 1;
            Assert.True(run(() => { Cute.TimeUtil.SetServerTime(late); return UIManager.GetInstance().isOpenDialog(); }));
            Assert.Null(matching.CoroutineMonoBehaviour);
            Assert.Equal("Battle_0412", UnityEngine.Object.FindObjectOfType<DialogBase>().GetTitleLabelStr());
        }
    }
}
