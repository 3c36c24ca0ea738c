// Stand-in for the game server's returning player's event: a user who signs in after a long time
// away has days of missions (each day's sign-in on my page and a thing to do, counted from the
// user's state); a day whose missions are done sends its reward to the present box. My page's
// answer tells the client the event is on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        public const long BACK_FLOW_DAY_SECONDS = 24 * 60 * 60;

        /// <summary>The days away after which a user who signs in is a returning player, and the days its event lasts.</summary>
        public const int BACK_FLOW_AWAY_DAYS = 14;
        public const long BACK_FLOW_AWAY_SECONDS = BACK_FLOW_AWAY_DAYS * BACK_FLOW_DAY_SECONDS;
        public const int BACK_FLOW_DAYS = 3;

        /// <summary>
        /// A setting: a new account is made as one made and last played that many days before (0:
        /// a new player); from BACK_FLOW_AWAY_DAYS on, its first sign-in is a return.
        /// </summary>
        public static int NewUserDaysAway;

        /// <summary>The event's background and character.</summary>
        public const string BACK_FLOW_BG = "back_flow_bg";
        public const string BACK_FLOW_CHARACTER = "01";

        /// <summary>
        /// Each day's missions besides its sign-in (their name, what they take, how far the user
        /// is) and the day's reward (goods type, id, number).
        /// </summary>
        private static readonly Tuple<Tuple<string, int, Func<User, int>>[], int[]>[] BackFlowDayTable =
        {
            Tuple.Create(new Tuple<string, int, Func<User, int>>[0], new[] { GOODS_RUPY, 0, 100 }),
            Tuple.Create(new[] { Tuple.Create("Build a deck of your own", 1, (Func<User, int>)(u => u.Decks.Count)) }, new[] { GOODS_RUPY, 0, 200 }),
            Tuple.Create(new[] { Tuple.Create("Win a ranked battle", 1, (Func<User, int>)(u => u.Ranks.Values.Sum(r => r.Wins))) }, new[] { GOODS_CRYSTAL, 0, 50 }),
        };

        private void AddBackFlowApis()
        {
            _sessionApis["back_flow_activity"] = BackFlowActivity;
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithBackFlow(myPage(request, user), user);
        }

        /// <summary>The user's return: its event starts now, with no day taken part yet.</summary>
        public static void BackFlowStart(User user, long now)
        {
            user.BackFlowAt = now;
            user.BackFlowDays.Clear();
            user.BackFlowDaysRewarded.Clear();
        }

        /// <summary>The day of the user's event now (1 on); 0 when the user has none going on.</summary>
        private static int BackFlowDay(User user, long now)
        {
            if (user.BackFlowAt == 0)
            {
                return 0;
            }
            long day = (now - user.BackFlowAt) / BACK_FLOW_DAY_SECONDS + 1;
            return day <= BACK_FLOW_DAYS ? (int)day : 0;
        }

        /// <summary>My page's answer: during the user's event, the day is taken part and is_backflow is set.</summary>
        private JsonObject WithBackFlow(JsonObject answer, User user)
        {
            JsonObject data = answer["data"] as JsonObject;
            int day = BackFlowDay(user, Now());
            if (data == null || day == 0)
            {
                return answer;
            }
            if (!user.BackFlowDays.Contains(day))
            {
                _server.Users.Update(user, u => u.BackFlowDays.Add(day));
            }
            data["is_backflow"] = true;
            return answer;
        }

        /// <summary>The missions of day (1 on): its sign-in, then the table's, each (name, need, progress).</summary>
        private static List<Tuple<string, int, int>> BackFlowMissions(User user, int day)
        {
            List<Tuple<string, int, int>> missions = new List<Tuple<string, int, int>>();
            missions.Add(Tuple.Create("Come to my page on day " + day, 1, user.BackFlowDays.Contains(day) ? 1 : 0));
            foreach (Tuple<string, int, Func<User, int>> mission in BackFlowDayTable[day - 1].Item1)
            {
                missions.Add(Tuple.Create(mission.Item1, mission.Item2, Math.Min(mission.Item2, mission.Item3(user))));
            }
            return missions;
        }

        /// <summary>
        /// back_flow_activity: the event's background and character, the days taken part, and each
        /// day's missions and reward; a day whose missions are all done has its reward sent to the
        /// present box once (is_finish). No event going on: data is an empty list, which the client
        /// reads as no day.
        /// </summary>
        private JsonObject BackFlowActivity(Request request, User user)
        {
            long now = Now();
            if (BackFlowDay(user, now) == 0)
            {
                JsonObject none = Result(OK, user, null);
                none["data"] = new JsonArray();
                return none;
            }
            _server.Users.Update(user, u =>
            {
                for (int day = 1; day <= BACK_FLOW_DAYS; day++)
                {
                    int[] reward = BackFlowDayTable[day - 1].Item2;
                    if (!u.BackFlowDaysRewarded.Contains(day) && BackFlowMissions(u, day).All(m => m.Item3 >= m.Item2))
                    {
                        u.BackFlowDaysRewarded.Add(day);
                        PresentBox.Add(u, reward[0], reward[1], reward[2], "Welcome back: day " + day, now);
                    }
                }
            });
            JsonArray days = new JsonArray();
            for (int day = 1; day <= BACK_FLOW_DAYS; day++)
            {
                JsonArray missions = new JsonArray();
                foreach (Tuple<string, int, int> mission in BackFlowMissions(user, day))
                {
                    JsonObject row = new JsonObject();
                    row["name"] = mission.Item1;
                    row["finish_process"] = mission.Item3;
                    row["need_process"] = mission.Item2;
                    missions.Add(row);
                }
                int[] reward = BackFlowDayTable[day - 1].Item2;
                JsonObject rewardRow = new JsonObject();
                rewardRow["reward_type"] = reward[0];
                rewardRow["reward_detail_id"] = reward[1];
                rewardRow["reward_number"] = reward[2];
                bool finished = user.BackFlowDaysRewarded.Contains(day);
                JsonObject dayRow = new JsonObject();
                dayRow["id"] = day;
                dayRow["is_finish"] = finished;
                dayRow["reward_des"] = finished ? "Sent to the present box" : "Sent to the present box once the day's missions are done";
                dayRow["mission_info"] = missions;
                dayRow["reward_info"] = new JsonArray(rewardRow);
                days.Add(dayRow);
            }
            JsonObject data = new JsonObject();
            data["bg_texture_name"] = BACK_FLOW_BG;
            data["character_id"] = BACK_FLOW_CHARACTER;
            data["day_total_count"] = user.BackFlowDays.Count;
            data["day_info"] = days;
            return Result(OK, user, data);
        }
    }
}
