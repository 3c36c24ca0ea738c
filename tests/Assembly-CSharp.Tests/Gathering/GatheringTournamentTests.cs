using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cute;
using Wizard;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A gathering's tournament through the game's own tasks, sent by NetworkManager.Connect to the
    /// game server stand-in: made by its owner with the single elimination kind and a deck, entered
    /// by a member with a deck; once its deck-entry period is over, its bracket and its match's room;
    /// of the double elimination kind, its losers' bracket and its final's reset.
    /// </summary>
    public sealed class GatheringTournamentTests : IDisposable
    {
        /// <summary>The deck-entry period of the tests' tournaments: long enough for the member to enter first.</summary>
        private const int DECK_ENTRY_SECONDS = 2;

        private readonly ServerSession _session = new ServerSession();

        public GatheringTournamentTests()
        {
            GameServer.Apis.GatheringDeckEntrySeconds = DECK_ENTRY_SECONDS;
        }

        public void Dispose()
        {
            GameServer.Apis.GatheringDeckEntrySeconds = -1;
            Wizard.RoomMatch.RoomBase.ConnectController = null;
            Wizard.Data.RoomMatchFinish.data = null;
            _session.Dispose();
            Certification.InitializeFileds();
        }

        /// <summary>The player's own gathering as its screen asks for it, read as the signed-in player's.</summary>
        private GatheringInfo SelfInfo(GameServer.User user)
        {
            _session.SignInAs(user);
            Wizard.Data.Load.data._userInfo.viewer_id = user.ViewerId;
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            return self.Info;
        }

        /// <summary>A deck of the player's, as the deck list's choice hands it to the entry.</summary>
        private static List<DeckData> Decks()
        {
            DeckData deck = new DeckData(Format.Rotation);
            deck.SetDeckID(1);
            deck.SetDeckName("Entry deck");
            return new List<DeckData> { deck };
        }

        /// <summary>
        /// The owner's tournament of the kind (single elimination unless told; double with its
        /// final's reset), created with its deck, and a second player who entered it with a deck;
        /// returned once its deck-entry period is over (its battles begun).
        /// </summary>
        private GameServer.User TournamentOfTwo(out GatheringInfo made, GatheringRule.eTournamentType kind = GatheringRule.eTournamentType.SINGLE_ELIMINATION)
        {
            return TournamentOf(2, out made, kind)[0];
        }

        /// <summary>
        /// The owner's tournament of the kind for as many members, created with its deck, and the
        /// other members (returned in the order they entered) who entered it with decks; returned
        /// once its deck-entry period is over (its battles begun).
        /// </summary>
        private List<GameServer.User> TournamentOf(int members, out GatheringInfo made, GatheringRule.eTournamentType kind)
        {
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            rule.Type = GatheringRule.eType.TOURNAMENT;
            rule.TournamentType = kind;
            rule.IsReset = kind == GatheringRule.eTournamentType.DOUBLE_ELIMINATION;
            if (members > rule.MaxMember)
            {
                rule.MaxMember = members;
            }
            GatheringTornamentCreateTask create = new GatheringTornamentCreateTask();
            create.SetParameter(rule, Decks());
            _session.ConnectOk(create);
            made = SelfInfo(_session.User);
            List<GameServer.User> others = new List<GameServer.User>();
            string[] names = { "Second", "Third", "Fourth" };
            for (int i = 0; i < members - 1; i++)
            {
                GameServer.User member = _session.Server.Users.SignUp("tournament-" + names[i].ToLowerInvariant(), u => u.Name = names[i]);
                _session.SignInAs(member);
                GatheringEntryTask entry = new GatheringEntryTask();
                entry.SetParameter(made.Id, Decks());
                _session.ConnectOk(entry);
                others.Add(member);
            }
            Stopwatch waited = Stopwatch.StartNew();
            while (SelfInfo(others[0]).State == GatheringInfo.eState.BEFORE_BATTLE && waited.Elapsed.TotalSeconds < DECK_ENTRY_SECONDS + 2)
            {
                Thread.Sleep(200);
            }
            return others;
        }

        /// <summary>The tournament's bracket as its view asks for it: its winners' bracket.</summary>
        private TournamentData Bracket()
        {
            GatheringTournamentInfoTask bracket = new GatheringTournamentInfoTask();
            _session.ConnectOk(bracket);
            return Assert.Single(bracket.TournamentDataList);
        }

        /// <summary>The player's match room as the chat's join button enters it.</summary>
        private GatheringRoomEnterTournamentRoomTask EnterMatchRoom(GameServer.User user)
        {
            GatheringRoomEnterTournamentRoomTask enter = new GatheringRoomEnterTournamentRoomTask(SelfInfo(user));
            _session.ConnectOk(enter);
            return enter;
        }

        /// <summary>The signed-in player's win in its match room reported, as the room's battle reports it.</summary>
        private void ReportWin()
        {
            RoomBattleFinishTask finish = new RoomBattleFinishTask(false, true);
            finish.SettingFinishBattleParameter(1, 6, 0, 0, 1, 0);
            _session.ConnectOk(finish);
        }

        /// <summary>The player leaves its match room, as the room's back button does.</summary>
        private void LeaveMatchRoom(GameServer.User user, GatheringInfo made, GatheringRoomEnterTournamentRoomTask entered)
        {
            _session.SignInAs(user);
            RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.VISITOR, made.Rule.BattleParameterInstance, entered.GatheringAutoJoinTaskInfo.RoomId);
            param.IsGathering = true;
            param.GatheringAutoJoinTaskInfo = entered.GatheringAutoJoinTaskInfo;
            OpenRoomBattleLeaveRoomTask leave = new OpenRoomBattleLeaveRoomTask(new RoomConnectController(param));
            leave.SetParameter(entered.GatheringAutoJoinTaskInfo.RoomId);
            _session.ConnectOk(leave);
        }

        /// <summary>The tournament's brackets as its view asks for them: the winners' and the losers'.</summary>
        private List<TournamentData> Brackets()
        {
            GatheringTournamentInfoTask info = new GatheringTournamentInfoTask();
            _session.ConnectOk(info);
            Assert.Equal(2, info.TournamentDataList.Count);
            return info.TournamentDataList;
        }

        /// <summary>The chat's latest messages as the chat asks for them (its task's request), read as the chat reads them.</summary>
        private sealed class ChatMessagesTask : BaseTask
        {
            public ChatMessagesTask()
            {
                type = ApiType.Type.GatheringChatMessages;
                Params = new ChatGetMessagesTask.ChatGetMessagesTaskParam { start_message_id = 0, direction = (int)Chat.eRequestDirection.OLD, wait_interval = 0 };
            }

            public ChatInfo Info()
            {
                return new ChatInfo(ResponseData["data"]);
            }
        }

        [Fact]
        public void ATournamentEnteredWithDecksDrawsItsTwoMembersIntoOneMatchWhoseRoomTheChatOffersBothTheOwnerOwningIt()
        {
            GameServer.User second = TournamentOfTwo(out GatheringInfo made);
            Assert.True(made.Rule.IsTournament);
            Assert.True(made.Rule.IsEntryDeckOnly);
            Assert.Equal(GatheringInfo.eState.BEFORE_BATTLE, made.State);
            Assert.Equal(GatheringInfo.eState.ACTIVE_BATTLE, SelfInfo(second).State);

            // the bracket: the owner against the member, its final's winner yet to come
            TournamentData bracket = Bracket();
            Assert.Equal(2, bracket.Rounds.Count);
            Assert.Equal(new[] { _session.User.ViewerId, second.ViewerId }, bracket.Rounds[0].Cells.Select(c => c.ViewerId));
            Assert.All(bracket.Rounds[0].Cells, c => Assert.Equal(TournamentCellData.CellState.Active, c.State));
            Assert.Equal(TournamentCellData.CellState.Blank, Assert.Single(bracket.Rounds[1].Cells).State);

            // the member's chat offers the match's room, the room its join button enters
            ChatMessagesTask chat = new ChatMessagesTask();
            _session.ConnectOk(chat);
            ChatInfo log = chat.Info();
            Assert.True(log.GatheringMatchedRoom.IsMatched);
            ChatMessageInfo offer = Assert.Single(log.VisibleMessageList, m => m.MessageType == ChatMessageInfo.eMessageType.GATHERING_TOURNAMENT_ROOM);
            Assert.True(offer.GatheringTournamentRoom.IsMyselfMathcedRoom);
            string roomId = log.GatheringMatchedRoom.RoomId;
            Assert.Equal(roomId, offer.GatheringTournamentRoom.RoomData.RoomId);

            // the owner, first in, owns the room with no opponent yet; the member enters it against the owner
            GatheringRoomEnterTournamentRoomTask owner = EnterMatchRoom(_session.User);
            Assert.True(owner.GatheringAutoJoinTaskInfo.IsOwner);
            Assert.False(owner.GatheringAutoJoinTaskInfo.IsEntryRoom);
            Assert.Equal(roomId, owner.GatheringAutoJoinTaskInfo.RoomId);
            GatheringRoomEnterTournamentRoomTask member = EnterMatchRoom(second);
            Assert.False(member.GatheringAutoJoinTaskInfo.IsOwner);
            Assert.True(member.GatheringAutoJoinTaskInfo.IsEntryRoom);
            Assert.Equal(roomId, member.GatheringAutoJoinTaskInfo.RoomId);
            Assert.Equal(_session.User.ViewerId, member.viewerId);
        }

        [Fact]
        public void TheMembersWinInTheOnlyMatchMakesItTheChampionSettlesTheRoomAndEndsTheTournamentsBattles()
        {
            SystemText texts = Wizard.Data.SystemText;
            Format format = Wizard.Data.CurrentFormat;
            Wizard.Data.SystemText = new SystemText();
            try
            {
                MatchWonByTheMember();
            }
            finally
            {
                Wizard.Data.SystemText = texts;
                Wizard.Data.CurrentFormat = format;
            }
        }

        private void MatchWonByTheMember()
        {
            GameServer.User second = TournamentOfTwo(out GatheringInfo made);
            GatheringRoomEnterTournamentRoomTask owner = EnterMatchRoom(_session.User);
            GatheringRoomEnterTournamentRoomTask member = EnterMatchRoom(second);

            ReportWin();

            TournamentData bracket = Bracket();
            Assert.Equal(new[] { TournamentCellData.CellState.Lose, TournamentCellData.CellState.Win }, bracket.Rounds[0].Cells.Select(c => c.State));
            TournamentCellData champion = Assert.Single(bracket.Rounds[1].Cells);
            Assert.Equal(second.ViewerId, champion.ViewerId);
            Assert.True(champion.IsChampion);

            // back in the room, its match settled: it plays no more
            RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.VISITOR, made.Rule.BattleParameterInstance, owner.GatheringAutoJoinTaskInfo.RoomId);
            param.IsGathering = true;
            param.GatheringAutoJoinTaskInfo = member.GatheringAutoJoinTaskInfo;
            OpenRoomInitilizeRoomBattle initialize = new OpenRoomInitilizeRoomBattle(new RoomConnectController(param));
            initialize.SetParameter(member.GatheringAutoJoinTaskInfo.RoomId);
            _session.ConnectOk(initialize);
            Assert.True(initialize.IsTournamentSettled);

            GatheringInfo over = SelfInfo(_session.User);
            Assert.Equal(GatheringInfo.eState.AFTER_BATTLE, over.State);
            Assert.True(over.IsGatheringFinish);
        }

        [Fact]
        public void TheLoserOfTheFirstMatchIsSeatedInTheLosersBracketAndMeetsItsWinnerInTheGrandFinal()
        {
            GameServer.User second = TournamentOfTwo(out GatheringInfo made, GatheringRule.eTournamentType.DOUBLE_ELIMINATION);
            Assert.Equal(GatheringRule.eTournamentType.DOUBLE_ELIMINATION, made.Rule.TournamentType);
            Assert.True(made.Rule.IsReset);
            EnterMatchRoom(_session.User);
            EnterMatchRoom(second);
            ReportWin();

            List<TournamentData> brackets = Brackets();
            TournamentData winners = brackets[0];
            TournamentData losers = brackets[1];
            // the owner lost the winners' match but is not out: it goes through the losers' bracket
            Assert.Equal(new[] { TournamentCellData.CellState.Lose, TournamentCellData.CellState.Win }, winners.Rounds[0].Cells.Select(c => c.State));
            TournamentCellData seated = losers.Rounds[0].Cells.First(c => c.ViewerId != 0);
            Assert.Equal(_session.User.ViewerId, seated.ViewerId);
            Assert.Equal(TournamentCellData.CellState.Win, seated.State);
            // the grand final: the winners' side first, the losers' side second, yet to be played; no champion yet
            Assert.Equal(new[] { second.ViewerId, _session.User.ViewerId }, winners.Rounds[1].Cells.Select(c => c.ViewerId));
            Assert.All(winners.Rounds[1].Cells, c => Assert.Equal(TournamentCellData.CellState.Active, c.State));
            Assert.Equal(TournamentCellData.CellState.Blank, Assert.Single(winners.Rounds[2].Cells).State);
            Assert.Equal(GatheringInfo.eState.ACTIVE_BATTLE, SelfInfo(second).State);
        }

        [Fact]
        public void AGrandFinalWonByTheLosersSideIsPlayedAgainInItsReset()
        {
            // the rooms left need the game's text
            SystemText texts = Wizard.Data.SystemText;
            Format format = Wizard.Data.CurrentFormat;
            Wizard.Data.SystemText = new SystemText();
            try
            {
                GrandFinalWonByTheLosersSide();
            }
            finally
            {
                Wizard.Data.SystemText = texts;
                Wizard.Data.CurrentFormat = format;
            }
        }

        private void GrandFinalWonByTheLosersSide()
        {
            GameServer.User second = TournamentOfTwo(out GatheringInfo made, GatheringRule.eTournamentType.DOUBLE_ELIMINATION);
            GatheringRoomEnterTournamentRoomTask ownerIn = EnterMatchRoom(_session.User);
            GatheringRoomEnterTournamentRoomTask secondIn = EnterMatchRoom(second);
            ReportWin();
            LeaveMatchRoom(second, made, secondIn);
            LeaveMatchRoom(_session.User, made, ownerIn);

            // the grand final's room, owned by the winners' side; the losers' side wins it
            GatheringRoomEnterTournamentRoomTask finalOwner = EnterMatchRoom(second);
            Assert.True(finalOwner.GatheringAutoJoinTaskInfo.IsOwner);
            Assert.NotEqual(secondIn.GatheringAutoJoinTaskInfo.RoomId, finalOwner.GatheringAutoJoinTaskInfo.RoomId);
            EnterMatchRoom(_session.User);
            ReportWin();

            TournamentData winners = Brackets()[0];
            Assert.Equal(4, winners.Rounds.Count);
            Assert.All(winners.Rounds[1].Cells, c => Assert.True(c.IsPreExtra));
            Assert.Equal(new[] { TournamentCellData.CellState.Lose, TournamentCellData.CellState.Win }, winners.Rounds[1].Cells.Select(c => c.State));
            Assert.True(winners.Rounds[2].IsExtraRound);
            Assert.Equal(new[] { second.ViewerId, _session.User.ViewerId }, winners.Rounds[2].Cells.Select(c => c.ViewerId));
            Assert.All(winners.Rounds[2].Cells, c => Assert.Equal(TournamentCellData.CellState.Active, c.State));
            Assert.True(winners.Rounds[2].Cells[1].IsFinalMatchReset);
            Assert.Equal(GatheringInfo.eState.ACTIVE_BATTLE, SelfInfo(second).State);
        }

        [Fact]
        public void OfFourTheWinnersFirstRoundsLosersMeetInTheLosersBracketWhoseWinnerMeetsTheWinnersFinalsLoser()
        {
            // the rooms left need the game's text
            SystemText texts = Wizard.Data.SystemText;
            Format format = Wizard.Data.CurrentFormat;
            Wizard.Data.SystemText = new SystemText();
            try
            {
                LosersBracketOfFour();
            }
            finally
            {
                Wizard.Data.SystemText = texts;
                Wizard.Data.CurrentFormat = format;
            }
        }

        /// <summary>The match between the two players played, the second's win reported; both leave its room.</summary>
        private void WonBySecondSeat(GameServer.User first, GameServer.User second, GatheringInfo made)
        {
            GatheringRoomEnterTournamentRoomTask firstIn = EnterMatchRoom(first);
            GatheringRoomEnterTournamentRoomTask secondIn = EnterMatchRoom(second);
            ReportWin();
            LeaveMatchRoom(second, made, secondIn);
            LeaveMatchRoom(first, made, firstIn);
        }

        private void LosersBracketOfFour()
        {
            List<GameServer.User> others = TournamentOf(4, out GatheringInfo made, GatheringRule.eTournamentType.DOUBLE_ELIMINATION);
            int owner = _session.User.ViewerId;
            int second = others[0].ViewerId, third = others[1].ViewerId, fourth = others[2].ViewerId;
            Assert.Equal(new[] { owner, second, third, fourth }, Brackets()[0].Rounds[0].Cells.Select(c => c.ViewerId));
            WonBySecondSeat(_session.User, others[0], made);
            WonBySecondSeat(others[1], others[2], made);

            // the winners' final between the two winners, and the losers' first round between the two losers, both to be played
            List<TournamentData> brackets = Brackets();
            Assert.Equal(new[] { second, fourth }, brackets[0].Rounds[1].Cells.Select(c => c.ViewerId));
            Assert.Equal(new[] { owner, third }, brackets[1].Rounds[0].Cells.Select(c => c.ViewerId));
            Assert.All(brackets[0].Rounds[1].Cells.Concat(brackets[1].Rounds[0].Cells), c => Assert.Equal(TournamentCellData.CellState.Active, c.State));
            Assert.All(brackets[1].Rounds[1].Cells, c => Assert.Equal(TournamentCellData.CellState.Blank, c.State));

            WonBySecondSeat(others[0], others[2], made);
            WonBySecondSeat(_session.User, others[1], made);

            // the losers' second round: the losers' first round's winner against the winners' final's loser; the grand final waits for its winner
            brackets = Brackets();
            Assert.Equal(new[] { third, second }, brackets[1].Rounds[1].Cells.Select(c => c.ViewerId));
            Assert.All(brackets[1].Rounds[1].Cells, c => Assert.Equal(TournamentCellData.CellState.Active, c.State));
            Assert.Equal(new[] { fourth, 0 }, brackets[0].Rounds[2].Cells.Select(c => c.ViewerId));
            Assert.Equal(TournamentCellData.CellState.Unresolved, brackets[0].Rounds[2].Cells[0].State);
        }
    }
}
