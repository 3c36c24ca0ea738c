using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Wizard.Tests.NetBattle;
using Xunit;

namespace Wizard.Tests.OfflineTournament
{
    /// <summary>
    /// The offline fast tournament beyond its invitations, through the game's tasks: a public
    /// tournament found in the watch page's list and entered from it, and a tournament of four
    /// whose first round's winners are seated in the second round's table, its first round kept
    /// for the bracket.
    /// </summary>
    public sealed class OfflineTournamentRoundsTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();

        public void Dispose()
        {
            GameServer.Tournaments.ResultToldAfter = 30;
            GameServer.Tournaments.RoundBreak = 10;
            OCFastCompetitionRoomDetail.CurRoomDetail = null;
            typeof(OCFastCompetitionManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            _session.Dispose();
        }

        /// <summary>A tournament of 4, one game a table, unlimited, no code, no one invited: made by the session's player.</summary>
        private int CreateTournament()
        {
            OCFastCompetitionCreateRoomTask create = new OCFastCompetitionCreateRoomTask();
            create.SetParameter((int)OCFastCompetitionManager.ROOM_TYPE.NORMAL, 0, false, 4, "Cup", "", Wizard.Data.FormatConvertApi(Format.Unlimited));
            _session.ConnectOk(create);
            return OCFastCompetitionManager.GetInstance().OCFastRoomId;
        }

        [Fact]
        public void APublicTournamentIsListedAndEnteredFromTheList()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            GameServer.User owner = _session.Player;
            int id = CreateTournament();
            string token = manager.OCFastToken;

            // another player's watch page: the list, then the row's detail
            _session.SignInAs(_session.Opponent);
            _session.LoadUserData();
            manager.OCFastRoomId = 0;
            OCFastCompetitionRoomListTask list = new OCFastCompetitionRoomListTask();
            list.SetParameter(0);
            _session.ConnectOk(list);
            OCFastCompetitionRoom room = Assert.Single(manager.OCFastCompetitionRoomList);
            Assert.Equal(id, room.id);
            Assert.Equal(OCFastCompetitionManager.RoomStateType.Standby, room.state);
            Assert.Equal(owner.ViewerId, room.owner_info.ViewerId);
            Assert.Equal(4, room.max_player_num);
            Assert.False(room.has_passwd);

            OCFastCompetitionRoomInfoTask info = new OCFastCompetitionRoomInfoTask();
            info.SetParameter(room.id);
            _session.ConnectOk(info);
            OCFastCompetitionRoomDetail detail = OCFastCompetitionRoomDetail.CurRoomDetail;
            Assert.Equal(owner.ViewerId, detail.owner_info.ViewerId);
            Assert.Equal(new[] { owner.ViewerId }, detail.players.Keys);
            Assert.Equal(owner.ViewerId, detail.current_encounter[1].CompetitorLeftViewId);
            Assert.Equal(0, detail.current_encounter[1].CompetitorRightViewId);

            // its join button: the tournament entered, its seat kept for the player until its socket comes
            OCFastCompetitionEnterRoomTask enter = new OCFastCompetitionEnterRoomTask();
            enter.SetParameter(detail.id, "", false);
            _session.ConnectOk(enter);
            Assert.Equal(id, manager.OCFastRoomId);
            Assert.Equal(token, manager.OCFastToken);
            info = new OCFastCompetitionRoomInfoTask();
            info.SetParameter(room.id);
            _session.ConnectOk(info);
            Assert.Equal(new[] { _session.Opponent.ViewerId }, OCFastCompetitionRoomDetail.CurRoomDetail.reserve_players.Keys);
        }

        [Fact]
        public void TheFirstRoundsWinnersAreSeatedInTheSecondRoundsTable()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            GameServer.Tournaments.ResultToldAfter = 0;
            GameServer.Tournaments.RoundBreak = 0;
            int id = CreateTournament();
            GameServer.User[] players = new GameServer.User[4];
            players[0] = _session.Player;
            players[1] = _session.Opponent;
            for (int i = 2; i < 4; i++)
            {
                players[i] = _session.Server.Users.SignUp("player" + i, u => u.Name = "Player" + i);
            }
            for (int i = 1; i < 4; i++)
            {
                _session.SignInAs(players[i]);
                OCFastCompetitionEnterRoomTask enter = new OCFastCompetitionEnterRoomTask();
                enter.SetParameter(id, "", false);
                _session.ConnectOk(enter);
            }

            // as the players' sockets come into the room and its owner starts it: the first round's two tables
            GameServer.Tournaments all = GameServer.Tournaments.Of(_session.Server.Users);
            lock (all.Lock)
            {
                GameServer.Tournament tournament = all.Rooms[id];
                foreach (int player in tournament.Reserved.Keys.ToList())
                {
                    tournament.Seats[player] = tournament.Reserved[player];
                    tournament.Reserved.Remove(player);
                }
                GameServer.Tournaments.BeginRound(tournament);
                tournament.State = (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING;
            }
            // table 1: the first against the second, the first wins; table 2: the third against the fourth, the fourth wins
            _session.Server.Battles.TournamentBattleFinished(players[0].ViewerId, true);
            _session.Server.Battles.TournamentBattleFinished(players[1].ViewerId, false);
            _session.Server.Battles.TournamentBattleFinished(players[2].ViewerId, false);
            _session.Server.Battles.TournamentBattleFinished(players[3].ViewerId, true);

            // the second player's client, its user's data loaded (the ranks' table the players' ranks are read against)
            _session.SignInAs(players[1]);
            _session.LoadUserData();
            DateTime until = DateTime.UtcNow.AddSeconds(5);
            OCFastCompetitionRoomDetail detail;
            do
            {
                OCFastCompetitionRoomInfoTask info = new OCFastCompetitionRoomInfoTask();
                info.SetParameter(id);
                _session.ConnectOk(info);
                detail = OCFastCompetitionRoomDetail.CurRoomDetail;
            }
            while (detail.current_encounter.Count != 1 && DateTime.UtcNow < until);

            Assert.Equal(OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING, detail.state);
            OCFastCompetitionTable final = Assert.Single(detail.current_encounter.Values);
            Assert.Equal(players[0].ViewerId, final.CompetitorLeftViewId);
            Assert.Equal(players[3].ViewerId, final.CompetitorRightViewId);
            Assert.Equal(0, final.WinnerViewId);

            // the first round as the bracket keeps it: its two tables with their players and winners
            manager.setHistoryTableDic(detail.round_result, detail.player_nos, manager.OCFastCompetitonHistoryTableDic, true);
            var first = manager.OCFastCompetitonHistoryTableDic[OCFastTreeItem.RoundType.ROUND_4];
            Assert.Equal(new[] { players[0].ViewerId, players[1].ViewerId, players[0].ViewerId }, new[] { first[1].CompetitorLeftViewId, first[1].CompetitorRightViewId, first[1].WinnerViewId });
            Assert.Equal(new[] { players[2].ViewerId, players[3].ViewerId, players[3].ViewerId }, new[] { first[2].CompetitorLeftViewId, first[2].CompetitorRightViewId, first[2].WinnerViewId });
        }
    }
}
