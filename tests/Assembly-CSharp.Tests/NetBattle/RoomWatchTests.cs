using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room's battle watched, against the server stand-in: the room's owner (who lets friends
    /// watch) and its guest are connections of their own; the game enters the room as its watcher
    /// as the battle page's watch button does, and is told the room's players, their states, and,
    /// once their battle is on, the battle's messages as the node relays them.
    /// </summary>
    public sealed class RoomWatchTests
    {
        /// <summary>open_room/create_room as the room's create task sends it, friends let watch.</summary>
        private sealed class CreateWatchedRoomTask : BaseRoomBattleCreateRoomTask
        {
            public sealed class CreateRoomParam : BaseParam
            {
                public int battle_type;
                public int deck_format;
                public int can_friend_watch;
                public int deck_no;
            }

            public CreateWatchedRoomTask()
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = (int)NetworkDefine.ServerBattleType.Free, deck_format = Wizard.Data.FormatConvertApi(Format.Unlimited), can_friend_watch = 1, deck_no = 1 };
            }
        }

        [Fact]
        public void AWatcherOfTheRoomIsGivenItsBattlesMessagesAsTheNodeRelaysThem()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent ownerAgent = null;
                RealTimeNetworkAgent guestAgent = null;
                try
                {
                    var myPage = new MyPageTask();
                    myPage.SetParameter();
                    game.Session.ConnectOk(myPage);
                    // the owner makes a room its friends may watch and the guest enters it, each on its room's connection
                    GameServer.User owner = game.Session.Server.Users.SignUp("watched-owner", u => u.Name = "Owner");
                    GameServer.User guest = game.Session.Server.Users.SignUp("watched-guest", u => u.Name = "Guest");
                    game.Session.SignInAs(owner);
                    var create = new CreateWatchedRoomTask();
                    game.Session.ConnectOk(create);
                    string roomId = create.BattleID;
                    game.Session.SignInAs(guest);
                    var enter = new OpenRoomBattleEnterRoomTask();
                    enter.SetParameter(roomId);
                    game.Session.ConnectOk(enter);
                    game.Session.SignInAs(game.User);
                    // the node answers in real time: frames run at its pace
                    PlayerLoop.FixedStep = 0f;
                    ownerAgent = RoomConnection(owner, roomId, "RoomCreate");
                    guestAgent = RoomConnection(guest, roomId, "RoomEntry");

                    // the game enters the room by its id as its watcher: the room shows both players
                    UIManager ui = UIManager.GetInstance();
                    var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER,
                        new BattleParameter(NetworkDefine.ServerBattleType.Free, Format.Max, TwoPickFormat.None, RoomConnectController.BattleRule.None, false), roomId);
                    ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
                    game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
                    Assert.True(RoomBase.ConnectController.IsWatch);
                    Assert.Equal("Owner", RoomBase.ConnectController.OwnCtrl.Target.Name);
                    Assert.Equal(guest.ViewerId, RoomBase.ConnectController.OppoCtrl.Target.ViewerId);

                    // both players get ready and play the room's battle; the watcher sees each of them in it
                    foreach (RealTimeNetworkAgent side in new[] { ownerAgent, guestAgent })
                    {
                        side.EmitMsgPack("SetupComplete", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    }
                    Assert.True(PlayerLoop.RunUntil(() => RoomBase.ConnectController.OppoCtrl.Target.IsReady, 20f));
                    ownerAgent = BattleConnection(ownerAgent, owner, roomId);
                    guestAgent = BattleConnection(guestAgent, guest, roomId);
                    var own = (PlayerControllerForWatching)RoomBase.ConnectController.OwnCtrl;
                    var oppo = (PlayerControllerForWatching)RoomBase.ConnectController.OppoCtrl;
                    Assert.True(PlayerLoop.RunUntil(() => own.GetCurrentState() == (int)PlayerControllerForWatching.STATE.BATTLE
                        && oppo.GetCurrentState() == (int)PlayerControllerForWatching.STATE.BATTLE, 20f));
                    Assert.True(GameMgr.GetIns().IsWatchBattle);
                    Assert.Equal(guest.ViewerId, GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentUserID());

                    // the owner deals its hand: the watcher's watch of the battle is given it after the battle's start, its cards the owner's
                    ownerAgent.EmitMsgPack("Deal", RealTimeNetworkAgent.EmitCategory.battle, new Dictionary<string, object>
                    {
                        { "cards", new List<object> { new Dictionary<string, object> { { "idx", 1 }, { "cardId", 100 } } } },
                    }, null, false);
                    // the watcher's connection asks for the battle's watch (from the last seq it had) as the
                    // watcher's loop does once its battle is open; what the node relays, by its seq
                    RealTimeNetworkAgent watcher = RoomBase.ConnectController.NetworkAgent;
                    var relayed = new SortedDictionary<int, Dictionary<string, object>>();
                    watcher.OnReceivedEvent += received =>
                    {
                        object plays;
                        if (received["uri"].ToString() == "Watch" && received.TryGetValue("playlist", out plays))
                        {
                            foreach (Dictionary<string, object> play in ((List<object>)plays).Cast<Dictionary<string, object>>())
                            {
                                relayed[System.Convert.ToInt32(play["seq"])] = play;
                            }
                        }
                    };
                    // (asked again every while, from the last seq had, until the deal is relayed)
                    int frames = 0;
                    Assert.True(PlayerLoop.RunUntil(() =>
                    {
                        if (relayed.Count < 2 && frames++ % 30 == 0)
                        {
                            watcher.EmitMsgPack("Watch", RealTimeNetworkAgent.EmitCategory.watch, new Dictionary<string, object> { { "wSeq", relayed.Count } }, null, false);
                        }
                        return relayed.Count >= 2;
                    }, 20f));
                    List<Dictionary<string, object>> playlist = relayed.Values.ToList();
                    Assert.Equal(new[] { "1 BattleStart", "2 Deal" }, playlist.Take(2).Select(p => p["seq"] + " " + p["uri"]));
                    var dealt = (Dictionary<string, object>)((List<object>)playlist[1]["cards"])[0];
                    Assert.Equal(owner.ViewerId.ToString(), dealt["vid"].ToString());
                    Assert.Equal("100", dealt["cardId"].ToString());
                }
                finally
                {
                    foreach (RealTimeNetworkAgent side in new[] { ownerAgent, guestAgent })
                    {
                        if (side != null)
                        {
                            side.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
                        }
                    }
                    RoomBase.OnSoftwareReset();
                    ToolboxGame.DestroyNetworkAgent();
                    RealTimeNetworkAgent.FinishTaskBase = null;
                    GameMgr.GetIns().DestroyBattleManagements();
                    GameMgr.GetIns().SetNetworkUserInfoData(null);
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                    GameMgr.GetIns().IsAdmin = false;
                    GameMgr.GetIns().HasAuthAdmin = false;
                }
            }
        }

        /// <summary>A player's connection to the room's node: open, then its room message (made or entered).</summary>
        private static RealTimeNetworkAgent RoomConnection(GameServer.User user, string roomId, string uri)
        {
            RealTimeNetworkAgent agent = new GameObject("Agent" + user.ViewerId).AddComponent<RealTimeNetworkAgent>();
            agent.Connect(user.ViewerId, roomId, () => { });
            Assert.True(PlayerLoop.RunUntil(() => agent.IsOpen(), 20f));
            agent.EmitMsgPack(uri, RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
            return agent;
        }

        /// <summary>A player's side of the room's battle: the room's connection left for one of the battle, which joins it and has loaded.</summary>
        private static RealTimeNetworkAgent BattleConnection(RealTimeNetworkAgent room, GameServer.User user, string roomId)
        {
            room.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
            RealTimeNetworkAgent agent = new GameObject("Battle" + user.ViewerId).AddComponent<RealTimeNetworkAgent>();
            agent.Connect(user.ViewerId, roomId, () => { });
            Assert.True(PlayerLoop.RunUntil(() => agent.IsOpen(), 20f));
            agent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitRoomBattle);
            agent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.Loaded);
            return agent;
        }
    }
}
