/*
 * Drafts a chaos-format take two deck in a room and checks each stage through the static
 * RoomTwoPickInfo. The test first loads the card master so card clans can be looked up, then
 * creates the room with the nested CreateRoomTask. Next it runs the begin task that offers leaders
 * and the class select task with one chosen chaos id. Select card tasks then repeat until the deck
 * is complete. RoomTwoPickInfo and Certification are static, so the constructor and Dispose reset
 * them and no test sees another's draft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using GameServer;
using Wizard.RoomMatch;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// Take two's chaos in a room through the room's draft tasks of the chaos format: three chaos
    /// leaders offered, the one chosen recorded with its class and leader, and the deck drafted of
    /// its source classes' cards and neutral ones, then played in the room's battle.
    /// </summary>
    public sealed class RoomTwoPickChaosTests : IDisposable
    {
        /// <summary>
        /// Each user the session signs up gets an unlimited-format deck number 1 of class 1; the
        /// create request names that deck by deck_no.
        /// </summary>
        private readonly ServerSession _session = new ServerSession(u => u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, Format = Apis.FORMAT_UNLIMITED }));

        public RoomTwoPickChaosTests()
        {
            // Starts the test with empty draft info so nothing left over from another test is read
            // as an offer or a pick.
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
        }

        public void Dispose()
        {
            Wizard.Data.RoomTwoPickInfo = new global::RoomTwoPickInfo();
            _session.Dispose();
            Certification.InitializeFileds();
        }

        /// <summary>open_room/create_room of take two's chaos (one battle), as the room's create task sends it.</summary>
        private sealed class CreateRoomTask : BaseRoomBattleCreateRoomTask
        {
            /// <summary>
            /// Its public fields carry the create request's parameters.
            /// </summary>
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
                // deck_format is Format.TwoPick's number plus one, two_pick_type picks chaos, and
                // deck_no refers to the deck the session gives each user.
                Params = new CreateRoomParam { battle_type = (int)NetworkDefine.ServerBattleType.RoomTwoPick, battle_rule = 1, deck_format = (int)Format.TwoPick + 1,
                    two_pick_type = (int)TwoPickFormat.Chaos, deck_no = 1 };
            }
        }

        [Fact]
        public void ARoomsChaosDraftOffersThreeLeadersRecordsTheChoiceAndDrawsOfItsClasses()
        {
            Wizard.Data.Load.data = new LoadDetail();
            GetCardMasterTask cardMaster = new GetCardMasterTask("");
            _session.ConnectOk(cardMaster);
            // Registers the loaded card master as the default instance, which the clan check at
            // the end reads through CardMaster.GetInstance.
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
            _session.ConnectOk(new CreateRoomTask());
            const TwoPickFormat format = TwoPickFormat.Chaos;
            const RoomConnectController.BattleRule rule = RoomConnectController.BattleRule.Bo1;

            OpenRoom2PickBattleBeginDeckCreateTask begin = new OpenRoom2PickBattleBeginDeckCreateTask(format, rule);
            begin.SetParameter();
            _session.ConnectOk(begin);
            CandidateChaos.ChaosCharaData[] offered = Wizard.Data.RoomTwoPickInfo.CandidateChaos.CharaData;
            // Counting distinct class ids, not entries, means a repeated class among the offers
            // makes the count fall below CANDIDATE_NUM.
            Assert.Equal(CandidateChaos.CANDIDATE_NUM, offered.Select(c => c.ClassId).Distinct().Count());
            // candidateClassIds must list the same classes in the same order as the offered chara
            // data.
            Assert.Equal(offered.Select(c => c.ClassId), Wizard.Data.RoomTwoPickInfo.candidateClassIds);
            // Every offered leader's first source class is its own class.
            Assert.All(offered, c => Assert.Equal(c.ClassId, c.SourceClassIds[0]));

            CandidateChaos.ChaosCharaData chosen = offered[2];
            OpenRoom2PickBattleSelectClassTask selectClass = new OpenRoom2PickBattleSelectClassTask(format, rule);
            selectClass.SetParameterForChaos(chosen.ChaosId);
            _session.ConnectOk(selectClass);
            CandidateChaos recorded = Wizard.Data.RoomTwoPickInfo.CandidateChaos;
            Assert.Equal(chosen.ChaosId, recorded.SelectedChaosId);
            Assert.Equal(chosen.CharaId, recorded.SelectedCharaId);
            Assert.Equal(chosen.ClassId, recorded.SelectedClassId);

            // Each round picks the first candidate card until the deck data reports selection
            // complete; the loop ends only when the server marks it so.
            while (!Wizard.Data.RoomTwoPickInfo.deckData.isSelectCompleted)
            {
                OpenRoom2PickBattleSelectCardTask selectCard = new OpenRoom2PickBattleSelectCardTask(format, rule);
                selectCard.SetParameter(Wizard.Data.RoomTwoPickInfo.candidateCardInfo.candidateCards[0].id);
                _session.ConnectOk(selectCard);
            }
            int[] cards = Wizard.Data.RoomTwoPickInfo.deckData.cardIds;
            // A finished draft holds exactly 30 cards, and the deck takes the chosen leader's
            // class.
            Assert.Equal(30, cards.Length);
            Assert.Equal(chosen.ClassId, Wizard.Data.RoomTwoPickInfo.deckData.classId);
            // the deck's cards are of the leader's source classes or neutral
            Assert.All(cards, id => Assert.Contains((int)CardMaster.GetInstance().GetCardParameterFromId(id).Clan, chosen.SourceClassIds.Append(0)));
            // The server's matching entry for this viewer holds the same card ids in the same
            // order, so the drafted deck is the one the room battle uses.
            Assert.Equal(cards, _session.Server.Matching.Find(Certification.ViewerId).Deck.CardIds);
        }
    }
}
