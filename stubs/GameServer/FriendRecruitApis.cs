// Stand-in for the game server's friend recruit event: an old player (past the beginner period)
// recruits new players among its friends: a new player asks its friend by id, the old player
// accepts or refuses; the recruit missions count the relations made. Its gift is sold for crystals.
using System;
using System.Collections.Generic;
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

        /// <summary>The client's result codes of the event.</summary>
        public const int RECRUIT_ALREADY_RECRUITED = 99723;
        public const int RECRUIT_NOT_FRIEND = 99724;
        public const int RECRUIT_ALREADY_ASKED = 99725;
        public const int RECRUIT_TARGET_FULL = 99726;
        public const int RECRUIT_FULL = 99727;
        public const int RECRUIT_NO_MISSION = 99729;
        public const int RECRUIT_ASKED_BY_TARGET = 99731;

        /// <summary>
        /// The recruit missions by the recruit type: the mission type, its name, its levels' numbers
        /// required and rewards (goods type, id, number), and the count it keeps.
        /// </summary>
        private static readonly Tuple<int, int, string, int[], int[][], Func<User, int>>[] RecruitMissions =
        {
            Tuple.Create(RECRUIT_TYPE_OLD, 1, "Recruit {0} friends", new[] { 1, 3, 5 },
                new[] { new[] { GOODS_CRYSTAL, 0, 50 }, new[] { GOODS_CRYSTAL, 0, 100 }, new[] { GOODS_CRYSTAL, 0, 200 } }, (Func<User, int>)(u => u.Recruited.Count)),
            Tuple.Create(RECRUIT_TYPE_NEW, 2, "Be recruited by {0} friend", new[] { 1 },
                new[] { new[] { GOODS_RUPY, 0, 500 } }, (Func<User, int>)(u => u.Recruiter != 0 ? 1 : 0)),
        };

        /// <summary>A setting: the user of this viewer id counts as an old player whatever its sign-up (0: none).</summary>
        public static int RecruitOldPlayer;

        private void AddFriendRecruitApis()
        {
            _sessionApis["friend_recruit_activity"] = FriendRecruitActivity;
            _sessionApis["friend_recruit_gift"] = FriendRecruitGift;
            _sessionApis["friend_recruit_invite_handle"] = FriendRecruitInvite;
            _sessionApis["friend_recruit_accept_handle"] = FriendRecruitAccept;
            _sessionApis["friend_recruit_refuse_handle"] = FriendRecruitRefuse;
            _sessionApis["friend_recruit_mission_handle"] = FriendRecruitMission;
            _sessionApis["friend_recruit_buy_gift"] = FriendRecruitBuyGift;
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithRecruitBanner(myPage(request, user));
        }

        private static int RecruitType(User user, long now)
        {
            return IsBeginner(user, now) && user.ViewerId != RecruitOldPlayer ? RECRUIT_TYPE_NEW : RECRUIT_TYPE_OLD;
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
        /// friend_recruit_activity: the event of the month, the user's recruit type, its missions,
        /// the rewards shown, its relations (an old player's: the new players asking, then those
        /// recruited; a new player's: its recruiter, or the old players it asked) and (for an old
        /// player) its friends still new players and not recruited as the players it may recruit.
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
            data["mission"] = RecruitMissionRows(user, type);
            JsonArray preview = new JsonArray();
            foreach (int[] reward in RecruitRewardPreview)
            {
                preview.Add(RecruitRewardRow(reward));
            }
            data["reward_preview"] = preview;
            JsonArray relations = new JsonArray();
            if (type == RECRUIT_TYPE_OLD)
            {
                user.RecruitApplies.ForEach(id => AddRelationRow(relations, user, id, false));
                user.Recruited.ForEach(id => AddRelationRow(relations, user, id, true));
            }
            else if (user.Recruiter != 0)
            {
                AddRelationRow(relations, user, user.Recruiter, true);
            }
            else
            {
                _server.Users.All().Where(u => u.RecruitApplies.Contains(user.ViewerId)).ToList().ForEach(u => AddRelationRow(relations, user, u.ViewerId, false));
            }
            data["relation"] = relations;
            JsonArray candidates = new JsonArray();
            if (type == RECRUIT_TYPE_OLD)
            {
                foreach (User friend in user.Friends.Select(id => _server.Users.Find(id)).Where(u => u != null && RecruitType(u, now) == RECRUIT_TYPE_NEW && u.Recruiter == 0))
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
            data["purchase_count"] = user.RecruitGiftsBought;
            JsonArray rewards = new JsonArray();
            foreach (int[] reward in RecruitGiftRewards)
            {
                rewards.Add(RecruitRewardRow(reward));
            }
            data["reward_list"] = rewards;
            return Result(OK, user, data);
        }

        /// <summary>A relation's row: the other player, a friend or not, recruited (sure) or asking.</summary>
        private void AddRelationRow(JsonArray relations, User user, int viewerId, bool sure)
        {
            User other = _server.Users.Find(viewerId);
            if (other == null)
            {
                return;
            }
            JsonObject row = Friends.UserRow(other, true);
            row["is_friend"] = user.Friends.Contains(viewerId) ? 1 : 0;
            row["is_sure"] = sure ? 1 : 0;
            relations.Add(row);
        }

        /// <summary>The recruit missions of the user's type, a row a level: 0 running, 1 to be claimed, 2 claimed.</summary>
        private static JsonArray RecruitMissionRows(User user, int type)
        {
            JsonArray rows = new JsonArray();
            foreach (var mission in RecruitMissions.Where(m => m.Item1 == type))
            {
                int count = mission.Item6(user);
                for (int level = 1; level <= mission.Item4.Length; level++)
                {
                    int require = mission.Item4[level - 1];
                    int id = mission.Item2 * 100 + level;
                    JsonObject row = RecruitRewardRow(mission.Item5[level - 1]);
                    row["mission_id"] = id;
                    row["mission_type"] = mission.Item2;
                    row["mission_status"] = user.RecruitMissionsRewarded.Contains(id) ? 2 : count >= require ? 1 : 0;
                    row["name"] = string.Format(mission.Item3, require);
                    row["total_count"] = Math.Min(count, require);
                    row["require_number"] = require;
                    row["level"] = level;
                    row["max_level"] = mission.Item4.Length;
                    row["order_num"] = id;
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// friend_recruit_invite_handle: between two players who are each other's friends, a new
        /// player asks an old one to recruit it, or an old player invites a new one (who has asked
        /// it already: the old player is told to answer that). Neither may be recruited already,
        /// the old player not full, the same not asked twice.
        /// </summary>
        private JsonObject FriendRecruitInvite(Request request, User user)
        {
            long now = Now();
            User target = _server.Users.Find(request.Int("target_viewer_id"));
            if (target == null || target.ViewerId == user.ViewerId || RecruitType(user, now) == RecruitType(target, now))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (!user.Friends.Contains(target.ViewerId) || !target.Friends.Contains(user.ViewerId))
            {
                return Result(RECRUIT_NOT_FRIEND, user, null);
            }
            bool asking = RecruitType(user, now) == RECRUIT_TYPE_NEW;
            User old = asking ? target : user;
            User young = asking ? user : target;
            if (young.Recruiter != 0)
            {
                return Result(RECRUIT_ALREADY_RECRUITED, user, null);
            }
            if (old.Recruited.Count >= RECRUIT_MAX_BIND)
            {
                return Result(asking ? RECRUIT_TARGET_FULL : RECRUIT_FULL, user, null);
            }
            if (asking ? old.RecruitApplies.Contains(young.ViewerId) : old.RecruitInvites.Contains(young.ViewerId))
            {
                return Result(RECRUIT_ALREADY_ASKED, user, null);
            }
            if (!asking && old.RecruitApplies.Contains(young.ViewerId))
            {
                return Result(RECRUIT_ASKED_BY_TARGET, user, null);
            }
            _server.Users.Update(old, o => (asking ? o.RecruitApplies : o.RecruitInvites).Add(young.ViewerId));
            JsonObject data = new JsonObject();
            data["target_viewer_id"] = target.ViewerId;
            return Result(OK, user, data);
        }

        /// <summary>
        /// friend_recruit_accept_handle: the old player recruits a new player who asked it, unless
        /// another has recruited it meanwhile or the old player is full; the new player's other
        /// requests are dropped.
        /// </summary>
        private JsonObject FriendRecruitAccept(Request request, User user)
        {
            User target = _server.Users.Find(request.Int("target_viewer_id"));
            if (target == null || !user.RecruitApplies.Contains(target.ViewerId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (target.Recruiter != 0)
            {
                _server.Users.Update(user, u => u.RecruitApplies.Remove(target.ViewerId));
                return Result(RECRUIT_ALREADY_RECRUITED, user, null);
            }
            if (user.Recruited.Count >= RECRUIT_MAX_BIND)
            {
                return Result(RECRUIT_FULL, user, null);
            }
            _server.Users.Update(user, u => u.Recruited.Add(target.ViewerId));
            _server.Users.Update(target, t => t.Recruiter = user.ViewerId);
            foreach (User asked in _server.Users.All().Where(u => u.RecruitApplies.Contains(target.ViewerId)))
            {
                _server.Users.Update(asked, a => a.RecruitApplies.Remove(target.ViewerId));
            }
            JsonObject data = new JsonObject();
            data["target_viewer_id"] = target.ViewerId;
            return Result(OK, user, data);
        }

        /// <summary>friend_recruit_refuse_handle: the old player turns down a new player's request.</summary>
        private JsonObject FriendRecruitRefuse(Request request, User user)
        {
            int targetId = request.Int("target_viewer_id");
            if (!user.RecruitApplies.Contains(targetId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.RecruitApplies.Remove(targetId));
            JsonObject data = new JsonObject();
            data["target_viewer_id"] = targetId;
            return Result(OK, user, data);
        }

        /// <summary>
        /// friend_recruit_mission_handle: the reward of the mission's level (type and level 0: of
        /// every mission to be claimed) is given; the missions, what was received and the totals.
        /// </summary>
        private JsonObject FriendRecruitMission(Request request, User user)
        {
            int type = RecruitType(user, Now());
            int missionType = request.Int("mission_type");
            int level = request.Int("level");
            List<int[]> given = new List<int[]>();
            foreach (var mission in RecruitMissions.Where(m => m.Item1 == type && (missionType == 0 || m.Item2 == missionType)))
            {
                int count = mission.Item6(user);
                for (int l = 1; l <= mission.Item4.Length; l++)
                {
                    int id = mission.Item2 * 100 + l;
                    if ((missionType == 0 || l == level) && count >= mission.Item4[l - 1] && !user.RecruitMissionsRewarded.Contains(id))
                    {
                        int[] reward = mission.Item5[l - 1];
                        _server.Users.Update(user, u =>
                        {
                            Grant(u, reward[0], reward[1], reward[2]);
                            u.RecruitMissionsRewarded.Add(id);
                        });
                        given.Add(reward);
                    }
                }
            }
            if (given.Count == 0)
            {
                return Result(RECRUIT_NO_MISSION, user, null);
            }
            JsonObject data = new JsonObject();
            data["mission"] = RecruitMissionRows(user, type);
            data["total_receive_count_list"] = RecruitReceivedRows(given);
            data["reward_list"] = RecruitTotalRows(user, given);
            return Result(OK, user, data);
        }

        /// <summary>
        /// friend_recruit_buy_gift: the gift of the user's recruit type, bought with crystals while
        /// the limit allows; a user without the crystals is refused.
        /// </summary>
        private JsonObject FriendRecruitBuyGift(Request request, User user)
        {
            if (user.RecruitGiftsBought >= RECRUIT_GIFT_LIMIT)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (user.Crystal < RECRUIT_GIFT_PRICE)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u =>
            {
                Pay(u, GOODS_CRYSTAL, 0, RECRUIT_GIFT_PRICE);
                foreach (int[] reward in RecruitGiftRewards)
                {
                    Grant(u, reward[0], reward[1], reward[2]);
                }
                u.RecruitGiftsBought++;
            });
            JsonObject data = new JsonObject();
            data["currency_type"] = GOODS_CRYSTAL;
            data["currency_id"] = 0;
            data["after_currency_count"] = user.Crystal;
            data["total_receive_count_list"] = RecruitReceivedRows(RecruitGiftRewards);
            data["reward_list"] = RecruitTotalRows(user, RecruitGiftRewards);
            return Result(OK, user, data);
        }

        private static JsonArray RecruitReceivedRows(IEnumerable<int[]> rewards)
        {
            JsonArray rows = new JsonArray();
            foreach (int[] reward in rewards)
            {
                JsonObject row = new JsonObject();
                row["reward_type"] = reward[0];
                row["reward_detail_id"] = reward[1];
                row["reward_count"] = reward[2];
                row["item_type"] = 0;
                row["is_usable"] = false;
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>The user's totals of the goods received, as the client updates its goods from.</summary>
        private static JsonArray RecruitTotalRows(User user, IEnumerable<int[]> rewards)
        {
            JsonArray rows = new JsonArray();
            foreach (int[] reward in rewards)
            {
                rows.Add(RecruitRewardRow(new[] { reward[0], reward[1], GoodsTotal(user, reward[0], reward[1]) }));
            }
            return rows;
        }
    }
}
