// Stand-in for the game server's activities: the cheer activity (two camps, each player in one,
// gathering the camp's currency and exchanging it for the camps' prizes), the beginner missions
// (counted from the user's state, each cleared one's reward sent to the present box) and my page's
// banners that offer them and the share event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The cheer activity the server runs, of the month (activity_type 1: camps of rank battles).</summary>
        public const int CHEER_ACTIVITY_ID = 1;
        public const int CHEER_ACTIVITY_TYPE = 1;

        /// <summary>Each camp's currency, an item (camp 1's, camp 2's).</summary>
        public static readonly int[] CHEER_CURRENCY_IDS = { 20001, 20002 };

        /// <summary>The currency a player finds in its camp's purse on joining it.</summary>
        public const int CHEER_JOIN_CURRENCY = 50;

        /// <summary>The exchange id of each camp's prizes: 100 + the camp.</summary>
        public const int CHEER_EXCHANGE_ID = 100;

        /// <summary>A camp's product that turns one of the player's own camp's currency into one of the other's (the client's IsCurrencyProduct).</summary>
        public const int CHEER_CURRENCY_PRODUCT_JOB = -2;

        /// <summary>The beginner missions' schedule id and how long after its sign-up a player is a beginner.</summary>
        public const int BEGINNER_SCHEDULE_ID = 1;
        public static readonly TimeSpan BEGINNER_PERIOD = TimeSpan.FromDays(14);

        /// <summary>The banners (and the share event's banner image) my page shows of the activities.</summary>
        public const string CHEER_BANNER = "cheer_activity";
        public const string BEGINNER_BANNER = "beginner_mission";
        public const string SHARE_EVENT_BANNER = "share_event";

        /// <summary>
        /// The beginner missions: the mission's id, its name, what it takes, how far the user is,
        /// and its reward (goods type, id, number).
        /// </summary>
        private static readonly Tuple<int, string, int, Func<User, int>, int[]>[] BeginnerMissions =
        {
            Tuple.Create(1, "Finish the tutorial", 1, (Func<User, int>)(u => u.TutorialStep >= TUTORIAL_CLEAR_STEP ? 1 : 0), new[] { GOODS_RUPY, 0, 100 }),
            Tuple.Create(2, "Build a deck of your own", 1, (Func<User, int>)(u => u.Decks.Count), new[] { GOODS_RUPY, 0, 100 }),
            Tuple.Create(3, "Clear a story chapter", 1, (Func<User, int>)(u => u.StoriesFinished.Count), new[] { GOODS_RUPY, 0, 100 }),
            Tuple.Create(BEGINNER_FRIEND_MISSION, "Make a friend", 1, (Func<User, int>)(u => u.Friends.Count), new[] { GOODS_CRYSTAL, 0, 50 }),
        };

        /// <summary>The beginner mission of a friend made, whose row names the friend.</summary>
        public const int BEGINNER_FRIEND_MISSION = 4;

        /// <summary>The friend missions: friends made, and each one's reward.</summary>
        private static readonly Tuple<int, string, int, Func<User, int>, int[]>[] FriendMissions =
        {
            Tuple.Create(101, "Make 3 friends", 3, (Func<User, int>)(u => u.Friends.Count), new[] { GOODS_RUPY, 0, 300 }),
            Tuple.Create(102, "Make 5 friends", 5, (Func<User, int>)(u => u.Friends.Count), new[] { GOODS_CRYSTAL, 0, 100 }),
        };

        private void AddActivityApis()
        {
            _sessionApis["activity_cheer_info"] = CheerInfo;
            Func<Request, User, JsonObject> exchangeBuy = _sessionApis["exchange_buy"];
            _sessionApis["exchange_buy"] = (request, user) => CheerProduct(request.Int("product_id")) != null ? CheerExchangeBuy(request, user) : exchangeBuy(request, user);
            _sessionApis["beginner_mission/info"] = BeginnerMissionInfo;
            // the beginner mission's friend request is the friend screen's
            _sessionApis["beginner_mission/send_apply"] = (request, user) => _sessionApis["friend/send_apply"](request, user);
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithActivityBanners(myPage(request, user), user);
        }

        /// <summary>The player's camp: the viewer id's parity shares the players out between the two.</summary>
        public static int CheerCamp(User user)
        {
            return 1 + user.ViewerId % 2;
        }

        /// <summary>
        /// The products of the camp's exchange: its currency product (one of the camp's currency
        /// for one of the other's), rupies and red ether, each paid in the camp's currency.
        /// </summary>
        private static List<JsonObject> CheerProducts(int camp)
        {
            int other = CHEER_CURRENCY_IDS[2 - camp];
            int baseId = 1000 * (CHEER_EXCHANGE_ID + camp);
            return new List<JsonObject>
            {
                CheerProductRow(baseId + 1, camp, "Nt_Activity_currency", 1, 0, CHEER_CURRENCY_PRODUCT_JOB, GOODS_ITEM, other, 1),
                CheerProductRow(baseId + 2, camp, "Nt_Activity_rupy", 10, 3, 0, GOODS_RUPY, 0, 100),
                CheerProductRow(baseId + 3, camp, "Nt_Activity_red_ether", 30, 1, 0, GOODS_RED_ETHER, 0, 50),
            };
        }

        private static JsonObject CheerProductRow(int productId, int camp, string name, int price, int limit, int job, int rewardType, long rewardId, int rewardNumber)
        {
            JsonObject row = new JsonObject();
            row["product_id"] = productId;
            row["exchange_id"] = CHEER_EXCHANGE_ID + camp;
            row["product_name"] = name;
            row["product_count"] = 1;
            row["item_image"] = "";
            row["item_icon"] = "";
            row["product_classifier"] = "";
            row["price"] = price;
            row["purchase_limit"] = limit;
            row["discount_price"] = "";
            row["discount_start_time"] = "";
            row["discount_end_time"] = "";
            row["stamp_job_id"] = job;
            JsonObject reward = new JsonObject();
            reward["reward_type"] = rewardType;
            reward["reward_detail_id"] = rewardId;
            reward["reward_number"] = rewardNumber;
            row["rewards"] = new JsonArray(reward);
            return row;
        }

        /// <summary>The camp (1 or 2) whose exchange sells the product, with the product; null when none does.</summary>
        private static Tuple<int, JsonObject> CheerProduct(int productId)
        {
            for (int camp = 1; camp <= 2; camp++)
            {
                JsonObject product = CheerProducts(camp).FirstOrDefault(p => (int)p["product_id"] == productId);
                if (product != null)
                {
                    return Tuple.Create(camp, product);
                }
            }
            return null;
        }

        /// <summary>The player joins its camp the first time it looks at the activity: the camp's purse is given.</summary>
        private void JoinCheerCamp(User user)
        {
            int currency = CHEER_CURRENCY_IDS[CheerCamp(user) - 1];
            if (!user.Items.ContainsKey(currency))
            {
                _server.Users.Update(user, u => u.Items[currency] = CHEER_JOIN_CURRENCY);
            }
        }

        /// <summary>
        /// activity_cheer_info: the activity of the month, both camps (name, currency, prizes with
        /// what the user bought of each), the currency each camp's players hold, the user's camp
        /// and its currency.
        /// </summary>
        private JsonObject CheerInfo(Request request, User user)
        {
            JoinCheerCamp(user);
            long now = Now();
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
            DateTimeOffset begin = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset);
            JsonObject data = new JsonObject();
            data["activity_id"] = CHEER_ACTIVITY_ID;
            data["activity_type"] = CHEER_ACTIVITY_TYPE;
            data["info_url"] = "";
            data["img_name"] = CHEER_BANNER;
            data["img_name_2"] = CHEER_BANNER;
            data["title_1"] = "Nt_Activity_title_1";
            data["title_2"] = "Nt_Activity_title_2";
            data["begin_time"] = begin.ToUnixTimeSeconds();
            data["end_time"] = begin.AddMonths(1).ToUnixTimeSeconds();
            List<User> users = _server.Users.All();
            for (int camp = 1; camp <= 2; camp++)
            {
                int currency = CHEER_CURRENCY_IDS[camp - 1];
                JsonObject info = new JsonObject();
                info["camp_name"] = "Nt_Activity_camp_" + camp;
                JsonObject currencyInfo = new JsonObject();
                currencyInfo["currency_type"] = GOODS_ITEM;
                currencyInfo["currency_id"] = currency;
                info["currency_info"] = currencyInfo;
                info["img_name"] = "";
                info["img_name_2"] = "";
                JsonArray products = new JsonArray();
                foreach (JsonObject product in CheerProducts(camp))
                {
                    product["user_product_count"] = Bought(user.ExchangePurchases, (int)product["product_id"]);
                    products.Add(product);
                }
                info["product_list"] = products;
                data["camp_" + camp + "_info"] = info;
                data["camp_" + camp + "_all_currency"] = users.Where(u => CheerCamp(u) == camp).Sum(u => (long)Holding(u, GOODS_ITEM, currency));
            }
            data["my_camp"] = CheerCamp(user);
            data["my_currency_count"] = Holding(user, GOODS_ITEM, CHEER_CURRENCY_IDS[CheerCamp(user) - 1]);
            return Result(OK, user, data);
        }

        /// <summary>
        /// exchange_buy of a cheer prize: buy_count of it for its price each in its camp's
        /// currency, refused past its purchase limit or when the user holds too little; its
        /// rewards given. after_product_count is the number bought, as the activity's exchange reads it.
        /// </summary>
        private JsonObject CheerExchangeBuy(Request request, User user)
        {
            Tuple<int, JsonObject> found = CheerProduct(request.Int("product_id"));
            int productId = (int)found.Item2["product_id"];
            int count = request.Int("buy_count");
            int limit = (int)found.Item2["purchase_limit"];
            int bought = Bought(user.ExchangePurchases, productId);
            int currency = CHEER_CURRENCY_IDS[found.Item1 - 1];
            int cost = (int)found.Item2["price"] * count;
            if (count <= 0 || limit > 0 && bought + count > limit)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (Holding(user, GOODS_ITEM, currency) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            JsonObject reward = (JsonObject)((JsonArray)found.Item2["rewards"])[0];
            int type = (int)reward["reward_type"];
            long id = (long)reward["reward_detail_id"];
            int number = (int)reward["reward_number"] * count;
            _server.Users.Update(user, u =>
            {
                Pay(u, GOODS_ITEM, currency, cost);
                Grant(u, type, id, number);
                u.ExchangePurchases[productId] = bought + count;
            });
            JsonObject received = new JsonObject();
            received["reward_type"] = type;
            received["reward_detail_id"] = id;
            received["reward_count"] = number;
            received["item_type"] = 0;
            received["is_usable"] = false;
            JsonObject crystals = new JsonObject();
            crystals["total_crystal"] = user.Crystal;
            crystals["free_crystal"] = user.Crystal;
            crystals["crystal"] = 0;
            crystals["red_ether"] = user.RedEther;
            crystals["rupy"] = user.Rupy;
            JsonObject data = new JsonObject();
            data["total_receive_count_list"] = new JsonArray(received);
            data["reward_list"] = new JsonArray(ExchangeGoodsRow(GOODS_ITEM, currency, Holding(user, GOODS_ITEM, currency)), ExchangeGoodsRow(type, id, GoodsTotal(user, type, id)));
            data["after_product_count"] = bought + count;
            data["after_currency_count"] = Holding(user, GOODS_ITEM, currency);
            data["user_trigger_limit"] = 0;
            data["user_crystal_count"] = crystals;
            return Result(OK, user, data);
        }

        /// <summary>True while the user is a beginner: its sign-up within the beginner period.</summary>
        private static bool IsBeginner(User user, long now)
        {
            return now - user.CreatedAt < (long)BEGINNER_PERIOD.TotalSeconds;
        }

        /// <summary>
        /// beginner_mission/info: the schedule (the user's beginner period), the beginner missions
        /// while the user is a beginner, and the friend missions; each mission's progress from the
        /// user's state. A mission cleared for the first time sends its reward to the present box;
        /// the friend mission's row names the friend made or asked (null: none yet).
        /// </summary>
        private JsonObject BeginnerMissionInfo(Request request, User user)
        {
            long now = Now();
            _server.Users.Update(user, u =>
            {
                foreach (Tuple<int, string, int, Func<User, int>, int[]> mission in BeginnerMissions.Concat(FriendMissions))
                {
                    if (mission.Item4(u) >= mission.Item3 && !u.BeginnerMissionsRewarded.Contains(mission.Item1))
                    {
                        u.BeginnerMissionsRewarded.Add(mission.Item1);
                        PresentBox.Add(u, mission.Item5[0], mission.Item5[1], mission.Item5[2], mission.Item2, now);
                    }
                }
            });
            JsonObject schedule = new JsonObject();
            schedule["id"] = BEGINNER_SCHEDULE_ID;
            schedule["begin_time"] = PresentBox.ServerTimeText(user.CreatedAt);
            schedule["end_time"] = PresentBox.ServerTimeText(user.CreatedAt + (long)BEGINNER_PERIOD.TotalSeconds);
            JsonObject data = new JsonObject();
            data["schedule"] = schedule;
            if (IsBeginner(user, now))
            {
                data["beginner_mission_info"] = BeginnerMissionRows("Nt_BeginnerMission_description", BeginnerMissions, user, true);
            }
            data["friend_mission_info"] = BeginnerMissionRows("Nt_FriendMission_description", FriendMissions, user, false);
            return Result(OK, user, data);
        }

        private JsonObject BeginnerMissionRows(string description, Tuple<int, string, int, Func<User, int>, int[]>[] missions, User user, bool withFriend)
        {
            JsonArray list = new JsonArray();
            foreach (Tuple<int, string, int, Func<User, int>, int[]> mission in missions)
            {
                JsonObject row = new JsonObject();
                row["require_number"] = mission.Item3;
                row["total_count"] = Math.Min(mission.Item3, mission.Item4(user));
                row["mission_name"] = mission.Item2;
                JsonObject reward = new JsonObject();
                reward["reward_type"] = mission.Item5[0];
                reward["reward_detail_id"] = mission.Item5[1];
                reward["reward_number"] = mission.Item5[2];
                row["reward_list"] = new JsonArray(reward);
                if (withFriend && mission.Item1 == BEGINNER_FRIEND_MISSION)
                {
                    row["user_info"] = BeginnerFriendRow(user);
                }
                list.Add(row);
            }
            JsonObject info = new JsonObject();
            info["description"] = description;
            info["mission_list"] = list;
            return info;
        }

        /// <summary>The user's first friend, else the first player it asked (with the request's id), else null.</summary>
        private JsonObject BeginnerFriendRow(User user)
        {
            User friend = user.Friends.Select(id => _server.Users.Find(id)).FirstOrDefault(u => u != null);
            if (friend != null)
            {
                return Friends.UserRow(friend, true);
            }
            FriendApply apply = user.SentApplies.FirstOrDefault(a => _server.Users.Find(a.ViewerId) != null);
            if (apply == null)
            {
                return null;
            }
            JsonObject row = Friends.UserRow(_server.Users.Find(apply.ViewerId), false);
            row["apply_id"] = apply.ApplyId;
            return row;
        }

        /// <summary>
        /// My page's banners of the activities: the cheer activity's and, while the user is a
        /// beginner, the beginner missions' among my page's banners; the share event's among the
        /// channel's banners.
        /// </summary>
        private JsonObject WithActivityBanners(JsonObject answer, User user)
        {
            JsonObject data = answer["data"] as JsonObject;
            if (data == null)
            {
                return answer;
            }
            JsonArray banners = data["banner"] as JsonArray ?? new JsonArray();
            banners.Add(ActivityBanner(CHEER_BANNER, "nt_cheer_activity", ""));
            if (IsBeginner(user, Now()))
            {
                banners.Add(ActivityBanner(BEGINNER_BANNER, "beginner_mission", ""));
            }
            data["banner"] = banners;
            JsonArray channel = data["banner_zenvalor"] as JsonArray ?? new JsonArray();
            JsonObject share = new JsonObject();
            share["id"] = 10;
            share["banner_image_link"] = "http://" + _server.HostAndPort + Server.PatchPath + "banner/" + SHARE_EVENT_BANNER + ".png";
            share["tag_type"] = 0;
            share["click"] = "ntshare_event";
            share["status"] = "";
            channel.Add(share);
            data["banner_zenvalor"] = channel;
            return answer;
        }

        private JsonObject ActivityBanner(string image, string click, string status)
        {
            JsonObject banner = new JsonObject();
            banner["image_name"] = "http://" + _server.HostAndPort + Server.PatchPath + "banner/" + image + ".png";
            banner["click"] = click;
            banner["status"] = status;
            return banner;
        }
    }
}
