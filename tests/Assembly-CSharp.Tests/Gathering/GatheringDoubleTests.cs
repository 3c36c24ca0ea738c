using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cute;
using Wizard;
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

        [Fact]
        public void TheLoserOfTheFirstMatchIsSeatedInTheLosersBracketAndMeetsItsWinnerInTheGrandFinal()
        {
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            rule.Type = GatheringRule.eType.TOURNAMENT;
            rule.TournamentType = GatheringRule.eTournamentType.DOUBLE_ELIMINATION;
            rule.IsReset = true;
            GatheringTornamentCreateTask create = new GatheringTornamentCreateTask();
            create.SetParameter(rule, Decks());
            _session.ConnectOk(create);
            GatheringInfo made = SelfInfo(_session.User);
            Assert.Equal(GatheringRule.eTournamentType.DOUBLE_ELIMINATION, made.Rule.TournamentType);
            Assert.True(made.Rule.IsReset);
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

            // both in the first match's room; the member reports its win
            _session.ConnectOk(new GatheringRoomEnterTournamentRoomTask(SelfInfo(_session.User)));
            _session.ConnectOk(new GatheringRoomEnterTournamentRoomTask(SelfInfo(second)));
            RoomBattleFinishTask finish = new RoomBattleFinishTask(false, true);
            finish.SettingFinishBattleParameter(1, 6, 0, 0, 1, 0);
            _session.ConnectOk(finish);

            GatheringTournamentInfoTask info = new GatheringTournamentInfoTask();
            _session.ConnectOk(info);
            Assert.Equal(2, info.TournamentDataList.Count);
            TournamentData winners = info.TournamentDataList[0];
            TournamentData losers = info.TournamentDataList[1];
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
    }
}
