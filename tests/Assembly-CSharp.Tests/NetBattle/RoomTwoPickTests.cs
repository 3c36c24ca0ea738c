using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using GameServer;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// Take two in a room through the game's own draft tasks, sent by NetworkManager.Connect to the
    /// game server stand-in: a player of a room of the take-two rule drafts its deck there (three
    /// classes offered, one chosen, a pair of cards a pick) until it is whole, and the room's battle
    /// is then played with that deck.
    /// </summary>
    public sealed class RoomTwoPickTests : IDisposable
    {
        private readonly Server _server;
        private readonly NetworkManager _networkManager;
        private readonly List<NetworkTask.ResultCode> _successes = new List<NetworkTask.ResultCode>();
        private readonly List<int> _errorCodes = new List<int>();

        public RoomTwoPickTests()
        {
            PlayerLoop.Reset();
            _server = new Server(0);
            _server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(_server.HostAndPort + Server.AppPath);
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
        }

        public void Dispose()
        {
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
            Certification.InitializeFileds();
            _server.Dispose();
            PlayerLoop.Reset();
        }

        private void SignUp(string udid)
        {
            GameServer.User user = _server.Users.SignUp(udid, u => u.Decks.Add(new Deck { DeckNo = 1, ClassId = 1, Format = Apis.FORMAT_UNLIMITED }));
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
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
        }

        /// <summary>open_room/create_room of the take-two rule (one battle), as the room's create task sends it.</summary>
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

            public CreateRoomTask()
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = (int)NetworkDefine.ServerBattleType.RoomTwoPick, battle_rule = 1, deck_format = (int)Format.TwoPick + 1, deck_no = 1 };
            }
        }

        [Fact]
        public void ARoomsDraftIsAnsweredPickByPickUntilItsDeckIsWholeAndPlayedInTheRoomsBattle()
        {
            SignUp("room-twopick-owner");
            CreateRoomTask create = new CreateRoomTask();
            Connect(create);
            const TwoPickFormat format = TwoPickFormat.Normal;
            const RoomConnectController.BattleRule rule = RoomConnectController.BattleRule.Bo1;

            OpenRoom2PickBattleDeckResetTask reset = new OpenRoom2PickBattleDeckResetTask(format, rule);
            reset.SetParameter();
            Connect(reset);
            OpenRoom2PickBattleBeginDeckCreateTask begin = new OpenRoom2PickBattleBeginDeckCreateTask(format, rule);
            begin.SetParameter();
            Connect(begin);
            int[] classes = Wizard.Data.RoomTwoPickInfo.candidateClassIds;
            Assert.Equal(3, classes.Distinct().Count());

            OpenRoom2PickBattleSelectClassTask selectClass = new OpenRoom2PickBattleSelectClassTask(format, rule);
            selectClass.SetParameter(classes[1]);
            Connect(selectClass);
            List<int> picked = new List<int>();
            while (!Wizard.Data.RoomTwoPickInfo.deckData.isSelectCompleted)
            {
                // the second pair of those offered goes into the deck
                Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateCard pair = Wizard.Data.RoomTwoPickInfo.candidateCardInfo.candidateCards[1];
                picked.Add(pair.cardId1);
                picked.Add(pair.cardId2);
                OpenRoom2PickBattleSelectCardTask selectCard = new OpenRoom2PickBattleSelectCardTask(format, rule);
                selectCard.SetParameter(pair.id);
                Connect(selectCard);
                Assert.Equal(picked, Wizard.Data.RoomTwoPickInfo.deckData.cardIds);
            }
            Assert.Equal(30, Wizard.Data.RoomTwoPickInfo.deckData.cardIds.Length);
            Assert.Equal(classes[1], Wizard.Data.RoomTwoPickInfo.deckData.classId);

            // the room's battle is played with the drafted deck
            Deck played = _server.Matching.Find(Certification.ViewerId).Deck;
            Assert.Equal(classes[1], played.ClassId);
            Assert.Equal(picked, played.CardIds);
        }
    }
}
