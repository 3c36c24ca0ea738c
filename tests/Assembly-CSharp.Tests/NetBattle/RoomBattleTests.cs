using System.Collections.Generic;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room's battle begun as the room begins it, against the server stand-in: the owner's room
    /// is the game's (made as the battle page makes it), the guest a second connection that enters
    /// it and gets ready; the owner's ready button makes both ready, the room's matching answers
    /// the battle as waiting to begin, and the room's battle pairs the two.
    /// </summary>
    public sealed class RoomBattleTests
    {
        [Fact]
        public void BothPlayersReadyStartTheRoomsBattle()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent guestAgent = null;
                try
                {
                    GameServer.User guest;
                    string roomId = OwnersRoomWithGuest(game, "room-guest", ref guestAgent, out guest);

                    // the guest, entered, is ready
                    guestAgent.EmitMsgPack("SetupComplete", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    Assert.True(PlayerLoop.RunUntil(() => RoomBase.ConnectController.OppoCtrl.Target.IsReady, 20f));
                    Assert.False(RoomBase.GetInstance().IsRoomReadyComplete);

                    // the owner's ready button: both ready, the room is ready and its matching asks the server
                    RoomBase.GetInstance().OnBtnReady(null);
                    Assert.True(PlayerLoop.RunUntil(() => ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.Connect, 20f));
                    Assert.True(RoomBase.ConnectController.OwnCtrl.Target.IsReady);
                    Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED_OWNER, Wizard.Data.RoomBattleMatching.data.matching_state);
                    Assert.Equal((int)Matching_Room.GAME_STATE.WAIT, Wizard.Data.RoomBattleMatching.data.battle_state);

                    // the guest's side of the room's battle joins it: both are paired, the owner's battle loads
                    guestAgent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitRoomBattle);
                    Assert.True(PlayerLoop.RunUntil(() => ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.StartLoad, 20f));
                    Assert.Equal(guest.ViewerId, GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentUserID());
                    // the battle is one of its own, not the room's id
                    Assert.NotEqual(roomId, ToolboxGame.RealTimeNetworkAgent.GetBattleId().ToString());
                }
                finally
                {
                    RoomRematchTests.CleanUp(guestAgent);
                }
            }
        }

        [Fact]
        public void TheRoomsTurnOrderSetToTheOwnersFirstGoesBackToRandom()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent guestAgent = null;
                try
                {
                    GameServer.User guest;
                    string roomId = OwnersRoomWithGuest(game, "room-turn-guest", ref guestAgent, out guest);

                    // the turn order the room is told: the owner first, then random again
                    foreach (RoomConnectController.FirstTurn turn in new[] { RoomConnectController.FirstTurn.OWNER_FIRST_TURN, RoomConnectController.FirstTurn.RANDOM })
                    {
                        guestAgent.EmitMsgPack("TurnSelect", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId }, { "turnSelect", (int)turn } });
                        Assert.True(PlayerLoop.RunUntil(() => RoomBase.ConnectController.FirstTurnType == turn, 20f));
                    }
                }
                finally
                {
                    RoomRematchTests.CleanUp(guestAgent);
                }
            }
        }

        /// <summary>
        /// The owner's room made as the battle page makes it, and the guest entered in it by its id,
        /// on the server and on the room's connection (its agent set as soon as it is made); the room's id.
        /// </summary>
        private static string OwnersRoomWithGuest(GameAtMyPage game, string guestUdid, ref RealTimeNetworkAgent guestAgent, out GameServer.User guest)
        {
            var myPage = new MyPageTask();
            myPage.SetParameter();
            game.Session.ConnectOk(myPage);
            UIManager ui = UIManager.GetInstance();
            var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, new RoomRuleSetting().BattleParameterInstance);
            // the room's node connection answers in real time: frames run at its pace
            PlayerLoop.FixedStep = 0f;
            ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
            game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
            string roomId = RoomBase.ConnectController.RoomID;

            guest = game.Session.Server.Users.SignUp(guestUdid, u => u.Name = "Guest");
            game.Session.SignInAs(guest);
            var enter = new OpenRoomBattleEnterRoomTask();
            enter.SetParameter(roomId);
            game.Session.ConnectOk(enter);
            game.Session.SignInAs(game.User);
            RealTimeNetworkAgent agent = guestAgent = new GameObject("GuestAgent").AddComponent<RealTimeNetworkAgent>();
            agent.Connect(guest.ViewerId, roomId, () => { });
            Assert.True(PlayerLoop.RunUntil(() => agent.IsOpen(), 20f));
            agent.EmitMsgPack("RoomEntry", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
            game.Settle(() => RoomBase.GetInstance().IsExistOppo);
            return roomId;
        }
    }
}
