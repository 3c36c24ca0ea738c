// Stand-in for the game server's answers to the screens my page opens that no other part of the
// stand-in keeps: friend battle invitations, the story's sections, the profile's wins and the
// rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddScreenApis()
        {
            _sessionApis["friend_battle/invitation_list"] = InvitationList;
            _sessionApis["story/section"] = StorySectionList;
            _sessionApis["profile/index"] = Profile;
            _sessionApis["ranking/get_viewable_ranking_period_list"] = RankingPeriods;
            _sessionApis["guild/info"] = GuildInfo;
            _sessionApis["replay/info"] = ReplayList;
            _sessionApis["ranking/master_point_rotation_info"] = (request, user) => MasterPointRanking(user, FORMAT_ROTATION);
            _sessionApis["ranking/master_point_unlimited_info"] = (request, user) => MasterPointRanking(user, FORMAT_UNLIMITED);
        }

        public sealed class StorySection
        {
            public int Id;
            public int CharaCount;
            /// <summary>Chooses a leader before its chapters (else the chapters are the section's own).</summary>
            public bool IsLeaderSelect;
        }

        /// <summary>The story's sections, in the order the story select shows them.</summary>
        public static readonly StorySection[] StorySections =
        {
            new StorySection { Id = 1, CharaCount = 8, IsLeaderSelect = true },
            new StorySection { Id = 2, CharaCount = 8, IsLeaderSelect = true },
            new StorySection { Id = 3, CharaCount = 1 },
        };

        /// <summary>
        /// friend_battle/invitation_list: the friends whose battle invitations wait for the user;
        /// the stand-in's players send none, so the list is empty.
        /// </summary>
        private JsonObject InvitationList(Request request, User user)
        {
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray();
            return answer;
        }

        /// <summary>profile/index: the user's wins of ranked battles, all formats together.</summary>
        private JsonObject Profile(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["user_rank_match_total_win"] = user.Ranks.Values.Sum(r => r.Wins);
            return Result(OK, user, data);
        }

        /// <summary>The players shown by a ranking at most.</summary>
        public const int RANKING_MAX = 100;

        /// <summary>
        /// ranking/master_point_*_info: the players with master points in the format, most first
        /// (at most RANKING_MAX), the user's own place, and the current period.
        /// </summary>
        private JsonObject MasterPointRanking(User user, int format)
        {
            List<User> ranked = _server.Users.All().Where(u => MasterPoint(u, format) > 0)
                .OrderByDescending(u => MasterPoint(u, format)).ThenBy(u => u.ViewerId).ToList();
            JsonArray ranking = new JsonArray();
            foreach (User player in ranked.Take(RANKING_MAX))
            {
                JsonObject row = new JsonObject();
                row["viewer_id"] = player.ViewerId;
                row["name"] = player.Name;
                row["ranking_rank"] = ranked.IndexOf(player) + 1;
                row["score"] = MasterPoint(player, format);
                row["emblem_id"] = player.EmblemId;
                row["degree_id"] = player.DegreeId;
                ranking.Add(row);
            }
            JsonObject myInfo = new JsonObject();
            if (MasterPoint(user, format) > 0)
            {
                myInfo["rank"] = ranked.IndexOf(ranked.First(u => u.ViewerId == user.ViewerId)) + 1;
                myInfo["score"] = MasterPoint(user, format);
                myInfo["viewer_id"] = user.ViewerId;
            }
            JsonObject data = new JsonObject();
            data["ranking"] = ranking;
            data["my_info"] = myInfo;
            data["reward_url"] = "";
            data["period"] = CurrentRankingPeriod();
            return Result(OK, user, data);
        }

        private static int MasterPoint(User user, int format)
        {
            RankState rank;
            return user.Ranks.TryGetValue(format, out rank) ? rank.MasterPoint : 0;
        }

        /// <summary>The stand-in's one ranking period a month: the current month.</summary>
        private static JsonObject CurrentRankingPeriod()
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            DateTimeOffset begin = new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, TimeSpan.Zero);
            JsonObject period = new JsonObject();
            period["id"] = now.Year * 100 + now.Month;
            period["begin_time"] = begin.ToUnixTimeSeconds();
            period["end_time"] = begin.AddMonths(1).ToUnixTimeSeconds() - 1;
            period["has_history"] = false;
            return period;
        }

        /// <summary>
        /// ranking/get_viewable_ranking_period_list: the periods each ranking may be viewed for;
        /// the stand-in runs one period a month, the current one, with no past ones kept.
        /// </summary>
        private JsonObject RankingPeriods(Request request, User user)
        {
            JsonObject data = new JsonObject();
            foreach (string ranking in new[] { "master", "rank_match_class", "sealed", "two_pick" })
            {
                data[ranking] = new JsonArray(CurrentRankingPeriod());
            }
            return Result(OK, user, data);
        }

        /// <summary>
        /// replay/info: the replays the user kept; the stand-in's battles keep none, so the list
        /// is empty.
        /// </summary>
        private JsonObject ReplayList(Request request, User user)
        {
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray();
            return answer;
        }

        public const int GUILD_MAX_MEMBER = 30;
        public const int GUILD_MAX_SUB_LEADER = 3;
        public const int GUILD_NOT_JOINING = 0;

        /// <summary>
        /// guild/info: the guilds' limits and the user's guild, if any (SocialApis keeps them), with
        /// no requests or invitations.
        /// </summary>
        private JsonObject GuildInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["max_member_num"] = GUILD_MAX_MEMBER;
            data["max_sub_leader_num"] = GUILD_MAX_SUB_LEADER;
            data["guild_status"] = GUILD_NOT_JOINING;
            data["join_request_count"] = 0;
            data["invite_count"] = 0;
            data["usable_stamp_list"] = new JsonArray();
            AddGuild(data, user);
            return Result(OK, user, data);
        }

        /// <summary>
        /// story/section: the story's sections, each with its image, text ids and characters; the
        /// stand-in keeps no story progress, so none is finished.
        /// </summary>
        private JsonObject StorySectionList(Request request, User user)
        {
            JsonArray sections = new JsonArray();
            foreach (StorySection section in StorySections)
            {
                JsonObject row = new JsonObject();
                row["section_id"] = section.Id;
                row["name"] = "story_section_title_" + section.Id.ToString("00");
                row["image_name"] = "story_section_" + section.Id.ToString("00");
                row["is_leader_select"] = section.IsLeaderSelect;
                row["is_finished"] = false;
                row["is_under_maintenance"] = false;
                row["released_chara_count"] = section.CharaCount;
                row["finished_chara_count"] = 0;
                row["back_ground_id"] = section.Id;
                row["is_skip_enabled"] = false;
                sections.Add(row);
            }
            JsonObject data = new JsonObject();
            data["section_list"] = sections;
            return Result(OK, user, data);
        }
    }
}
