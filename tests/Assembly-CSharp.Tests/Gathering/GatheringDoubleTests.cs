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
    /// A gathering's double elimination tournament through the game's own tasks, sent by
    /// NetworkManager.Connect to the game server stand-in: made by its owner with its final's
    /// reset and a deck, entered by a member with a deck; its first match played and read back
    /// in its two brackets.
    /// </summary>
    public sealed class GatheringDoubleTests : IDisposable
    {
        /// <summary>The deck-entry period of the test's tournament: long enough for the member to enter first.</summary>
        private const int DECK_ENTRY_SECONDS = 2;

        private readonly ServerSession _session = new ServerSession();

        public GatheringDoubleTests()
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

        private static List<DeckData> Decks()
        {
            DeckData deck = new DeckData(Format.Rotation);
            deck.SetDeckID(1);
            deck.SetDeckName("Entry deck");
            return new List<DeckData> { deck };
        }

        /// <summary>
        /// The owner's double elimination tournament with its final's reset, created with its
        /// deck, and a second player who entered it with a deck; returned once its deck-entry
        /// period is over (its battles begun).
        /// </summary>
        private GameServer.User DoubleOfTwo(out GatheringInfo made)
        {
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            rule.Type = GatheringRule.eType.TOURNAMENT;
            rule.TournamentType = GatheringRule.eTournamentType.DOUBLE_ELIMINATION;
            rule.IsReset = true;
            GatheringTornamentCreateTask create = new GatheringTornamentCreateTask();
            create.SetParameter(rule, Decks());
            _session.ConnectOk(create);
            made = SelfInfo(_session.User);
            GameServer.User second = _session.Server.Users.SignUp("double-second", u => u.Name = "Second");
            _session.SignInAs(second);
            GatheringEntryTask entry = new GatheringEntryTask();
            entry.SetParameter(made.Id, Decks());
            _session.ConnectOk(entry);
            Stopwatch waited = Stopwatch.StartNew();
            while (SelfInfo(second).State == GatheringInfo.eState.BEFORE_BATTLE && waited.Elapsed.TotalSeconds < DECK_ENTRY_SECONDS + 2)
            {
                Thread.Sleep(200);
            }
            return second;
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

        [Fact]
        public void TheLoserOfTheFirstMatchIsSeatedInTheLosersBracketAndMeetsItsWinnerInTheGrandFinal()
        {
            GameServer.User second = DoubleOfTwo(out GatheringInfo made);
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
            GameServer.User second = DoubleOfTwo(out GatheringInfo made);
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
    }
}
