// Stand-in for the game server's schedule of the offline fast tournaments: each tournament of the
// server, waiting for its players, running or held (kept after its room is gone), as an entry of the
// schedule, and a held one's result (its players' rankings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A tournament as the schedule has it: its number there, when it began and ended (0 until then).</summary>
    public sealed class ScheduledTournament
    {
        public int Id;
        public Tournament Room;
        public long Began;
        public long Ended;
    }

    /// <summary>The schedule of one server (of its user store): its tournaments in the order first seen.</summary>
    public sealed class TournamentSchedule
    {
        /// <summary>The days a held tournament's result stays shown.</summary>
        public const int RESULT_DAYS = 7;

        private static readonly ConditionalWeakTable<UserStore, TournamentSchedule> _byStore = new ConditionalWeakTable<UserStore, TournamentSchedule>();

        public readonly List<ScheduledTournament> Entries = new List<ScheduledTournament>();

        public static TournamentSchedule Of(UserStore users)
        {
            return _byStore.GetValue(users, _ => new TournamentSchedule());
        }

        /// <summary>
        /// Takes in the tournaments of the server now (call under the tournaments' lock): a new one
        /// gets its entry; one running is marked begun, one over ended, at their state's time.
        /// </summary>
        public void Update(Tournaments all)
        {
            lock (Entries)
            {
                foreach (Tournament room in all.Rooms.Values)
                {
                    ScheduledTournament entry = Entries.FirstOrDefault(e => e.Room == room);
                    if (entry == null)
                    {
                        entry = new ScheduledTournament { Id = Entries.Count + 1, Room = room };
                        Entries.Add(entry);
                    }
                    if (room.State >= 2 && entry.Began == 0)
                    {
                        entry.Began = room.StateTime;
                    }
                    if (room.State == 4 && entry.Ended == 0)
                    {
                        entry.Ended = room.StateTime;
                    }
                }
            }
        }

        /// <summary>The entry's state as the schedule reads it: 0 not begun, 1 running, 2 over.</summary>
        public static int State(ScheduledTournament entry)
        {
            return entry.Ended != 0 ? 2 : entry.Began != 0 ? 1 : 0;
        }

        /// <summary>
        /// The players of a tournament ranked: the one left (once over) first, then those out, the
        /// last out second, and so on to the first out, last.
        /// </summary>
        public static List<KeyValuePair<int, int>> Rankings(Tournament room)
        {
            List<KeyValuePair<int, int>> ranks = new List<KeyValuePair<int, int>>();
            foreach (int id in room.Seats.Keys.Where(id => !room.Losers.Contains(id)))
            {
                ranks.Add(new KeyValuePair<int, int>(id, 1));
            }
            for (int i = 0; i < room.Losers.Count; i++)
            {
                ranks.Add(new KeyValuePair<int, int>(room.Losers[i], room.Seats.Count - i));
            }
            return ranks.OrderBy(r => r.Value).ToList();
        }
    }

    public sealed partial class Apis
    {
        /// <summary>The result's type: its players listed in a dialog (not the ranked panel).</summary>
        private const int SCHEDULE_RESULT_NORMAL = 0;

        private void AddOcScheduleApis()
        {
            _sessionApis["competition_schedule"] = CompetitionSchedule;
            _sessionApis["competiton_result"] = CompetitionResult;
            // a table's finish may end a tournament whose room then goes: the schedule keeps it
            Func<Request, User, JsonObject> roomFinish;
            if (_sessionApis.TryGetValue(ROOM_BATTLE_FINISH, out roomFinish))
            {
                _sessionApis[ROOM_BATTLE_FINISH] = (request, user) =>
                {
                    ScheduleUpdate();
                    JsonObject answer = roomFinish(request, user);
                    ScheduleUpdate();
                    return answer;
                };
            }
        }

        private TournamentSchedule ScheduleUpdate()
        {
            Tournaments all = Tournaments.Of(_server.Users);
            TournamentSchedule schedule = TournamentSchedule.Of(_server.Users);
            lock (all.Lock)
            {
                schedule.Update(all);
            }
            return schedule;
        }

        /// <summary>
        /// The schedule: under each tournament's number its grade (by its size), type (its room
        /// type), sign-up times (while it waits for its players) and places left, and its one
        /// round: its state, name, start time, room (while running) and the end of its result's
        /// showing.
        /// </summary>
        private JsonObject CompetitionSchedule(Request request, User user)
        {
            TournamentSchedule schedule = ScheduleUpdate();
            JsonObject list = new JsonObject();
            lock (schedule.Entries)
            {
                foreach (ScheduledTournament entry in schedule.Entries)
                {
                    Tournament room = entry.Room;
                    int state = TournamentSchedule.State(entry);
                    long begin = entry.Began != 0 ? entry.Began : room.StateEndTime;
                    long signupBegin = room.StateEndTime - Tournaments.WAIT_SECONDS;
                    JsonObject round = new JsonObject();
                    round["state"] = state;
                    round["name"] = room.Name;
                    round["begin_time"] = PresentBox.ServerTimeText(begin);
                    round["location"] = "";
                    round["room_id"] = state == 1 ? room.Id : 0;
                    round["result_display_end_time"] = PresentBox.ServerTimeText((entry.Ended != 0 ? entry.Ended : begin) + TournamentSchedule.RESULT_DAYS * 86400L);
                    JsonObject item = new JsonObject();
                    item["grade"] = room.MaxPlayers <= 4 ? "c" : room.MaxPlayers <= 8 ? "b" : "a";
                    item["tag"] = room.RoomType;
                    item["introduction_url"] = "";
                    item["signup_begin_time"] = PresentBox.ServerTimeText(signupBegin);
                    item["signup_end_time"] = PresentBox.ServerTimeText(entry.Began != 0 ? Math.Min(entry.Began, room.StateEndTime) : room.StateEndTime);
                    item["signup_left_num"] = state == 0 ? Math.Max(0, room.MaxPlayers - room.Seats.Count - room.Reserved.Count) : 0;
                    item["competition_schedule"] = new JsonArray(round);
                    list[entry.Id.ToString()] = item;
                }
            }
            return Result(OK, user, new JsonObject { ["competition_list"] = list });
        }

        /// <summary>
        /// A tournament's result (competition_id, its number in the schedule; round): its players
        /// ranked, listed, and whether the user played in it.
        /// </summary>
        private JsonObject CompetitionResult(Request request, User user)
        {
            TournamentSchedule schedule = ScheduleUpdate();
            ScheduledTournament entry;
            lock (schedule.Entries)
            {
                entry = schedule.Entries.FirstOrDefault(e => e.Id == request.Int("competition_id"));
            }
            if (entry == null || entry.Ended == 0)
            {
                return Result(TOURNAMENT_NOT_FOUND, user, null);
            }
            JsonArray players = new JsonArray();
            foreach (KeyValuePair<int, int> rank in TournamentSchedule.Rankings(entry.Room))
            {
                User player = _server.Users.Find(rank.Key);
                players.Add(new JsonObject
                {
                    ["viewer_id"] = rank.Key,
                    ["name"] = player != null ? player.Name : "",
                    ["rank"] = 1,
                    ["emblem_id"] = player != null ? player.EmblemId : 1,
                    ["degree_id"] = player != null ? player.DegreeId : 1,
                    ["ranking"] = rank.Value,
                });
            }
            JsonObject data = new JsonObject();
            data["competition_type"] = SCHEDULE_RESULT_NORMAL;
            data["is_join"] = entry.Room.Seats.ContainsKey(user.ViewerId);
            data["player_list"] = players;
            return Result(OK, user, data);
        }
    }
}
