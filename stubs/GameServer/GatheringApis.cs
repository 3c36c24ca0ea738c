// Stand-in for the game server's gatherings (conventions players hold among themselves): a
// gathering made by its owner with its rules, found by its id, entered and left by others, ended
// by its owner, with its chat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The client's GatheringInfo.eState: before the gathering's battles, during them, after them.</summary>
        public const int GATHERING_BEFORE_BATTLE = 1;
        public const int GATHERING_ACTIVE_BATTLE = 2;
        public const int GATHERING_AFTER_BATTLE = 3;
        /// <summary>The client's ChatMessageInfo.eMessageType of a room offered in the chat, and of the battles' start.</summary>
        public const int CHAT_MESSAGE_ROOM_MATCH = 10;
        public const int CHAT_MESSAGE_GATHERING_BATTLE_START = 16;

        /// <summary>
        /// The seconds of a gathering's deck-entry period (before its battles) when 0 or more, in
        /// place of the minutes its owner chose (5 at the least); a run sets it to reach the battles soon.
        /// </summary>
        public static int GatheringDeckEntrySeconds { get; set; } = -1;
        /// <summary>The client's NetworkDefine.ServerBattleType.Gathering.</summary>
        public const int BATTLE_TYPE_GATHERING = 5;
        /// <summary>The digits of a gathering's id (the client's GatheringRule.ID_NUMBER_OF_DIGIT).</summary>
        public const int GATHERING_ID_DIGITS = 6;

        /// <summary>A gathering the stand-in keeps (while it runs): its rules as made, its owner, members and chat.</summary>
        public sealed class GatheringState
        {
            public string Id = "";
            public int MasterViewerId;
            public JsonObject Rules = new JsonObject();
            public bool IsMasterJoined;
            public bool IsDeckEntry;
            public int MemberLimit;
            public long BeginTime;
            public long EndTime;
            public string Description = "";
            public List<int> Members = new List<int>();
            public List<JsonObject> Messages = new List<JsonObject>();
            /// <summary>Whether the chat was told that the battles began.</summary>
            public bool BattleStartTold;
            /// <summary>The wins of each member in the gathering's room battles, by viewer id.</summary>
            public Dictionary<int, int> Wins = new Dictionary<int, int>();
            /// <summary>A tournament's kind (the client's eTournamentType, 0 for none) and, its battles begun, its bracket.</summary>
            public int TournamentFormat;
            /// <summary>Whether a double elimination's grand final won by the losers' side is played again (its reset).</summary>
            public bool IsReset;
            public List<TournamentMatch> Matches;
        }

        private readonly List<GatheringState> _gatherings = new List<GatheringState>();
        private readonly Random _gatheringIds = new Random();

        private void AddGatheringApis()
        {
            _sessionApis["gathering/create"] = CreateGathering;
            _sessionApis["gathering/info"] = GatheringSelfInfo;
            _sessionApis["gathering/search"] = SearchGathering;
            _sessionApis["gathering/join"] = JoinGathering;
            _sessionApis["gathering/leave"] = LeaveGathering;
            _sessionApis["gathering/interrupt"] = InterruptGathering;
            _sessionApis["gathering_chat/post"] = PostGatheringChat;
            _sessionApis["gathering_chat/messages"] = GatheringChatMessages;
            AddGatheringRoomApis();
            AddGatheringTournamentApis();
        }

        /// <summary>The gathering the user holds or is a member of, or null.</summary>
        public GatheringState GatheringOf(User user)
        {
            lock (_gatherings)
            {
                return _gatherings.FirstOrDefault(g => g.MasterViewerId == user.ViewerId || g.Members.Contains(user.ViewerId));
            }
        }

        /// <summary>
        /// gathering/create: the rules (member limit, whether the owner plays, deck format, battle
        /// rule, watching, hours, type, deck entry); a gathering with a new id of six digits, the
        /// owner its first member when the owner plays.
        /// </summary>
        private JsonObject CreateGathering(Request request, User user)
        {
            int limit = request.Int("join_member_limit");
            // a tournament is served as single or double elimination
            bool tournament = request.Int("gathering_type") == GATHERING_TYPE_TOURNAMENT;
            if (GatheringOf(user) != null || limit < 2 || request.Int("gathering_type") < 1
                || tournament && request.Int("tournament_format") != TOURNAMENT_SINGLE_ELIMINATION && request.Int("tournament_format") != TOURNAMENT_DOUBLE_ELIMINATION)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                string id;
                do
                {
                    id = _gatheringIds.Next(100000, 1000000).ToString();
                }
                while (_gatherings.Any(g => g.Id == id));
                long now = Now();
                long entrySeconds = GatheringDeckEntrySeconds >= 0 ? GatheringDeckEntrySeconds : request.Int("deck_entry_hours") * 60L;
                // a tournament lasts until its final is decided; the end shown is a day after its start
                long battleSeconds = tournament ? 24 * 3600L : request.Int("battle_hours") * 3600L;
                GatheringState gathering = new GatheringState
                {
                    Id = id,
                    MasterViewerId = user.ViewerId,
                    IsMasterJoined = request.Int("is_master_joined") == 1,
                    IsDeckEntry = tournament || request.Int("is_deck_entry") == 1,
                    TournamentFormat = tournament ? request.Int("tournament_format") : 0,
                    IsReset = tournament && request.Int("tournament_format") == TOURNAMENT_DOUBLE_ELIMINATION && request.Int("is_reset") == 1,
                    MemberLimit = limit,
                    BeginTime = now + entrySeconds,
                    EndTime = now + entrySeconds + battleSeconds,
                    Rules = new JsonObject
                    {
                        ["join_member_limit"] = limit,
                        ["is_master_joined"] = request.Int("is_master_joined"),
                        ["watch_type"] = request.Int("watch_type"),
                        ["gathering_type"] = request.Int("gathering_type"),
                        ["battle_type"] = BATTLE_TYPE_GATHERING,
                        ["deck_format"] = request.Int("deck_format"),
                        ["rule"] = request.Int("battle_type"),
                    },
                };
                if (gathering.IsMasterJoined)
                {
                    gathering.Members.Add(user.ViewerId);
                }
                _gatherings.Add(gathering);
            }
            return Result(OK, user, null);
        }

        /// <summary>A gathering as the client reads it: its base (rules, owner, times, state), its config and its members.</summary>
        private JsonObject GatheringDetail(GatheringState gathering, User viewer)
        {
            JsonObject detail = (JsonObject)gathering.Rules.DeepClone();
            User master = _server.Users.Find(gathering.MasterViewerId);
            detail["id"] = gathering.Id;
            detail["join_member_count"] = gathering.Members.Count;
            detail["master_viewer_id"] = gathering.MasterViewerId;
            detail["master_user"] = GuildUserRow(master, viewer);
            detail["battle_begin_time"] = CstText(gathering.BeginTime);
            if (!IsTournament(gathering))
            {
                detail["battle_end_time"] = CstText(gathering.EndTime);
            }
            detail["is_battle_finished"] = IsTournamentOver(gathering) ? 1 : 0;
            detail["description"] = gathering.Description;
            detail["status"] = GatheringPhase(gathering);
            JsonArray members = new JsonArray();
            foreach (User member in gathering.Members.Select(id => _server.Users.Find(id)).Where(m => m != null))
            {
                members.Add(GuildUserRow(member, viewer));
            }
            return new JsonObject
            {
                ["gathering"] = detail,
                ["gathering_config"] = IsTournament(gathering)
                    ? new JsonObject { ["is_deck_entry"] = 1, ["format"] = gathering.TournamentFormat, ["is_reset"] = gathering.IsReset ? 1 : 0 }
                    : new JsonObject { ["is_deck_entry"] = gathering.IsDeckEntry ? 1 : 0 },
                ["members"] = members,
            };
        }

        /// <summary>
        /// The gathering's phase by its times: before its battles until its begin time, then its
        /// battles until its end time, then after them. The chat is told once the battles began.
        /// </summary>
        public int GatheringPhase(GatheringState gathering)
        {
            long now = Now();
            int phase = now < gathering.BeginTime ? GATHERING_BEFORE_BATTLE
                : IsTournament(gathering) ? (IsTournamentOver(gathering) ? GATHERING_AFTER_BATTLE : GATHERING_ACTIVE_BATTLE)
                : now < gathering.EndTime ? GATHERING_ACTIVE_BATTLE : GATHERING_AFTER_BATTLE;
            if (phase != GATHERING_BEFORE_BATTLE && !gathering.BattleStartTold)
            {
                gathering.BattleStartTold = true;
                gathering.Messages.Add(new JsonObject
                {
                    ["message_id"] = _nextChatMessageId++,
                    ["viewer_id"] = gathering.MasterViewerId,
                    ["message_type"] = CHAT_MESSAGE_GATHERING_BATTLE_START,
                    ["message"] = "",
                    ["create_time"] = gathering.BeginTime,
                });
                if (IsTournament(gathering))
                {
                    BeginTournament(gathering);
                }
            }
            return phase;
        }

        /// <summary>My page's word of the user's gathering: whether the user is in one, and its times and deck entry.</summary>
        private JsonObject GatheringMyPageInfo(User user)
        {
            GatheringState gathering = GatheringOf(user);
            JsonObject info = new JsonObject { ["is_entry"] = gathering != null ? 1 : 0, ["has_invite"] = HasGatheringInvite(user) ? 1 : 0 };
            if (gathering != null)
            {
                info["is_deck_entry"] = gathering.IsDeckEntry ? 1 : 0;
                info["deck_entry_end_time"] = CstText(gathering.BeginTime);
                info["begin_time"] = CstText(gathering.BeginTime);
                info["end_time"] = CstText(gathering.EndTime);
                info["is_battle_finished"] = 0;
            }
            return info;
        }

        /// <summary>A time as the client reads it: China Standard Time, "yyyy-MM-dd HH:mm:ss".</summary>
        private static string CstText(long unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).ToOffset(TimeSpan.FromHours(8)).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>gathering/info: the user's gathering with the chat's stamps, or nothing when the user is in none.</summary>
        private JsonObject GatheringSelfInfo(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            JsonObject data = new JsonObject { ["has_invite"] = HasGatheringInvite(user) ? 1 : 0 };
            if (gathering != null)
            {
                lock (_gatherings)
                {
                    data = GatheringDetail(gathering, user);
                }
                data["has_invite"] = HasGatheringInvite(user) ? 1 : 0;
                data["usable_stamp_list"] = new JsonArray();
            }
            return Result(OK, user, data);
        }

        /// <summary>gathering/search: gathering_id, the gathering of that id.</summary>
        private JsonObject SearchGathering(Request request, User user)
        {
            string id = request.Text("gathering_id");
            lock (_gatherings)
            {
                GatheringState gathering = _gatherings.FirstOrDefault(g => g.Id == id);
                return gathering == null ? Result(INVALID_PARAMETER, user, null) : Result(OK, user, GatheringDetail(gathering, user));
            }
        }

        /// <summary>gathering/join: gathering_id (and its decks when the gathering takes entries by deck); the user a member, while there is room.</summary>
        private JsonObject JoinGathering(Request request, User user)
        {
            string id = request.Text("gathering_id");
            lock (_gatherings)
            {
                GatheringState gathering = _gatherings.FirstOrDefault(g => g.Id == id);
                // a tournament's bracket is drawn when its battles begin: none enters after that
                // a player its owner removed for good enters it no more
                if (gathering == null || GatheringOf(user) != null || gathering.Members.Count >= gathering.MemberLimit || gathering.Matches != null || IsGatheringRestricted(gathering, user)
                    || gathering.IsDeckEntry && !(request.Params["deck_list"] is JsonObject decks && decks.Count > 0))
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                gathering.Members.Add(user.ViewerId);
            }
            return Result(OK, user, null);
        }

        /// <summary>gathering/leave: a member (not the owner) leaves the gathering.</summary>
        private JsonObject LeaveGathering(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || gathering.MasterViewerId == user.ViewerId)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                gathering.Members.Remove(user.ViewerId);
            }
            return Result(OK, user, null);
        }

        /// <summary>gathering/interrupt: the owner ends the gathering; its members are in none.</summary>
        private JsonObject InterruptGathering(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || gathering.MasterViewerId != user.ViewerId)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                _gatherings.Remove(gathering);
            }
            return Result(OK, user, null);
        }

        /// <summary>gathering_chat/post: type (text or stamp) and message, kept in the user's gathering's chat.</summary>
        private JsonObject PostGatheringChat(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            lock (_gatherings)
            {
                return Result(gathering != null && AddChatMessage(gathering.Messages, request, user) ? OK : INVALID_PARAMETER, user, null);
            }
        }

        /// <summary>
        /// gathering_chat/messages: start_message_id and direction, as the guild's chat: the
        /// messages after it (NEW), or those before it (OLD; all for 0), with the owner and members.
        /// </summary>
        private JsonObject GatheringChatMessages(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                GatheringPhase(gathering);
                // the members, and whoever wrote the messages (a member who left since too)
                JsonObject answer = ChatAnswer(request, user, gathering.Messages,
                    gathering.Members.Append(gathering.MasterViewerId).Concat(gathering.Messages.Select(m => (int)m["viewer_id"])).Distinct().ToList());
                AddMatchedRoom(answer, gathering, user);
                GatheringWatchButtons(answer, user);
                return answer;
            }
        }
    }
}
