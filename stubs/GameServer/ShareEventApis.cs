// Stand-in for the game server's share event: the shares every player made count together
// towards the event's reward levels; a player who took part (its own shares, its rank) takes
// each level's reward once. The channel's share buttons are open by a setting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The share event the server runs, of the month (its view in the client's ntshare_event_viewsetting).</summary>
        public const int SHARE_EVENT_ID = 1;

        /// <summary>What taking part asks of a player: its own shares and its highest rank.</summary>
        public const int SHARE_EVENT_MIN_SHARES = 0;
        public const int SHARE_EVENT_MIN_RANK = 1;

        /// <summary>The event's levels: the level, the shares of all players it takes, and its reward (goods type, id, number).</summary>
        private static readonly int[][] ShareEventLevels =
        {
            new[] { 1, 10, GOODS_SLEEVE, 3000012, 1 },
            new[] { 2, 20, GOODS_SKIN, 101, 1 },
            new[] { 3, 50, GOODS_SKIN, 201, 1 },
        };

        /// <summary>The channel's share buttons (WEIXIN_SHARE_BUTTON, bit 18; WEIBO_SHARE_BUTTON, bit 30).</summary>
        public const long SHARE_SWITCH = 1L << 18 | 1L << 30;

        /// <summary>A setting: the channel's share buttons are open (off: the share event is told closed).</summary>
        public static bool ShareOpen;

        /// <summary>A setting: the shares the event counted of players elsewhere, before this server's users' own.</summary>
        public static long ShareEventShares;

        /// <summary>The channel's optional functions, the share buttons with them when open, and the phone binding and the card share to friends when open.</summary>
        public static long ChannelSwitch
        {
            get { return (ShareOpen ? CHANNEL_SWITCH | SHARE_SWITCH : CHANNEL_SWITCH) | PhoneBindSwitch | FriendCardShareSwitch; }
        }

        private void AddShareEventApis()
        {
            _sessionApis["share/info"] = (request, user) => Result(OK, user, ShareEventInfo(user));
            _sessionApis["share/receive_reward"] = ShareEventReceiveReward;
            _sessionApis["nt_share_mission_task"] = ShareMission;
        }

        /// <summary>The shares counted: those of players elsewhere and of every user here.</summary>
        private long ShareEventTotal()
        {
            return ShareEventShares + _server.Users.All().Sum(u => (long)u.ShareCount);
        }

        private static bool SharedEnough(User user)
        {
            return user.ShareCount >= SHARE_EVENT_MIN_SHARES && user.Ranks.Values.Select(r => r.Rank).DefaultIfEmpty(0).Max() >= SHARE_EVENT_MIN_RANK;
        }

        /// <summary>
        /// The event of the month: its period, what taking part asks, the user's shares and all
        /// players', and its levels, each with its reward and whether the user took it.
        /// </summary>
        private JsonObject ShareEventInfo(User user)
        {
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(Now()).ToOffset(PresentBox.ServerZone);
            DateTimeOffset begin = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset);
            JsonObject data = new JsonObject();
            data["activity_id"] = SHARE_EVENT_ID;
            data["begin_time"] = begin.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            data["end_time"] = begin.AddMonths(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            data["min_rank"] = SHARE_EVENT_MIN_RANK;
            data["min_share_time"] = SHARE_EVENT_MIN_SHARES;
            data["my_share_time"] = user.ShareCount;
            data["share_time"] = ShareEventTotal();
            JsonArray rewards = new JsonArray();
            foreach (int[] level in ShareEventLevels)
            {
                JsonObject row = new JsonObject();
                row["level"] = level[0];
                row["progress"] = level[1];
                row["reward_type"] = level[2];
                row["reward_detail_id"] = level[3];
                row["reward_number"] = level[4];
                row["has_got"] = user.ShareRewardsReceived.Contains(level[0]);
                rewards.Add(row);
            }
            data["rewards"] = rewards;
            return data;
        }

        /// <summary>
        /// share/receive_reward: the level's reward of the event, given once, when the shares of all
        /// players have reached it and the user took part; the event again.
        /// </summary>
        private JsonObject ShareEventReceiveReward(Request request, User user)
        {
            int[] level = ShareEventLevels.FirstOrDefault(l => l[0] == request.Int("level"));
            if (request.Int("activity_id") != SHARE_EVENT_ID || level == null || user.ShareRewardsReceived.Contains(level[0])
                || ShareEventTotal() < level[1] || !SharedEnough(user))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                Grant(u, level[2], level[3], level[4]);
                u.ShareRewardsReceived.Add(level[0]);
            });
            return Result(OK, user, ShareEventInfo(user));
        }

        /// <summary>nt_share_mission_task: a share the player made is counted (no reward of its own here).</summary>
        private JsonObject ShareMission(Request request, User user)
        {
            _server.Users.Update(user, u => u.ShareCount++);
            return Result(OK, user, new JsonObject());
        }
    }
}
