// Stand-in for the game server's battle pass: the month's season, its levels (points to reach
// each), the free and the premium track's rewards, given as the user's points reach their level
// (the premium track's once the premium pass is bought, with crystals), and the points a battle
// brings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The user's battle pass: points, premium pass bought, the levels whose rewards were given.</summary>
    public sealed class BattlePassState
    {
        public int SeasonId { get; set; }
        public int Point { get; set; }
        public bool IsPremium { get; set; }
        public List<int> NormalReceived { get; set; } = new List<int>();
        public List<int> PremiumReceived { get; set; } = new List<int>();
        /// <summary>The week (days since 1970 / 7, server time) the weekly points count in, and those points.</summary>
        public long Week { get; set; }
        public int WeeklyPoint { get; set; }
    }

    public sealed partial class Apis
    {
        public const int BATTLE_PASS_SEASON_ID = 1;
        public const int BATTLE_PASS_LEVEL_MAX = 15;
        public const int BATTLE_PASS_POINT_PER_LEVEL = 100;
        public const int BATTLE_PASS_WEEKLY_LIMIT = 1000;
        /// <summary>The points a battle brings: a win, a loss.</summary>
        public const int BATTLE_PASS_WIN_POINT = 200;
        public const int BATTLE_PASS_LOSE_POINT = 100;
        /// <summary>The premium pass, its id and its price in crystals.</summary>
        public const int BATTLE_PASS_PREMIUM_ID = 1;
        public const int BATTLE_PASS_PREMIUM_PRICE = 500;
        /// <summary>Each level's reward: rupies on the free track, red ether on the premium one.</summary>
        public const int BATTLE_PASS_NORMAL_RUPY = 100;
        public const int BATTLE_PASS_PREMIUM_RED_ETHER = 50;
        /// <summary>The levels at which the client urges the premium pass on a player who has not bought it.</summary>
        public static readonly int[] BATTLE_PASS_APPEAL_LEVELS = { 2, 5, 10 };

        private void AddBattlePassApis()
        {
            _sessionApis.Add("battle_pass/info", BattlePassInfo);
            _sessionApis.Add("battle_pass/item_list", BattlePassItemList);
            _sessionApis.Add("battle_pass/buy", BattlePassBuy);
            // the crystal shop's reward for crystals spent: no such activity runs
            _sessionApis.Add("consume_reward", (request, user) => Result(OK, user, new JsonObject()));
        }

        /// <summary>The levels and the points each takes from the start, as the load gives them.</summary>
        internal static JsonArray BattlePassLevelInfo()
        {
            JsonArray levels = new JsonArray();
            for (int level = 1; level <= BATTLE_PASS_LEVEL_MAX; level++)
            {
                JsonObject row = new JsonObject();
                row["level"] = level;
                row["required_point"] = (level - 1) * BATTLE_PASS_POINT_PER_LEVEL;
                levels.Add(row);
            }
            return levels;
        }

        /// <summary>Whether a season runs: the season is the month under way, so one always does.</summary>
        internal static bool IsBattlePassPeriod()
        {
            return true;
        }

        /// <summary>The banners with the battle pass's added while its season runs: its image a blank picture the server holds.</summary>
        private JsonArray BattlePassBanners(JsonArray banners)
        {
            if (IsBattlePassPeriod())
            {
                JsonObject banner = new JsonObject();
                banner["image_name"] = "http://" + _server.HostAndPort + Server.PatchPath + "banner/battle_pass_banner_" + BATTLE_PASS_SEASON_ID + ".png";
                banner["click"] = "battlepass";
                banner["status"] = "";
                banners.Add(banner);
            }
            return banners;
        }

        internal static int BattlePassLevel(int point)
        {
            return Math.Min(BATTLE_PASS_LEVEL_MAX, point / BATTLE_PASS_POINT_PER_LEVEL + 1);
        }

        /// <summary>The season's state of the user, started again when a new season begins or a new week for the weekly points.</summary>
        private static BattlePassState BattlePassOf(User user)
        {
            if (user.BattlePass.SeasonId != BATTLE_PASS_SEASON_ID)
            {
                user.BattlePass = new BattlePassState();
                user.BattlePass.SeasonId = BATTLE_PASS_SEASON_ID;
            }
            long week = PresentBox.ServerDay(Now()) / 7;
            if (user.BattlePass.Week != week)
            {
                user.BattlePass.Week = week;
                user.BattlePass.WeeklyPoint = 0;
            }
            return user.BattlePass;
        }

        /// <summary>A track's reward at a level (every level from 2 has one): type, id, number.</summary>
        private static int[] BattlePassReward(bool isPremium)
        {
            return isPremium ? new[] { GOODS_RED_ETHER, 0, BATTLE_PASS_PREMIUM_RED_ETHER } : new[] { GOODS_RUPY, 0, BATTLE_PASS_NORMAL_RUPY };
        }

        /// <summary>
        /// Gives the rewards of the levels the user's points reach and not yet given: the free
        /// track's, and the premium track's once the pass is bought. Returns them.
        /// </summary>
        private static List<int[]> GiveReachedRewards(User user)
        {
            BattlePassState pass = BattlePassOf(user);
            int level = BattlePassLevel(pass.Point);
            List<int[]> given = new List<int[]>();
            foreach (bool isPremium in new[] { false, true })
            {
                if (isPremium && !pass.IsPremium)
                {
                    continue;
                }
                List<int> received = isPremium ? pass.PremiumReceived : pass.NormalReceived;
                for (int reached = 2; reached <= level; reached++)
                {
                    if (received.Contains(reached))
                    {
                        continue;
                    }
                    int[] reward = BattlePassReward(isPremium);
                    if (reward[0] == GOODS_RUPY)
                    {
                        user.Rupy += reward[2];
                    }
                    else
                    {
                        user.RedEther += reward[2];
                    }
                    received.Add(reached);
                    given.Add(reward);
                }
            }
            return given;
        }

        /// <summary>
        /// A battle's points added to the finish's answer data: up to the week's limit, the rewards
        /// they reach given, the gauge as the battle's result shows it (before and after), and the
        /// goods the rewards changed as the user holds them now (reward_list).
        /// </summary>
        internal static void AddBattlePassPoint(Server server, User user, bool isWin, JsonObject data)
        {
            JsonObject gauge = null;
            List<int[]> given = null;
            server.Users.Update(user, u =>
            {
                BattlePassState pass = BattlePassOf(u);
                int beforePoint = pass.Point;
                int add = Math.Min(isWin ? BATTLE_PASS_WIN_POINT : BATTLE_PASS_LOSE_POINT, BATTLE_PASS_WEEKLY_LIMIT - pass.WeeklyPoint);
                add = Math.Max(0, Math.Min(add, (BATTLE_PASS_LEVEL_MAX - 1) * BATTLE_PASS_POINT_PER_LEVEL - pass.Point));
                pass.Point += add;
                pass.WeeklyPoint += add;
                given = GiveReachedRewards(u);
                gauge = BattlePassGauge(pass);
                gauge["before_current_point"] = beforePoint;
                gauge["before_target_level"] = BattlePassLevel(beforePoint);
                gauge["daily_mission_point"] = 0;
                gauge["battle_pass_mission_point"] = 0;
                gauge["battle_result_point"] = add;
                gauge["is_premium"] = pass.IsPremium;
                gauge["point_add"] = add;
            });
            data["battle_pass_gauge_info"] = gauge;
            if (given.Count > 0)
            {
                data["reward_list"] = new JsonArray(Goods(GOODS_RUPY, 0, user.Rupy), Goods(GOODS_RED_ETHER, 0, user.RedEther));
            }
        }

        private static JsonObject BattlePassGauge(BattlePassState pass)
        {
            JsonObject gauge = new JsonObject();
            gauge["current_point"] = pass.Point;
            gauge["current_level"] = BattlePassLevel(pass.Point);
            gauge["weekly_battle_pass_point"] = pass.WeeklyPoint;
            gauge["weekly_limit_point"] = BATTLE_PASS_WEEKLY_LIMIT;
            return gauge;
        }

        /// <summary>The season, both tracks' rewards with those given marked, and the user's gauge.</summary>
        private JsonObject BattlePassInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            _server.Users.Update(user, u =>
            {
                BattlePassState pass = BattlePassOf(u);
                long now = Now();
                DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
                JsonObject season = new JsonObject();
                season["id"] = BATTLE_PASS_SEASON_ID;
                season["season_name"] = "Season " + BATTLE_PASS_SEASON_ID;
                season["max_level"] = BATTLE_PASS_LEVEL_MAX;
                season["start_date"] = PresentBox.ServerTimeText(new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset).ToUnixTimeSeconds());
                season["end_date"] = PresentBox.ServerTimeText(MonthEnd(now) - 1);
                season["can_purchase"] = !pass.IsPremium;
                data["season_info"] = season;

                JsonObject rewards = new JsonObject();
                foreach (bool isPremium in new[] { false, true })
                {
                    List<int> received = isPremium ? pass.PremiumReceived : pass.NormalReceived;
                    JsonArray list = new JsonArray();
                    for (int level = 2; level <= BATTLE_PASS_LEVEL_MAX; level++)
                    {
                        int[] reward = BattlePassReward(isPremium);
                        JsonObject row = new JsonObject();
                        row["reward_level"] = level;
                        row["reward_type"] = reward[0];
                        row["reward_detail_id"] = reward[1];
                        row["reward_number"] = reward[2];
                        row["is_received"] = received.Contains(level);
                        list.Add(row);
                    }
                    JsonObject track = new JsonObject();
                    track["reward"] = list;
                    rewards[isPremium ? "premium" : "normal"] = track;
                }
                data["reward_info"] = rewards;
                data["gauge_info"] = BattlePassGauge(pass);
                data["premium_appeal_level"] = new JsonArray(BATTLE_PASS_APPEAL_LEVELS.Select(l => (JsonNode)l).ToArray());
            });
            return Result(OK, user, data);
        }

        /// <summary>The premium pass on sale this season, for crystals.</summary>
        private JsonObject BattlePassItemList(Request request, User user)
        {
            JsonObject product = new JsonObject();
            product["id"] = BATTLE_PASS_PREMIUM_ID;
            product["season_id"] = BATTLE_PASS_SEASON_ID;
            product["name"] = "Premium Pass";
            product["price_crystal"] = BATTLE_PASS_PREMIUM_PRICE;
            product["description"] = "The premium track's rewards of every level reached.";
            JsonObject data = new JsonObject();
            data["premium_pass_description"] = "The premium pass gives the premium track's rewards:\\nthose of the levels reached at once, the others as they are reached.";
            data["products"] = new JsonArray(product);
            return Result(OK, user, data);
        }

        /// <summary>
        /// Buys the premium pass: the season's product, not yet bought, paid with crystals the user
        /// has (else refused, nothing taken); then the premium rewards of the levels reached, and
        /// the user's crystals and goods as they are now.
        /// </summary>
        private JsonObject BattlePassBuy(Request request, User user)
        {
            if (request.Int("season_id") != BATTLE_PASS_SEASON_ID || request.Int("id") != BATTLE_PASS_PREMIUM_ID)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int code = OK;
            List<int[]> given = null;
            _server.Users.Update(user, u =>
            {
                BattlePassState pass = BattlePassOf(u);
                if (pass.IsPremium)
                {
                    code = INVALID_PARAMETER;
                    return;
                }
                if (u.Crystal < BATTLE_PASS_PREMIUM_PRICE)
                {
                    code = NOT_ENOUGH_GOODS;
                    return;
                }
                u.Crystal -= BATTLE_PASS_PREMIUM_PRICE;
                pass.IsPremium = true;
                given = GiveReachedRewards(u);
            });
            if (code != OK)
            {
                return Result(code, user, null);
            }
            JsonObject achieved = new JsonObject();
            if (given.Count > 0)
            {
                JsonArray rewards = new JsonArray();
                foreach (int[] reward in given)
                {
                    rewards.Add(Goods(reward[0], reward[1], reward[2]));
                }
                achieved["battle_pass_reward_list"] = rewards;
            }
            JsonObject data = new JsonObject();
            data["achieved_info"] = achieved;
            data["reward_list"] = new JsonArray(Goods(GOODS_CRYSTAL, 0, user.Crystal), Goods(GOODS_RUPY, 0, user.Rupy), Goods(GOODS_RED_ETHER, 0, user.RedEther));
            return Result(OK, user, data);
        }

        private static JsonObject Goods(int type, long id, int number)
        {
            JsonObject row = new JsonObject();
            row["reward_type"] = type;
            row["reward_detail_id"] = id;
            row["reward_number"] = number;
            return row;
        }
    }
}
