using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// Rooms of several decks, and of take two, watched against the server stand-in: the room's
    /// owner (friends let watch) and its guest are connections of their own and register their
    /// decks (or draft them); the game enters the room as its watcher and is told what each did.
    /// </summary>
    public sealed class RoomWatchDecksTests
    {
        /// <summary>open_room/create_room as the room's create task sends it, friends let watch: a battle type and rule of its own.</summary>
        private sealed class CreateWatchedRoomTask : BaseRoomBattleCreateRoomTask
        {
            public sealed class CreateRoomParam : BaseParam
            {
                public int battle_type;
                public int deck_format;
                public int battle_rule;
                public int can_friend_watch;
            }

            public CreateWatchedRoomTask(NetworkDefine.ServerBattleType battleType, Format format, RoomConnectController.BattleRule rule)
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = (int)battleType, deck_format = Wizard.Data.FormatConvertApi(format), battle_rule = (int)rule, can_friend_watch = 1 };
            }
        }

        [Fact]
        public void AWatcherOfARoomOfSeveralDecksIsToldEachPlayersDecks()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent[] sides = null;
                try
                {
                    string roomId;
                    sides = RoomOfTwo(game, new CreateWatchedRoomTask(NetworkDefine.ServerBattleType.Free, Format.Unlimited, RoomConnectController.BattleRule.Bo3), out roomId);
                    // the owner registers its two decks (forest, sword) before the watcher comes: the watch's start tells them
                    Emit(sides[0], roomId, "DeckEntry", "deckList", new[] { 1, 2 }.Select(c => (object)new Dictionary<string, object> { { "classId", c }, { "charaId", c }, { "sleeveId", 0 } }).ToList());

                    // (the room's past results, none yet, are asked for before it shows)
                    RoomConnectController room = Watch(game, roomId);
                    Assert.True(room.IsMultiDeckRule);
                    Assert.Equal(0, room.OwnCtrl.Target.MultiDeckWinClassCount);
                    Assert.True(PlayerLoop.RunUntil(() => room.OwnCtrl.Target.DeckList != null, 20f));
                    Assert.Equal(new[] { 1, 2 }, room.OwnCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
                    Assert.Null(room.OppoCtrl.Target.DeckList);

                    // the guest registers its own (rune, dragon): the watcher is told both players' as the room plays it
                    Emit(sides[1], roomId, "DeckEntry", "deckList", new[] { 3, 4 }.Select(c => (object)new Dictionary<string, object> { { "classId", c }, { "charaId", c }, { "sleeveId", 0 } }).ToList());
                    Assert.True(PlayerLoop.RunUntil(() => room.OppoCtrl.Target.DeckList != null, 20f));
                    Assert.Equal(new[] { 3, 4 }, room.OppoCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
                    Assert.Equal(new[] { 1, 2 }, room.OwnCtrl.Target.DeckList.Select(d => d.GetDeckClassID()));
                }
                finally
                {
                    Leave(sides);
                }
            }
        }

        [Fact]
        public void AWatcherOfATakeTwoRoomIsToldTheOwnersDraftAndTheGuestsPicks()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent[] sides = null;
                try
                {
                    string roomId;
                    sides = RoomOfTwo(game, new CreateWatchedRoomTask(NetworkDefine.ServerBattleType.RoomTwoPick, Format.TwoPick, RoomConnectController.BattleRule.Bo1), out roomId);
                    RoomConnectController room = Watch(game, roomId);
                    Assert.True(room.IsTwoPick);

                    // the owner's draft: its class (rune) of those offered, then the left pair of its first pick, as its room sends them
                    Emit(sides[0], roomId, "SelectClass", "class_info", new Dictionary<string, object> { { "selected_class_id", 3 }, { "selected_chara_id", 3 } },
                        "candidate_card_list", Pairs(101, 102, 103, 104));
                    Emit(sides[0], roomId, "SelectCardSet", "deck_info", new Dictionary<string, object> { { "classId", 3 }, { "skinId", 3 }, { "cardIds", new List<object> { 101, 102 } } },
                        "candidate_card_list", Pairs(105, 106, 107, 108), "deckNumber", 2);
                    // the guest tells its cards picked alone
                    Emit(sides[1], roomId, "SelectCardSet", "deckNumber", 2);

                    var own = (PlayerControllerForWatching)room.OwnCtrl;
                    Assert.True(PlayerLoop.RunUntil(() => own.TwoPickData.Deck != null && own.TwoPickData.Deck.cardIds.Length == 2 && room.OppoCtrl.Target.DeckCreateNumber == 2, 20f));
                    Assert.Equal(3, own.TwoPickData.SelectedClassId);
                    // each pair named by the pick it was offered for: the first pick's pairs, the second's
                    Assert.Equal(new[] { 101, 102 }, own.TwoPickData.CandidateCardIds[0, 0]);
                    Assert.Equal(new[] { 105, 106 }, own.TwoPickData.CandidateCardIds[1, 0]);
                    Assert.Equal(TwoPickCardSelectBase.PICK_SIDE.LEFT, own.GetTwoPickSelectSide(0));
                }
                finally
                {
                    Leave(sides);
                    Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
                    Wizard.Data.TwoPickInfo = null;
                }
            }
        }

        /// <summary>The owner makes the room and the guest enters it, each on its room's connection (the owner's first).</summary>
        private static RealTimeNetworkAgent[] RoomOfTwo(GameAtMyPage game, CreateWatchedRoomTask create, out string roomId)
        {
            var myPage = new MyPageTask();
            myPage.SetParameter();
            game.Session.ConnectOk(myPage);
            GameServer.User owner = game.Session.Server.Users.SignUp("decks-owner", u => u.Name = "Owner");
            GameServer.User guest = game.Session.Server.Users.SignUp("decks-guest", u => u.Name = "Guest");
            game.Session.SignInAs(owner);
            game.Session.ConnectOk(create);
            roomId = create.BattleID;
            game.Session.SignInAs(guest);
            var enter = new OpenRoomBattleEnterRoomTask();
            enter.SetParameter(roomId);
            game.Session.ConnectOk(enter);
            game.Session.SignInAs(game.User);
            PlayerLoop.FixedStep = 0f;
            return new[] { RoomConnection(owner, roomId, "RoomCreate"), RoomConnection(guest, roomId, "RoomEntry") };
        }

        /// <summary>The game enters the room by its id as its watcher, as the battle page's watch button does; the room shown.</summary>
        private static RoomConnectController Watch(GameAtMyPage game, string roomId)
        {
            UIManager ui = UIManager.GetInstance();
            var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER,
                new BattleParameter(NetworkDefine.ServerBattleType.Free, Format.Max, TwoPickFormat.None, RoomConnectController.BattleRule.None, false), roomId);
            ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
            game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
            Assert.True(RoomBase.ConnectController.IsWatch);
            return RoomBase.ConnectController;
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

        /// <summary>A room message of a player, its keys and values given in turn.</summary>
        private static void Emit(RealTimeNetworkAgent agent, string roomId, string uri, params object[] keysAndValues)
        {
            var data = new Dictionary<string, object> { { "battleId", roomId } };
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                data[(string)keysAndValues[i]] = keysAndValues[i + 1];
            }
            agent.EmitMsgPack(uri, RealTimeNetworkAgent.EmitCategory.room, data);
        }

        /// <summary>A pick's two pairs of candidates as the draft's owner sends them (the left pair first).</summary>
        private static List<object> Pairs(int left1, int left2, int right1, int right2)
        {
            return new List<object>
            {
                new Dictionary<string, object> { { "id", 1 }, { "cardId1", left1 }, { "cardId2", left2 } },
                new Dictionary<string, object> { { "id", 2 }, { "cardId1", right1 }, { "cardId2", right2 } },
            };
        }

        private static void Leave(RealTimeNetworkAgent[] sides)
        {
            foreach (RealTimeNetworkAgent side in sides ?? new RealTimeNetworkAgent[0])
            {
                side.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
            }
            RoomBase.OnSoftwareReset();
            ToolboxGame.DestroyNetworkAgent();
            RealTimeNetworkAgent.FinishTaskBase = null;
            GameMgr.GetIns().SetNetworkUserInfoData(null);
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
        }
    }
}
