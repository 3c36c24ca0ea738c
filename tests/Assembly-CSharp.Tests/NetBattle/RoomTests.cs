using System;
using System.Collections.Generic;
using Cute;
using GameServer;
using UnityEngine;
using Wizard;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// Rooms made and entered through the game's room tasks, sent by NetworkManager.Connect to the
    /// game server stand-in: the owner's room gets a battle id, a second player enters it by that id
    /// and learns the owner and the room's rules; a third finds it full. A room's battles' results
    /// are read back by each player when the room is taken up again.
    /// </summary>
    public sealed class RoomTests : IDisposable
    {
        private readonly Server _server;
        private readonly NetworkManager _networkManager;
        private readonly List<NetworkTask.ResultCode> _successes = new List<NetworkTask.ResultCode>();
        private readonly List<int> _errorCodes = new List<int>();

        public RoomTests()
        {
            PlayerLoop.Reset();
            _server = new Server(0);
            _server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(_server.HostAndPort + Server.AppPath);
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
        }

        public void Dispose()
        {
            Certification.InitializeFileds();
            _server.Dispose();
            PlayerLoop.Reset();
        }

        /// <summary>The class of each user's one deck.</summary>
        private const int DeckClassId = 3;

        /// <summary>The device speaks as this user (its own device, a deck of one class) from now on.</summary>
        private GameServer.User SignUp(string udid, string name)
        {
            GameServer.User user = _server.Users.SignUp(udid, u =>
            {
                u.Name = name;
                u.Classes[DeckClassId] = new ClassState();
                u.Decks.Add(new Deck { DeckNo = 1, ClassId = DeckClassId, Format = Apis.FORMAT_UNLIMITED });
            });
            UseSession(user);
            return user;
        }

        private static void UseSession(GameServer.User user)
        {
            Certification.Udid = user.Udid;
            Certification.ViewerId = user.ViewerId;
            Certification.SessionId = user.SessionId;
        }

        private void Connect(NetworkTask task)
        {
            _successes.Clear();
            _errorCodes.Clear();
            _networkManager.StartCoroutine(_networkManager.Connect(task,
                r => _successes.Add(r), r => { }, c => _errorCodes.Add(c), true, false, false, true));
            Assert.True(PlayerLoop.RunUntil(() => !_networkManager.isConnect && _successes.Count + _errorCodes.Count > 0, 20f));
        }

        /// <summary>open_room/create_room as the room's create task sends it (its rules and deck).</summary>
        private sealed class CreateRoomTask : BaseRoomBattleCreateRoomTask
        {
            public sealed class CreateRoomParam : BaseParam
            {
                public int battle_type;
                public int battle_rule;
                public int deck_format;
                public int two_pick_type;
                public int deck_no;
            }

            public CreateRoomTask(int battleType, int battleRule, int deckFormat)
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = battleType, battle_rule = battleRule, deck_format = deckFormat, deck_no = 1 };
            }
        }

        /// <summary>open_room/enter_room by the room's id, as the room's enter task sends it.</summary>
        private sealed class EnterRoomTask : BaseTask
        {
            public sealed class EnterRoomParam : BaseParam
            {
                public string room_id;
            }

            public EnterRoomTask(string roomId)
            {
                type = ApiType.Type.OpenRoomBattleEnterRoom;
                Params = new EnterRoomParam { room_id = roomId };
            }
        }

        /// <summary>A request of the API with no parameters (the recovery's).</summary>
        private sealed class PlainTask : BaseTask
        {
            public PlainTask(ApiType.Type apiType)
            {
                type = apiType;
                Params = new BaseParam();
            }
        }

        /// <summary>The finish of a room battle as the battle sends it (the finish base's parameters).</summary>
        private sealed class RoomFinishTask : FinishTaskBase
        {
            public RoomFinishTask()
            {
                type = ApiType.Type.OpenRoomMatchFinish;
            }
        }

        /// <summary>open_room/initialize_room_battle as the room's task sends it (the room's id).</summary>
        private sealed class InitializeRoomBattleTask : BaseTask
        {
            public InitializeRoomBattleTask(string roomId)
            {
                type = ApiType.Type.OpenRoomInitializeRoomBattle;
                Params = new OpenRoomInitilizeRoomBattle.OpenRoomInitializeRoomBattleTaskParam { room_id = roomId };
            }

            /// <summary>The results under the key, read as the room's task reads them.</summary>
            public Dictionary<int, List<InitializeRoomBattle.Result>> Results(string key)
            {
                return OpenRoomInitilizeRoomBattle.GetResultMap(ResponseData["data"], key);
            }
        }

        /// <summary>open_room/initialize_room_battle_history as the room's task sends it.</summary>
        private sealed class ResetHistoryTask : BaseTask
        {
            /// <summary>isDeckReset 1 as a rematch sends it (the registered decks dropped too), else 0.</summary>
            public ResetHistoryTask(int isDeckReset = 0)
            {
                type = ApiType.Type.OpenRoomMultiResetHistory;
                Params = new OpenRoomBattleResetHistoryTask.OpenRoomBattleResetHistoryTaskParam { is_deck_reset = isDeckReset };
            }
        }

        /// <summary>open_room_battle/set_deck as the room's task sends it (the deck's number).</summary>
        private sealed class SetDeckTask : BaseTask
        {
            public SetDeckTask(int deckNo)
            {
                type = ApiType.Type.OpenRoomBattleSetDeck;
                Params = new OpenRoomBattleSetDeckTask.OpenRoomBattleSetDeckTaskParam { deck_no = deckNo };
            }
        }

        /// <summary>The rule of several decks with a ban (best of three), as the room's create task sends it.</summary>
        private const int RuleBo3Ban = (int)Wizard.RoomMatch.RoomConnectController.BattleRule.Bo3Ban;

        /// <summary>The user's decks 1 to 3 (its first one's class and two more) registered in its room, as the room's deck set sends them.</summary>
        private void RegisterThreeDecks(GameServer.User user, string roomId)
        {
            for (int deckNo = user.Decks.Count + 1; deckNo <= 3; deckNo++)
            {
                user.Decks.Add(new Deck { DeckNo = deckNo, ClassId = deckNo - 1, Format = Apis.FORMAT_UNLIMITED });
            }
            List<DeckData> decks = new List<DeckData>();
            for (int deckNo = 1; deckNo <= 3; deckNo++)
            {
                DeckData deck = new DeckData(Format.Unlimited);
                deck.SetDeckID(deckNo);
                decks.Add(deck);
            }
            UseSession(user);
            OpenRoomBattleChooseDeckTask entry = new OpenRoomBattleChooseDeckTask();
            entry.SetParameter(roomId, decks, Format.Unlimited);
            Connect(entry);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
        }

        /// <summary>The opponent's deck of the number (from 1, in the order of its registered decks, as the room numbers them) banned, as the ban's confirmation sends it.</summary>
        private void Ban(GameServer.User user, int number)
        {
            UseSession(user);
            DeckData banned = new DeckData(Format.Unlimited, DeckAttributeType.Invalid);
            banned.SetDeckID(number);
            OpenRoomMultiDeckBanDecideTask ban = new OpenRoomMultiDeckBanDecideTask();
            ban.SetParameter(banned);
            Connect(ban);
        }

        /// <summary>Owner and guest of one room; the device speaks as the guest afterwards.</summary>
        private string MakeRoomOfTwo(out GameServer.User owner, out GameServer.User guest, int rule = 1)
        {
            owner = SignUp("room-owner", "Owner");
            CreateRoomTask create = new CreateRoomTask(2, rule, 1);
            Connect(create);
            guest = SignUp("room-guest", "Guest");
            Connect(new EnterRoomTask(create.BattleID));
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            return create.BattleID;
        }

        [Fact]
        public void ARoomBattleLeftUnfinishedIsOfferedBackUntilItsFinishIsSent()
        {
            GameServer.User owner, guest;
            string battleId = MakeRoomOfTwo(out owner, out guest);

            PlainTask recovery = new PlainTask(ApiType.Type.BattleRecovery);
            Connect(recovery);
            LitJson.JsonData data = recovery.ResponseData["data"];
            Assert.Equal(battleId, data["battle_id"].ToString());
            Assert.Equal(guest.ViewerId, data["viewer_id"].ToInt());
            Assert.Equal(owner.ViewerId, data["opponent_viewer_id"].ToInt());
            Assert.Equal(0, data["is_owner"].ToInt());

            // The guest's leader stood: it won; its class gains the winner's experience.
            int classId = data["class_id"].ToInt();
            Assert.Equal(DeckClassId, classId);
            int expBefore = _server.Users.Find(guest.ViewerId).Classes[classId].Exp;
            RoomFinishTask finish = new RoomFinishTask();
            finish.SettingFinishBattleParameter(classId, 7, 1, 2, 1, 0);
            Connect(finish);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            Assert.Equal(1, finish.ResponseData["data"]["battle_result"].ToInt());
            Assert.Equal(expBefore + BattleFinish.CLASS_EXP_WIN, _server.Users.Find(guest.ViewerId).Classes[classId].Exp);

            PlainTask after = new PlainTask(ApiType.Type.BattleRecovery);
            Connect(after);
            Assert.False(after.ResponseData["data"].Keys.Contains("battle_id"));
        }

        [Fact]
        public void ARoomIsMadeWithABattleIdAndEnteredByItOnce()
        {
            GameServer.User owner = SignUp("room-owner", "Owner");
            CreateRoomTask create = new CreateRoomTask(2, 1, 1);
            Connect(create);
            Assert.Equal(new int[0], _errorCodes);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            Assert.False(string.IsNullOrEmpty(create.BattleID));
            Assert.Equal(create.BattleID, create.ResponseData["data"]["room_id"].ToString());

            SignUp("room-guest", "Guest");
            EnterRoomTask enter = new EnterRoomTask(create.BattleID);
            Connect(enter);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            LitJson.JsonData data = enter.ResponseData["data"];
            Assert.Equal(0, data["result_reason"].ToInt());
            Assert.Equal(owner.ViewerId, data["oppo_info"]["oppoId"].ToInt());
            Assert.Equal("Owner", data["oppo_info"]["userName"].ToString());
            Assert.Equal(create.BattleID, data["battle_id"].ToString());
            Assert.Equal(2, data["battle_type"].ToInt());
            Assert.Equal(1, data["rule"].ToInt());

            // The room holds two: a third is turned away, as is anyone naming no room there is.
            SignUp("room-third", "Third");
            EnterRoomTask full = new EnterRoomTask(create.BattleID);
            Connect(full);
            Assert.Equal(1, full.ResponseData["data"]["result_reason"].ToInt());
            EnterRoomTask none = new EnterRoomTask("999999");
            Connect(none);
            Assert.Equal(1, none.ResponseData["data"]["result_reason"].ToInt());
        }
    
        [Fact]
        public void ARoomsPastResultsAreReadBackByBothPlayersUntilTheyBeginAnew()
        {
            GameServer.User owner, guest;
            string battleId = MakeRoomOfTwo(out owner, out guest);

            // The guest won the room's battle and reports it first; the owner's report of its loss follows.
            RoomFinishTask won = new RoomFinishTask();
            won.SettingFinishBattleParameter(DeckClassId, 9, 0, 0, 1, 0);
            Connect(won);
            UseSession(owner);
            RoomFinishTask lost = new RoomFinishTask();
            lost.SettingFinishBattleParameter(DeckClassId, 9, 0, 0, 0, 0);
            Connect(lost);

            // Taken up again, each reads its own results against the other and the other's against it:
            // one battle each, the guest's a win with its class.
            InitializeRoomBattleTask ownerView = new InitializeRoomBattleTask(battleId);
            Connect(ownerView);
            Assert.Equal(battleId, ownerView.ResponseData["data"]["battle_id"].ToString());
            Assert.Equal(EventBattleResult.Lose, Assert.Single(ownerView.Results("my_battle_result")[guest.ViewerId])._result);
            Assert.Empty(Wizard.RoomMatch.PlayerControllerForOwn.ConvertResultMap(ownerView.Results("my_battle_result"), guest.ViewerId));
            Assert.Equal(new[] { DeckClassId }, Wizard.RoomMatch.PlayerControllerForOwn.ConvertResultMap(ownerView.Results("opponent_battle_result"), owner.ViewerId));
            UseSession(guest);
            InitializeRoomBattleTask guestView = new InitializeRoomBattleTask(battleId);
            Connect(guestView);
            Assert.Equal(new[] { DeckClassId }, Wizard.RoomMatch.PlayerControllerForOwn.ConvertResultMap(guestView.Results("my_battle_result"), owner.ViewerId));
            Assert.Single(guestView.Results("opponent_battle_result")[guest.ViewerId]);

            // The history cleared (as a player registering its decks anew clears it): none left for either.
            Connect(new ResetHistoryTask());
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            UseSession(owner);
            InitializeRoomBattleTask anew = new InitializeRoomBattleTask(battleId);
            Connect(anew);
            Assert.Empty(anew.Results("my_battle_result")[guest.ViewerId]);
            Assert.Empty(anew.Results("opponent_battle_result")[owner.ViewerId]);
        }

        [Fact]
        public void ADeckTheOpponentBannedIsNotPlayedButAnotherRegisteredOneIs()
        {
            GameServer.User owner, guest;
            string roomId = MakeRoomOfTwo(out owner, out guest, RuleBo3Ban);
            RegisterThreeDecks(guest, roomId);
            RegisterThreeDecks(owner, roomId);

            // The owner bans the guest's second deck; a second ban is refused.
            Ban(owner, 2);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            Ban(owner, 3);
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);

            UseSession(guest);
            Connect(new SetDeckTask(2));
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);
            Connect(new SetDeckTask(3));
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            // the owner's decks are not banned
            UseSession(owner);
            Connect(new SetDeckTask(2));
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
        }

        [Fact]
        public void ARematchBeginsTheRoomAnewWithoutItsResultsOrBans()
        {
            GameServer.User owner, guest;
            string roomId = MakeRoomOfTwo(out owner, out guest, RuleBo3Ban);
            RegisterThreeDecks(guest, roomId);
            RegisterThreeDecks(owner, roomId);
            Ban(owner, 1);
            UseSession(guest);
            Connect(new SetDeckTask(1));
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);
            RoomFinishTask won = new RoomFinishTask();
            won.SettingFinishBattleParameter(DeckClassId, 9, 0, 0, 1, 0);
            Connect(won);
            InitializeRoomBattleTask before = new InitializeRoomBattleTask(roomId);
            Connect(before);
            Assert.Single(before.Results("my_battle_result")[owner.ViewerId]);

            // The guest asks for the rematch as its rematch button does: results, decks and bans dropped.
            Connect(new ResetHistoryTask(1));
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            InitializeRoomBattleTask anew = new InitializeRoomBattleTask(roomId);
            Connect(anew);
            Assert.Empty(anew.Results("my_battle_result")[owner.ViewerId]);
            RegisterThreeDecks(guest, roomId);
            Connect(new SetDeckTask(1));
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
        }
    }
}
