// Stand-in for the game server's present box: presents wait until the user receives them (each
// once), and a daily login bonus is put into the box once a day.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class PresentBox
    {
        // The client's UserGoods.Type values the box gives.
        public const int GOODS_CRYSTAL = 1;
        public const int GOODS_CRYSTAL_FREE = 2;
        public const int GOODS_RUPY = 3;
        public const int GOODS_RED_ETHER = 4;
        public const int GOODS_ITEM = 5;
        public const int GOODS_CARD = 6;

        // MailReadTask's states.
        public const int STATE_RECEIVE = 1;
        public const int STATE_DELETE = 3;

        public const int PAGE_SIZE = 50;

        /// <summary>The daily login bonus: rupies, put into the present box.</summary>
        public const int LOGIN_BONUS_RUPY = 100;

        /// <summary>
        /// The login bonus of each day of a week's round (type, id, count): rupies, and red ether
        /// on the seventh day.
        /// </summary>
        public static readonly int[][] LoginBonusCycle =
        {
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RUPY, 0, LOGIN_BONUS_RUPY },
            new[] { GOODS_RED_ETHER, 0, 50 },
        };

        /// <summary>The server's day starts at midnight of UTC+8 (the client reads server times as that zone).</summary>
        internal static readonly TimeSpan ServerZone = TimeSpan.FromHours(8);

        private readonly Server _server;
        private readonly Missions _missions;

        public PresentBox(Server server, Missions missions)
        {
            _server = server;
            _missions = missions;
        }

        public static long ServerDay(long unixSeconds)
        {
            return (long)Math.Floor((unixSeconds + ServerZone.TotalSeconds) / 86400.0);
        }

        internal static string ServerTimeText(long unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).ToOffset(ServerZone).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Puts the day's login bonus (the day of the round the user is on) into the box unless it
        /// was given today already; true when it is given now.
        /// </summary>
        public bool GiveDailyLoginBonus(User user, long now)
        {
            long today = ServerDay(now);
            if (user.LoginBonusDay == today)
            {
                return false;
            }
            _server.Users.Update(user, u =>
            {
                u.LoginBonusDay = today;
                u.LoginBonusCount++;
                int[] reward = LoginBonusCycle[LoginBonusCycleIndex(u)];
                Add(u, reward[0], reward[1], reward[2], "Login bonus, day " + u.LoginBonusCount, now);
            });
            _missions.Progress(user, Missions.KIND_LOGIN, 1);
            return true;
        }

        /// <summary>Where in the round the user's last login bonus was (0 for its first day).</summary>
        public static int LoginBonusCycleIndex(User user)
        {
            return (Math.Max(1, user.LoginBonusCount) - 1) % LoginBonusCycle.Length;
        }

        /// <summary>
        /// The login bonus as the load answer shows it: the round's rewards, which of them was given
        /// today (now_count, from 1), and that another follows.
        /// </summary>
        public static JsonObject LoginBonusData(User user)
        {
            JsonObject normal = new JsonObject();
            normal["campaign_id"] = 1;
            normal["name"] = "Login bonus";
            normal["title"] = "Day " + user.LoginBonusCount;
            normal["now_count"] = LoginBonusCycleIndex(user) + 1;
            normal["is_next_reward"] = true;
            normal["img"] = "bg_mypage_day";
            normal["sleeve_id"] = 0;
            normal["navi_id"] = 0;
            normal["display_type"] = 0;
            JsonArray rewards = new JsonArray();
            for (int i = 0; i < LoginBonusCycle.Length; i++)
            {
                JsonObject reward = new JsonObject();
                reward["reward_type"] = LoginBonusCycle[i][0];
                reward["reward_detail_id"] = LoginBonusCycle[i][1];
                reward["reward_number"] = LoginBonusCycle[i][2];
                // The last day of the round plays the large stamp.
                reward["effect_id"] = i == LoginBonusCycle.Length - 1 ? 2 : 1;
                rewards.Add(reward);
            }
            normal["reward"] = rewards;
            JsonObject loginBonus = new JsonObject();
            loginBonus["normal"] = normal;
            return loginBonus;
        }

        /// <summary>Adds a present to a user's box (called inside an update of that user).</summary>
        public static Present Add(User user, int rewardType, long rewardDetailId, int count, string message, long now)
        {
            Present present = new Present();
            present.PresentId = user.NextPresentId++;
            present.RewardType = rewardType;
            present.RewardDetailId = rewardDetailId;
            present.RewardCount = count;
            present.Message = message;
            present.CreatedAt = now;
            user.Presents.Add(present);
            return present;
        }

        /// <summary>gift/top: the page (from 1) of waiting presents and of received ones, newest first.</summary>
        public JsonObject Top(Request request, User user)
        {
            GiveDailyLoginBonus(user, Apis.Now());
            int page = Math.Max(1, request.Int("page"));
            return Apis.Result(Apis.OK, user, Lists(user, page));
        }

        /// <summary>
        /// gift/receive_gift: receives (state 1) or deletes (state 3) the named presents still
        /// waiting; presents received before are skipped, so each gives its goods once.
        /// </summary>
        public JsonObject Receive(Request request, User user)
        {
            int state = request.Int("state");
            JsonArray ids = request.Params["present_id_array"] as JsonArray;
            if (ids == null || (state != STATE_RECEIVE && state != STATE_DELETE))
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            HashSet<int> wanted = new HashSet<int>();
            foreach (JsonNode id in ids)
            {
                int value;
                if (id != null && int.TryParse(id.ToString(), out value))
                {
                    wanted.Add(value);
                }
            }
            long now = Apis.Now();
            List<Present> taken = new List<Present>();
            _server.Users.Update(user, u =>
            {
                foreach (Present present in u.Presents.Where(p => wanted.Contains(p.PresentId)).ToList())
                {
                    u.Presents.Remove(present);
                    if (state == STATE_RECEIVE)
                    {
                        Grant(u, present);
                        present.ReceivedAt = now;
                        u.PresentHistory.Add(present);
                        taken.Add(present);
                    }
                }
            });
            _missions.Progress(user, Missions.KIND_RECEIVE_PRESENT, taken.Count);

            JsonObject data = Lists(user, 1);
            JsonArray totals = new JsonArray();
            JsonArray owned = new JsonArray();
            foreach (var group in taken.GroupBy(p => new { p.RewardType, p.RewardDetailId }))
            {
                JsonObject total = new JsonObject();
                total["reward_type"] = group.Key.RewardType;
                total["reward_detail_id"] = group.Key.RewardDetailId;
                total["reward_count"] = group.Sum(p => p.RewardCount);
                total["item_type"] = 0;
                totals.Add(total);

                JsonObject have = new JsonObject();
                have["reward_type"] = group.Key.RewardType;
                have["reward_detail_id"] = group.Key.RewardDetailId;
                have["reward_number"] = Owned(user, group.Key.RewardType, group.Key.RewardDetailId);
                owned.Add(have);
            }
            data["total_receive_count_list"] = totals;
            data["reward_list"] = owned;
            return Apis.Result(Apis.OK, user, data);
        }

        private static void Grant(User user, Present present)
        {
            switch (present.RewardType)
            {
            case GOODS_CRYSTAL:
            case GOODS_CRYSTAL_FREE:
                user.Crystal += present.RewardCount;
                break;
            case GOODS_RUPY:
                user.Rupy += present.RewardCount;
                break;
            case GOODS_RED_ETHER:
                user.RedEther += present.RewardCount;
                break;
            case GOODS_ITEM:
                AddCount(user.Items, (int)present.RewardDetailId, present.RewardCount);
                break;
            case GOODS_CARD:
                AddCount(user.Cards, (int)present.RewardDetailId, present.RewardCount);
                break;
            }
        }

        private static void AddCount(Dictionary<int, int> counts, int id, int count)
        {
            int have;
            counts.TryGetValue(id, out have);
            counts[id] = have + count;
        }

        private static int Owned(User user, int rewardType, long id)
        {
            int have;
            switch (rewardType)
            {
            case GOODS_CRYSTAL:
            case GOODS_CRYSTAL_FREE:
                return user.Crystal;
            case GOODS_RUPY:
                return user.Rupy;
            case GOODS_RED_ETHER:
                return user.RedEther;
            case GOODS_ITEM:
                return user.Items.TryGetValue((int)id, out have) ? have : 0;
            case GOODS_CARD:
                return user.Cards.TryGetValue((int)id, out have) ? have : 0;
            default:
                return 0;
            }
        }

        private static JsonObject Lists(User user, int page)
        {
            JsonObject data = new JsonObject();
            data["present_list"] = Page(user.Presents.OrderByDescending(p => p.CreatedAt).ThenByDescending(p => p.PresentId), page, false);
            data["present_history_list"] = Page(user.PresentHistory.OrderByDescending(p => p.ReceivedAt).ThenByDescending(p => p.PresentId), page, true);
            data["is_unreceived_present"] = user.Presents.Count > 0;
            return data;
        }

        private static JsonArray Page(IEnumerable<Present> presents, int page, bool isHistory)
        {
            JsonArray list = new JsonArray();
            foreach (Present present in presents.Skip((page - 1) * PAGE_SIZE).Take(PAGE_SIZE))
            {
                JsonObject row = new JsonObject();
                row["present_id"] = present.PresentId;
                row["message"] = present.Message;
                row["reward_type"] = present.RewardType;
                row["reward_detail_id"] = present.RewardDetailId;
                row["reward_count"] = present.RewardCount;
                row["msg_type"] = 0;
                row["url"] = "";
                row["item_type"] = 0;
                row["create_time"] = ServerTimeText(present.CreatedAt);
                if (!isHistory)
                {
                    row["present_limit_type"] = 0;
                    row["reward_limit_time"] = 0;
                }
                list.Add(row);
            }
            return list;
        }
    }
}
