// Stand-in for the game's login queue server and its anti-addiction service: the queue lets a
// player in once the players ahead of it are in; the anti-addiction service counts each account's
// play time a day and answers what is left of the day's allowance. And the newer guide: its
// missions' progress from the user's state, offered on my page by a banner until they are done.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The login queue and the anti-addiction rules of the server, with each account's place and play time.</summary>
    public sealed class EventState
    {
        /// <summary>The players a player who comes to log in finds waiting ahead of it (0: the way in is open).</summary>
        public int QueueAhead { get; set; }

        /// <summary>The seconds of play a day the server's rules allow an account (-1: no limit, as for a registered adult).</summary>
        public int DailyPlaySeconds { get; set; } = -1;

        /// <summary>The players still ahead of each account waiting.</summary>
        internal readonly Dictionary<int, int> Places = new Dictionary<int, int>();

        /// <summary>Each account's play of its last day.</summary>
        internal readonly Dictionary<int, PlayDay> Played = new Dictionary<int, PlayDay>();

        internal sealed class PlayDay
        {
            public DateTime Day;
            /// <summary>The seconds of the day's earlier logins.</summary>
            public int Before;
            /// <summary>The seconds the login's last report counted.</summary>
            public int Now;
        }
    }

    public sealed partial class Apis
    {
        // "ret" of the login queue (the client's LoginQueueReturnCode).
        public const int QUEUE_OK = 0;
        public const int QUEUE_WAITING = 1;

        /// <summary>The seconds a player's turn takes to come, for each player ahead.</summary>
        public const int QUEUE_SECONDS_A_PLACE = 5;

        /// <summary>The segment of the queue the players wait in.</summary>
        public const string QUEUE_SEGMENT = "1";

        /// <summary>How often the client tells the anti-addiction service its play time, in seconds.</summary>
        public const int AAS_PING_INTERVAL = 60;

        /// <summary>The login queue's address, given at sign-up: this server's application path.</summary>
        private string QueueUrl
        {
            get { return "http://" + _server.HostAndPort + Server.AppPath; }
        }

        /// <summary>The newer guide's missions (the guide master's mission ids), each counted from the user's state.</summary>
        private static readonly KeyValuePair<int, Func<User, int>>[] NewerGuideMissions =
        {
            new KeyValuePair<int, Func<User, int>>(101, user => user.Decks.Count),  // build a deck of your own
            new KeyValuePair<int, Func<User, int>>(102, user => user.StoriesFinished.Count),  // clear a story chapter
        };

        /// <summary>What each of the newer guide's missions takes.</summary>
        public const int NEWER_GUIDE_REQUIRE = 1;

        /// <summary>My page's banner of the newer guide.</summary>
        public const string NEWER_GUIDE_BANNER = "newer_guide";

        private void AddEventApis()
        {
            _sessionApis["queue"] = LoginQueue;
            _sessionApis["nt_aas_keep_live"] = AasKeepLive;
            _sessionApis["nt_newer_guide"] = NewerGuide;
            // my page offers the newer guide, by its banner, to a player who has not done it
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithNewerGuide(myPage(request, user), user);
        }

        /// <summary>
        /// queue: a player coming to log in goes in at once while no one waits (ret 0), or takes a
        /// place behind the players waiting (ret 1: its token, its place and the time to wait);
        /// asking again, it finds the player ahead of it let in, until its own turn comes (ret 0,
        /// the place given up). The token and segment the client sends back are in the address,
        /// so the place is the account's.
        /// </summary>
        private JsonObject LoginQueue(Request request, User user)
        {
            EventState state = _server.Events;
            JsonObject data = new JsonObject();
            lock (state)
            {
                int ahead;
                if (state.Places.TryGetValue(user.ViewerId, out ahead))
                {
                    ahead--;
                    state.QueueAhead = Math.Max(0, state.QueueAhead - 1);
                }
                else
                {
                    ahead = state.QueueAhead;
                    data["token"] = Guid.NewGuid().ToString("N");
                    data["seg_id"] = QUEUE_SEGMENT;
                }
                if (ahead <= 0)
                {
                    state.Places.Remove(user.ViewerId);
                    return Result(OK, user, new JsonObject { ["ret"] = QUEUE_OK });
                }
                state.Places[user.ViewerId] = ahead;
                data["ret"] = QUEUE_WAITING;
                data["pos"] = ahead;
                data["wait_time"] = ahead * QUEUE_SECONDS_A_PLACE;
            }
            return Result(OK, user, data);
        }

        /// <summary>
        /// nt_aas_keep_live: the client's seconds of play since it logged in (online_time) are
        /// added to the account's day; the answer is the day's play in minutes and, where the rules
        /// allow the account only so much a day, the seconds left of it, with how often to report.
        /// </summary>
        private JsonObject AasKeepLive(Request request, User user)
        {
            EventState state = _server.Events;
            int seconds = Math.Max(0, request.Int("online_time"));
            int played;
            lock (state)
            {
                EventState.PlayDay day;
                DateTime today = DateTime.UtcNow.Date;
                if (!state.Played.TryGetValue(user.ViewerId, out day) || day.Day != today)
                {
                    day = new EventState.PlayDay { Day = today };
                    state.Played[user.ViewerId] = day;
                }
                if (seconds < day.Now)
                {
                    // a new login counts from 0 again
                    day.Before += day.Now;
                }
                day.Now = seconds;
                played = day.Before + day.Now;
            }
            JsonObject data = new JsonObject();
            data["online_time_sum"] = played / 60;
            if (state.DailyPlaySeconds >= 0)
            {
                data["online_time_left"] = Math.Max(0, state.DailyPlaySeconds - played);
            }
            data["wait_interval"] = AAS_PING_INTERVAL;
            return Result(OK, user, data);
        }

        /// <summary>nt_newer_guide: each of the newer guide's missions, what it takes and how far the user is.</summary>
        private JsonObject NewerGuide(Request request, User user)
        {
            JsonArray missions = new JsonArray();
            foreach (KeyValuePair<int, Func<User, int>> mission in NewerGuideMissions)
            {
                JsonObject row = new JsonObject();
                row["mission_id"] = mission.Key;
                row["require_number"] = NEWER_GUIDE_REQUIRE;
                row["total_count"] = Math.Min(NEWER_GUIDE_REQUIRE, mission.Value(user));
                missions.Add(row);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = missions;
            return answer;
        }

        /// <summary>
        /// My page's answer told whether the user is on the newer guide (tutorial_cn_flag: some of
        /// its missions not done), and while it is, the guide's banner among the banners.
        /// </summary>
        private JsonObject WithNewerGuide(JsonObject answer, User user)
        {
            JsonObject data = answer["data"] as JsonObject;
            if (data == null)
            {
                return answer;
            }
            bool onGuide = NewerGuideMissions.Any(mission => mission.Value(user) < NEWER_GUIDE_REQUIRE);
            data["tutorial_cn_flag"] = onGuide;
            JsonArray banners = new JsonArray();
            if (onGuide)
            {
                JsonObject banner = new JsonObject();
                banner["id"] = 1;
                banner["banner_image_link"] = "http://" + _server.HostAndPort + Server.PatchPath + "banner/" + NEWER_GUIDE_BANNER + ".png";
                banner["tag_type"] = 0;
                banner["click"] = "nt_newer_guide";
                banner["status"] = "";
                banners.Add(banner);
            }
            data["banner_zenvalor"] = banners;
            return answer;
        }
    }
}
