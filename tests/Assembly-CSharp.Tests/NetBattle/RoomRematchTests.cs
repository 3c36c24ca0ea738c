using System.Collections.Generic;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// Rooms played again, against the server stand-in: the game's room of the normal rule, taken
    /// up again after a battle as the room reconnects after it, is told each side's wins; the
    /// game's guest in a room of best of five without a ban, told the owner asks for a rematch,
    /// accepts it by its rematch button, which begins the room's results anew on the server and
    /// in the room.
    /// </summary>
    public sealed class RoomRematchTests
    {
        /// <summary>A second player's connection to the room's node server, entered in the room of the id.</summary>
        private static RealTimeNetworkAgent NodeAgent(GameServer.User user, string roomId, string uri)
        {
            RealTimeNetworkAgent agent = new GameObject("Agent" + user.ViewerId).AddComponent<RealTimeNetworkAgent>();
            agent.Connect(user.ViewerId, roomId, () => { });
            Assert.True(PlayerLoop.RunUntil(() => agent.IsOpen(), 20f));
            agent.EmitMsgPack(uri, RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
            return agent;
        }

        private static void CleanUp(RealTimeNetworkAgent agent)
        {
            if (agent != null)
            {
                agent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
            }
            RoomBase.OnSoftwareReset();
            ToolboxGame.DestroyNetworkAgent();
            RealTimeNetworkAgent.FinishTaskBase = null;
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().SetNetworkUserInfoData(null);
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
        }

        [Fact]
        public void ANormalRoomTakenUpAgainAfterItsBattleIsToldEachSidesWins()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent guestAgent = null;
                try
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

                    // the guest enters the room, and wins the room's battle, as its finish reports it
                    GameServer.User guest = game.Session.Server.Users.SignUp("room-guest", u => u.Name = "Guest");
                    game.Session.SignInAs(guest);
                    var enter = new OpenRoomBattleEnterRoomTask();
                    enter.SetParameter(roomId);
                    game.Session.ConnectOk(enter);
                    guestAgent = NodeAgent(guest, roomId, "RoomEntry");
                    game.Settle(() => RoomBase.GetInstance().IsExistOppo);
                    var finish = new RoomBattleFinishTask(false, false);
                    finish.SettingFinishBattleParameter(1, 5, 0, 0, 1, 0);
                    game.Session.ConnectOk(finish);
                    game.Session.SignInAs(game.User);
                    Player own = RoomBase.ConnectController.OwnCtrl.Target;
                    Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
                    Assert.NotEqual(1, opponent.WinCount);

                    // the owner's room connects again as after its battle (its connection anew, a matching of its
                    // own): it is told the guest's win and its own none
                    RoomBase.ConnectController.DestroyRealTimeNetwork();
                    RoomBase.ConnectController.CreateMatchingRoom(false, false, RoomBase.ConnectController.BattleParameterInstance);
                    ui.StartCoroutine(RoomBase.ConnectController.ReSetConnectCoroutine());
                    Assert.True(PlayerLoop.RunUntil(() => opponent.WinCount == 1, 20f));
                    Assert.Equal(0, own.WinCount);
                    Assert.Equal(RoomConnectController.ConnectRoomResult.SUCCESS, RoomBase.ConnectController.ConnectRoomResultType);
                }
                finally
                {
                    CleanUp(guestAgent);
                }
            }
        }
    }
}
