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
            _sessionApis["replay/detail"] = ReplayDetail;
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
        /// replay/info: the finished network battles the node kept that the user played, the
        /// latest first, each as the user saw it (the other side its opponent).
        /// </summary>
        private JsonObject ReplayList(Request request, User user)
        {
            JsonArray items = new JsonArray();
            foreach (NodeBattles.ReplayRecord record in _server.Battles.FindReplays(user.ViewerId))
            {
                int self = record.ViewerId(0) == user.ViewerId ? 0 : 1;
                JsonObject opponent = record.Players[1 - self];
                JsonObject item = ReplayHead(record, user);
                item["class_id"] = record.Players[self]["classId"]?.DeepClone();
                item["opponent_name"] = opponent["name"]?.DeepClone();
                item["opponent_class_id"] = opponent["classId"]?.DeepClone();
                item["opponent_country_code"] = "";
                item["opponent_emblem_id"] = (opponent["emblemId"] ?? 0).ToString();
                item["opponent_degree_id"] = (opponent["degreeId"] ?? 0).ToString();
                item["battle_start_time"] = CstTime(record.StartedAt);
                items.Add(item);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = items;
            return answer;
        }

        /// <summary>
        /// replay/detail: a kept battle as the viewer of the request played it: both players
        /// (the viewer's side first), their decks, the seed and field, who went first, and both
        /// sides' messages as the watch playlist carries them. A battle the viewer did not play,
        /// or none of the id, is an invalid parameter.
        /// </summary>
        private JsonObject ReplayDetail(Request request, User user)
        {
            long battleId;
            long.TryParse(request.Text("battle_id"), out battleId);
            int viewerId = request.Int("viewer_id") != 0 ? request.Int("viewer_id") : user.ViewerId;
            NodeBattles.ReplayRecord record = _server.Battles.FindReplay(battleId);
            if (record == null || record.ViewerId(0) != viewerId && record.ViewerId(1) != viewerId)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int self = record.ViewerId(0) == viewerId ? 0 : 1;
            JsonObject data = ReplayHead(record, _server.Users.Find(viewerId) ?? user);
            data["seed"] = record.Players[0]["seed"]?.DeepClone();
            data["field_id"] = record.Players[0]["fieldId"]?.DeepClone();
            data["first_turn"] = record.ViewerId(0);
            data["is_two_pick"] = 0;
            AddReplayPlayer(data, "", record.Players[self]);
            AddReplayPlayer(data, "opponent_", record.Players[1 - self]);
            JsonObject plays = new JsonObject();
            plays["uri"] = "Watch";
            plays["playlist"] = _server.Battles.Playlist(record);
            data["play_list"] = plays;
            return Result(OK, user, data);
        }

        /// <summary>What the list and the detail both tell of a kept battle: its id, kind, format and whether the user won.</summary>
        private static JsonObject ReplayHead(NodeBattles.ReplayRecord record, User user)
        {
            JsonObject head = new JsonObject();
            head["battle_id"] = record.BattleId;
            head["battle_type"] = REPLAY_BATTLE_TYPE_FREE;
            head["deck_format"] = record.DeckFormat;
            head["is_win"] = record.WinnerViewerId == user.ViewerId ? 1 : 0;
            return head;
        }

        /// <summary>A player of a kept battle under the detail's keys (prefix "" for the viewer, "opponent_" for the other).</summary>
        private static void AddReplayPlayer(JsonObject data, string prefix, JsonObject info)
        {
            string[,] keys =
            {
                { "viewer_id", "viewerId" }, { "name", "name" }, { "chara_id", "charaId" }, { "class_id", "classId" },
                { "sleeve_id", "sleeveId" }, { "rank", "rank" }, { "degree_id", "degreeId" }, { "emblem_id", "emblemId" },
                { "battle_point", "battlePoint" }, { "deck", "deck" },
            };
            for (int i = 0; i < keys.GetLength(0); i++)
            {
                JsonNode value = info[keys[i, 1]];
                if (value != null)
                {
                    data[prefix + keys[i, 0]] = value.DeepClone();
                }
            }
            data[prefix + "country_code"] = "";
        }

        /// <summary>The battle type of the replays kept here (the client's NetworkDefine.ServerBattleType.Free).</summary>
        public const int REPLAY_BATTLE_TYPE_FREE = 1;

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
