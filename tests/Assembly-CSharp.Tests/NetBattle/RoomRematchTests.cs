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

        /// <summary>The room left: the agent's connection, the room, the game's agent and its battle's state.</summary>
        internal static void CleanUp(RealTimeNetworkAgent agent)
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

        [Fact]
        public void TheGuestsRematchOfARoomWithoutABanBeginsItsResultsAnewWithBothSeated()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent ownerAgent = null;
                try
                {
                    var myPage = new MyPageTask();
                    myPage.SetParameter();
                    game.Session.ConnectOk(myPage);
                    UIManager ui = UIManager.GetInstance();

                    // another player's room of best of five without a ban
                    GameServer.User owner = game.Session.Server.Users.SignUp("room-owner", u => u.Name = "Owner");
                    game.Session.SignInAs(owner);
                    var rules = new RoomRuleSetting();
                    rules.BattleParameterInstance.Rule = RoomConnectController.BattleRule.Bo5;
                    var ownersRoom = new RoomConnectController(new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, rules.BattleParameterInstance));
                    var create = new OpenRoomBattleCreateRoomTask(ownersRoom);
                    create.SetParameter(rules.BattleParameterInstance, 0, 0);
                    game.Session.ConnectOk(create);
                    string roomId = ownersRoom.RoomID;
                    // the room's node connections answer in real time: frames run at their pace
                    PlayerLoop.FixedStep = 0f;
                    ownerAgent = NodeAgent(owner, roomId, "RoomCreate");

                    // the game enters it by its id
                    game.Session.SignInAs(game.User);
                    var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.VISITOR, rules.BattleParameterInstance, roomId);
                    ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
                    game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
                    RoomBase room = RoomBase.GetInstance();
                    Assert.IsType<RoomMultiDeckUI>(room);

                    // the room played to its end: each registered three decks, the owner won with all of its
                    Player own = RoomBase.ConnectController.OwnCtrl.Target;
                    Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
                    own.DeckList = Decks();
                    own.IsDeckListSendFinish = true;
                    opponent.DeckList = Decks();
                    opponent.MultiDeckWinClassList = new List<int> { 1, 2, 3 };
                    GameServer.Matchmaking.Entry ownerEntry = game.Session.Server.Matching.Find(owner.ViewerId);
                    GameServer.Matchmaking.Entry guestEntry = game.Session.Server.Matching.Find(game.User.ViewerId);
                    foreach (GameServer.Matchmaking.Entry entry in new[] { ownerEntry, guestEntry })
                    {
                        entry.RoomDecks = new List<GameServer.Deck> { new GameServer.Deck { DeckNo = 1, ClassId = 1 } };
                        entry.RoomResults[entry == ownerEntry ? game.User.ViewerId : owner.ViewerId] = new List<KeyValuePair<int, bool>> { new KeyValuePair<int, bool>(1, entry == ownerEntry) };
                    }

                    // the owner asks for the rematch: the game's rematch button may be tapped
                    GameObject rematch = PrefabBuilder.Get<GameObject>(room, "_rematchButton");
                    ownerAgent.EmitMsgPack("Rematch", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    Assert.True(PlayerLoop.RunUntil(() => own.IsOwnerRematchSelected && rematch.activeInHierarchy && rematch.GetComponent<Collider>().enabled, 20f));

                    // tapped: the room's results and registered decks are gone on the server and in the room; both stay seated
                    UIEventListener.Get(rematch).onClick(rematch);
                    Assert.True(PlayerLoop.RunUntil(() => ownerEntry.RoomResults.Count == 0, 20f));
                    Assert.Empty(guestEntry.RoomResults);
                    Assert.Null(ownerEntry.RoomDecks);
                    Assert.Null(guestEntry.RoomDecks);
                    Assert.Equal(0, opponent.MultiDeckWinClassCount);
                    Assert.Null(opponent.DeckList);
                    Assert.False(own.IsDeckListSendFinish);
                    Assert.Equal(3, own.DeckList.Count);
                    Assert.True(room.IsExistOppo);
                    Assert.True(PlayerLoop.RunUntil(() => PrefabBuilder.Get<UIButton>(room, "_deckSetButton").gameObject.activeInHierarchy && !rematch.activeInHierarchy, 20f));
                }
                finally
                {
                    CleanUp(ownerAgent);
                }
            }
        }

        /// <summary>Three decks of classes 1 to 3, as a player of a room of best of five registers them.</summary>
        private static List<DeckData> Decks()
        {
            List<DeckData> decks = new List<DeckData>();
            for (int classId = 1; classId <= 3; classId++)
            {
                DeckData deck = new DeckData(Format.Unlimited);
                deck.SetDeckID(classId);
                deck.SetDeckClassID(classId);
                decks.Add(deck);
            }
            return decks;
        }
    }
}
