using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using GameServer;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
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
        private readonly ServerSession _session = new ServerSession(u => u.Decks.Add(new Deck { DeckNo = 1, ClassId = 1, Format = Apis.FORMAT_UNLIMITED }));

        public RoomTwoPickTests()
        {
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
        }

        public void Dispose()
        {
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
            _session.Dispose();
            Certification.InitializeFileds();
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
            CreateRoomTask create = new CreateRoomTask();
            _session.ConnectOk(create);
            const TwoPickFormat format = TwoPickFormat.Normal;
            const RoomConnectController.BattleRule rule = RoomConnectController.BattleRule.Bo1;

            OpenRoom2PickBattleDeckResetTask reset = new OpenRoom2PickBattleDeckResetTask(format, rule);
            reset.SetParameter();
            _session.ConnectOk(reset);
            OpenRoom2PickBattleBeginDeckCreateTask begin = new OpenRoom2PickBattleBeginDeckCreateTask(format, rule);
            begin.SetParameter();
            _session.ConnectOk(begin);
            int[] classes = Wizard.Data.RoomTwoPickInfo.candidateClassIds;
            Assert.Equal(3, classes.Distinct().Count());

            OpenRoom2PickBattleSelectClassTask selectClass = new OpenRoom2PickBattleSelectClassTask(format, rule);
            selectClass.SetParameter(classes[1]);
            _session.ConnectOk(selectClass);
            List<int> picked = new List<int>();
            while (!Wizard.Data.RoomTwoPickInfo.deckData.isSelectCompleted)
            {
                // the second pair of those offered goes into the deck
                Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateCard pair = Wizard.Data.RoomTwoPickInfo.candidateCardInfo.candidateCards[1];
                picked.Add(pair.cardId1);
                picked.Add(pair.cardId2);
                OpenRoom2PickBattleSelectCardTask selectCard = new OpenRoom2PickBattleSelectCardTask(format, rule);
                selectCard.SetParameter(pair.id);
                _session.ConnectOk(selectCard);
                Assert.Equal(picked, Wizard.Data.RoomTwoPickInfo.deckData.cardIds);
            }
            Assert.Equal(30, Wizard.Data.RoomTwoPickInfo.deckData.cardIds.Length);
            Assert.Equal(classes[1], Wizard.Data.RoomTwoPickInfo.deckData.classId);

            // the room's battle is played with the drafted deck
            Deck played = _session.Server.Matching.Find(Certification.ViewerId).Deck;
            Assert.Equal(classes[1], played.ClassId);
            Assert.Equal(picked, played.CardIds);
        }
    }
}
