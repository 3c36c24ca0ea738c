using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room's guest gone, against the server stand-in: the owner's room is the game's (made as
    /// the battle page makes it), the guest a second connection that enters it and is then closed
    /// for good; the node's keep-alive tells the owner the guest timed out, and the owner's room
    /// removes it and stays open.
    /// </summary>
    public sealed class RoomDisconnectTests
    {
        [Fact]
        public void TheOwnersRoomToldItsGuestTimedOutRemovesItAndStays()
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

                    // the guest enters the room by its id, on the server and on the room's connection
                    GameServer.User guest = game.Session.Server.Users.SignUp("room-guest", u => u.Name = "Guest");
                    game.Session.SignInAs(guest);
                    var enter = new OpenRoomBattleEnterRoomTask();
                    enter.SetParameter(roomId);
                    game.Session.ConnectOk(enter);
                    game.Session.SignInAs(game.User);
                    guestAgent = new GameObject("GuestAgent").AddComponent<RealTimeNetworkAgent>();
                    guestAgent.Connect(guest.ViewerId, roomId, () => { });
                    Assert.True(PlayerLoop.RunUntil(() => guestAgent.IsOpen(), 20f));
                    guestAgent.EmitMsgPack("RoomEntry", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    game.Settle(() => RoomBase.GetInstance().IsExistOppo);

                    // the guest's connection is gone for good; the node counts it timed out at once,
                    // and the owner's keep-alive (every few seconds of the game's clock) hears it
                    GameServer.NodeBattles.RoomTimeOutAfter = TimeSpan.Zero;
                    guestAgent.SocketManager.Close();
                    PlayerLoop.FixedStep = 0.25f;
                    Assert.True(PlayerLoop.RunUntil(() => !RoomBase.GetInstance().IsExistOppo && ui.NowOpenDialog != null, 20f));

                    // the guest is removed (its force kick) and the owner told; the room stays, the owner in it
                    Assert.True(RoomBase.GetInstance().RoomConnectChecker.IsOpponentTimeout);
                    Assert.Equal(UIManager.ViewScene.Room, ui.GetCurrentScene());
                    Assert.Equal(roomId, RoomBase.ConnectController.RoomID);
                    Assert.False(RoomBase.ConnectController.OppoCtrl.Target.IsValid);
                    Assert.Null(game.Session.Server.Matching.Find(guest.ViewerId));
                    Assert.True(game.Session.Server.Matching.Find(game.User.ViewerId).IsOwner);
                }
                finally
                {
                    GameServer.NodeBattles.RoomTimeOutAfter = GameServer.NodeBattles.OfflineAfter;
                    PlayerLoop.FixedStep = 0f;
                    if (guestAgent != null)
                    {
                        guestAgent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
                    }
                    RoomBase.OnSoftwareReset();
                    ToolboxGame.DestroyNetworkAgent();
                    GameMgr.GetIns().SetNetworkUserInfoData(null);
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                }
            }
        }
    }
}
