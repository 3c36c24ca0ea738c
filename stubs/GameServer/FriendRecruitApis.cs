// Stand-in for the game server's friend recruit event: an old player (past the beginner period)
// recruits new players among its friends, a new player is recruited. Its gift is offered for
// crystals. No recruit relation is made here: the invite, accept and refuse answers are not
// given, so the relation list is empty.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The recruit types: a new player, and an old one who recruits (the client's SelfType 3).</summary>
        public const int RECRUIT_TYPE_NEW = 1;
        public const int RECRUIT_TYPE_OLD = 3;

        /// <summary>The new players an old player may recruit.</summary>
        public const int RECRUIT_MAX_BIND = 5;

        /// <summary>The recruit gift: its price in crystals, the purchases allowed, and its rewards (goods type, id, number).</summary>
        public const int RECRUIT_GIFT_PRICE = 100;
        public const int RECRUIT_GIFT_LIMIT = 1;
        private static readonly int[][] RecruitGiftRewards = { new[] { GOODS_RUPY, 0, 1000 }, new[] { GOODS_RED_ETHER, 0, 100 } };

        /// <summary>The reward an old player is shown for the players it recruits.</summary>
        private static readonly int[][] RecruitRewardPreview = { new[] { GOODS_CRYSTAL, 0, 100 }, new[] { GOODS_RUPY, 0, 500 } };

        private void AddFriendRecruitApis()
        {
            _sessionApis["friend_recruit_activity"] = FriendRecruitActivity;
            _sessionApis["friend_recruit_gift"] = FriendRecruitGift;
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithRecruitBanner(myPage(request, user));
        }

        private static int RecruitType(User user, long now)
        {
            return IsBeginner(user, now) ? RECRUIT_TYPE_NEW : RECRUIT_TYPE_OLD;
        }

        /// <summary>My page's banner of the event.</summary>
        private JsonObject WithRecruitBanner(JsonObject answer)
        {
            JsonObject data = answer["data"] as JsonObject;
            if (data != null)
            {
                JsonArray banners = data["banner"] as JsonArray ?? new JsonArray();
                banners.Add(ActivityBanner("friend_recruit", "nt_friendrecruit_activity", ""));
                data["banner"] = banners;
            }
            return answer;
        }

        /// <summary>
        /// friend_recruit_activity: the event of the month, the user's recruit type, the rewards
        /// shown, no relation made, and (for an old player) its friends still beginners as the
        /// players it may recruit.
        /// </summary>
        private JsonObject FriendRecruitActivity(Request request, User user)
        {
            long now = Now();
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
            DateTimeOffset begin = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset);
            int type = RecruitType(user, now);
            JsonObject data = new JsonObject();
            data["bg_texture_name"] = "friend_recruit_bg";
            data["character_id"] = "01";
            data["recruit_type"] = type;
            data["max_bind_count"] = RECRUIT_MAX_BIND;
            data["recruit_begin_time"] = begin.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            data["recruit_end_time"] = begin.AddMonths(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            data["mission"] = new JsonArray();
            JsonArray preview = new JsonArray();
            foreach (int[] reward in RecruitRewardPreview)
            {
                preview.Add(RecruitRewardRow(reward));
            }
            data["reward_preview"] = preview;
            data["relation"] = new JsonArray();
            JsonArray candidates = new JsonArray();
            if (type == RECRUIT_TYPE_OLD)
            {
                foreach (User friend in user.Friends.Select(id => _server.Users.Find(id)).Where(u => u != null && IsBeginner(u, now)))
                {
                    JsonObject row = Friends.UserRow(friend, true);
                    row["is_friend"] = 1;
                    row["is_sure"] = 0;
                    candidates.Add(row);
                }
            }
            data["candidate"] = candidates;
            return Result(OK, user, data);
        }

        private static JsonObject RecruitRewardRow(int[] reward)
        {
            JsonObject row = new JsonObject();
            row["reward_type"] = reward[0];
            row["reward_detail_id"] = reward[1];
            row["reward_number"] = reward[2];
            return row;
        }

        /// <summary>friend_recruit_gift: the gift of the player's type, its price, limit and what the user bought of it.</summary>
        private JsonObject FriendRecruitGift(Request request, User user)
        {
            int goodsId = request.Int("player_type");
            JsonObject data = new JsonObject();
            data["goods_id"] = goodsId.ToString();
            data["currency_type"] = GOODS_CRYSTAL;
            data["currency_id"] = 0;
            data["price"] = RECRUIT_GIFT_PRICE;
            data["purchase_limit"] = RECRUIT_GIFT_LIMIT;
            data["purchase_count"] = 0;
            JsonArray rewards = new JsonArray();
            foreach (int[] reward in RecruitGiftRewards)
            {
                rewards.Add(RecruitRewardRow(reward));
            }
            data["reward_list"] = rewards;
            return Result(OK, user, data);
        }
    }
}
