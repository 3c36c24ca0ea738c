using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room of several decks watched, against the server stand-in: the room's owner (best of
    /// three, friends let watch) and its guest are connections of their own and register their
    /// decks; the game enters the room as its watcher and is told the decks each registered.
    /// </summary>
    public sealed class RoomWatchDecksTests
    {
        /// <summary>open_room/create_room as the room's create task sends it: best of three, friends let watch.</summary>
        private sealed class CreateWatchedRoomOfRuleTask : BaseRoomBattleCreateRoomTask
        {
            public sealed class CreateRoomParam : BaseParam
            {
                public int battle_type;
                public int deck_format;
                public int battle_rule;
                public int can_friend_watch;
            }

            public CreateWatchedRoomOfRuleTask()
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = (int)NetworkDefine.ServerBattleType.Free, deck_format = Wizard.Data.FormatConvertApi(Format.Unlimited),
                    battle_rule = (int)RoomConnectController.BattleRule.Bo3, can_friend_watch = 1 };
            }
        }

        [Fact]
        public void AWatcherOfARoomOfSeveralDecksIsToldEachPlayersDecks()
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
                    GameServer.User owner = game.Session.Server.Users.SignUp("decks-owner", u => u.Name = "Owner");
                    GameServer.User guest = game.Session.Server.Users.SignUp("decks-guest", u => u.Name = "Guest");
                    game.Session.SignInAs(owner);
                    var create = new CreateWatchedRoomOfRuleTask();
                    game.Session.ConnectOk(create);
                    string roomId = create.BattleID;
                    game.Session.SignInAs(guest);
                    var enter = new OpenRoomBattleEnterRoomTask();
                    enter.SetParameter(roomId);
                    game.Session.ConnectOk(enter);
                    game.Session.SignInAs(game.User);
                    PlayerLoop.FixedStep = 0f;
                    ownerAgent = RoomConnection(owner, roomId, "RoomCreate");
                    guestAgent = RoomConnection(guest, roomId, "RoomEntry");
                    // the owner registers its two decks (forest, sword) before the watcher comes: the watch's start tells them
                    DeckEntry(ownerAgent, roomId, 1, 2);

                    UIManager ui = UIManager.GetInstance();
                    var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER,
                        new BattleParameter(NetworkDefine.ServerBattleType.Free, Format.Max, TwoPickFormat.None, RoomConnectController.BattleRule.None, false), roomId);
                    ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
                    game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
                    // (the room's past results, none yet, were asked for before it showed)
                    RoomConnectController room = RoomBase.ConnectController;
                    Assert.True(room.IsMultiDeckRule);
                    Assert.Equal(0, room.OwnCtrl.Target.MultiDeckWinClassCount);
                    Assert.True(PlayerLoop.RunUntil(() => room.OwnCtrl.Target.DeckList != null, 20f));
                    Assert.Equal(new[] { 1, 2 }, room.OwnCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
                    Assert.Null(room.OppoCtrl.Target.DeckList);

                    // the guest registers its own (rune, dragon): the watcher is told both players' as the room plays it
                    DeckEntry(guestAgent, roomId, 3, 4);
                    Assert.True(PlayerLoop.RunUntil(() => room.OppoCtrl.Target.DeckList != null, 20f));
                    Assert.Equal(new[] { 3, 4 }, room.OppoCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
                    Assert.Equal(new[] { 1, 2 }, room.OwnCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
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
                    GameMgr.GetIns().SetNetworkUserInfoData(null);
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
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

        /// <summary>A player's decks registered in the room (DeckEntry), each of the class given, as the room's deck set button sends them.</summary>
        private static void DeckEntry(RealTimeNetworkAgent agent, string roomId, params int[] classes)
        {
            var decks = classes.Select(c => (object)new Dictionary<string, object> { { "classId", c }, { "charaId", c }, { "sleeveId", 0 } }).ToList();
            agent.EmitMsgPack("DeckEntry", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId }, { "deckList", decks } });
        }
    }
}
