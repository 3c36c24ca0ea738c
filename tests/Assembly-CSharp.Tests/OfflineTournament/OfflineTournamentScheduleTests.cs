/*
 * Drives the offline fast tournament tasks through a NetBattleSession and moves a room from
 * running to finished to removed by editing the server's tournament records under their lock. The
 * schedule task is asked after each change, and the client's schedule data is checked for state,
 * room id, name and grouping by type. The result task then ranks both players. Wizard.Data's
 * schedule and the manager's static instance are shared by every test in the process, so the class
 * saves the schedule when it is built and restores both in Dispose.
 */
using System;
using System.Linq;
using System.Reflection;
using Wizard.Tests.NetBattle;
using Xunit;

namespace Wizard.Tests.OfflineTournament
{
    /// <summary>
    /// The offline fast tournaments' schedule through the game's tasks: a tournament of the server,
    /// running, then held, is listed under its type, and a held one's result ranks its players.
    /// </summary>
    public sealed class OfflineTournamentScheduleTests : IDisposable
    {
        /// <summary>
        /// A fresh session for each test, disposed last, after the shared statics are put back.
        /// </summary>
        private readonly NetBattleSession _session = new NetBattleSession();
        /// <summary>
        /// Captured when the class is built, so Dispose can put back the schedule the process held
        /// before this test replaced it.
        /// </summary>
        private readonly global::OCFastCompetitionSchedule _schedule = Wizard.Data.OCFastCompetitionSchedule;

        public void Dispose()
        {
            Wizard.Data.OCFastCompetitionSchedule = _schedule;
            // Clears the manager's private static instance by reflection, so the room id the
            // create task left there does not reach the next test.
            typeof(OCFastCompetitionManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            _session.Dispose();
        }

        [Fact]
        public void AHeldTournamentIsListedUnderItsTypeWithItsResult()
        {
            // A fresh schedule, so the assertions below see only what this test's schedule tasks
            // fill in.
            Wizard.Data.OCFastCompetitionSchedule = new global::OCFastCompetitionSchedule();
            // a tournament of 2, best of three, the opponent entered, begun
            OCFastCompetitionCreateRoomTask create = new OCFastCompetitionCreateRoomTask();
            // A best-of-three room for 2 players named "Cup", which is the name the held entry is
            // later expected to carry.
            create.SetParameter((int)OCFastCompetitionManager.ROOM_TYPE.BO3, 0, false, 2, "Cup", "", Wizard.Data.FormatConvertApi(Format.Unlimited));
            _session.ConnectOk(create);
            // The create task leaves the new room's id on the manager instance, and that id keys
            // the server's room table below.
            int id = OCFastCompetitionManager.GetInstance().OCFastRoomId;
            // The enter task has to run as the opponent, so the session switches to the opponent
            // here and back to the player before the schedule is asked.
            _session.SignInAs(_session.Opponent);
            OCFastCompetitionEnterRoomTask enter = new OCFastCompetitionEnterRoomTask();
            enter.SetParameter(id, "", false);
            _session.ConnectOk(enter);
            GameServer.Tournaments all = GameServer.Tournaments.Of(_session.Server.Users);
            GameServer.Tournament tournament;
            // The tournament records are shared with the server's request handling, so every
            // direct change is made while holding all.Lock.
            lock (all.Lock)
            {
                tournament = all.Rooms[id];
                // Moves the opponent's reserved entry into Seats and empties Reserved, and only
                // then calls BeginRound on the tournament.
                tournament.Seats[_session.Opponent.ViewerId] = tournament.Reserved[_session.Opponent.ViewerId];
                tournament.Reserved.Clear();
                GameServer.Tournaments.BeginRound(tournament);
                tournament.State = (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING;
            }
            _session.SignInAs(_session.Player);
            _session.ConnectOk(new OCFastCompetitionScheduleTask());
            OCFastCompetitonScheduleDetail running = Assert.Single(Wizard.Data.OCFastCompetitionSchedule.allList);
            // A fighting room is listed with state 1 and its live room id.
            Assert.Equal(1, running.state);
            Assert.Equal(id, running.room_id);

            // the opponent out, the tournament over and its room gone: held, under its type
            lock (all.Lock)
            {
                // With the opponent among the losers and the state set to finished, the player is
                // the one left.
                tournament.Losers.Add(_session.Opponent.ViewerId);
                tournament.State = (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH;
            }
            // The schedule is asked once while the finished room still exists and again after it
            // is removed, and only the second answer is checked: held, with state 2 and room id 0.
            _session.ConnectOk(new OCFastCompetitionScheduleTask());
            lock (all.Lock)
            {
                all.Rooms.Remove(id);
            }
            _session.ConnectOk(new OCFastCompetitionScheduleTask());
            OCFastCompetitonScheduleDetail held = Assert.Single(Wizard.Data.OCFastCompetitionSchedule.allList);
            Assert.Equal(("Cup", 2, 0), (held.name, held.state, held.room_id));
            // The held tournament's type appears once in competitionType, and typeList holds one
            // group whose only entry is the very same detail object.
            Assert.Equal(new[] { (int)OCFastCompetitionManager.ROOM_TYPE.BO3 }, Wizard.Data.OCFastCompetitionSchedule.competitionType);
            Assert.Same(held, Assert.Single(Assert.Single(Wizard.Data.OCFastCompetitionSchedule.typeList)));

            // its result: a dialog's list, the player first, the opponent second
            OCFastCompetitionResultTask result = new OCFastCompetitionResultTask();
            // The result is asked by the held entry's competition id and round, because its room
            // id is now 0.
            result.SetParameter(held.competiton_id, held.round);
            _session.ConnectOk(result);
            Assert.Equal(0, Wizard.Data.OCFastCompetitionSchedule.competition_result_type);
            Assert.True(Wizard.Data.OCFastCompetitionSchedule.is_join);
            // Rank 1 goes to the player who stayed and rank 2 to the opponent marked a loser, and
            // is_join holds for the signed-in player, who took part.
            Assert.Equal(new[] { (_session.Player.ViewerId, 1), (_session.Opponent.ViewerId, 2) },
                Wizard.Data.OCFastCompetitionSchedule.resultList.Select(r => (r.viewID, r.ranking)));
        }
    }
}
