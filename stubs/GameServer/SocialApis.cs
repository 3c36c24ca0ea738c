// Stand-in for the game server's social answers: another player a new one can find by id, the
// profile's emblems and degrees, and the guilds with their chat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The device of the player the stand-in keeps for others to find.</summary>
        public const string OTHER_PLAYER_UDID = "other-player";
        public const string OTHER_PLAYER_NAME = "Rival";

        /// <summary>The viewer id of the player the stand-in keeps for others to find (the last server made).</summary>
        public static int OtherPlayerViewerId { get; private set; }

        private void AddSocialApis()
        {
            User other = _server.Users.SignUp(OTHER_PLAYER_UDID, u =>
            {
                u.Name = OTHER_PLAYER_NAME;
                u.TutorialStep = TUTORIAL_CLEAR_STEP;
            });
            OtherPlayerViewerId = other.ViewerId;
            _sessionApis["emblem/emblem_list"] = EmblemList;
            _sessionApis["emblem/update_emblem"] = UpdateEmblem;
            _sessionApis["degree/degree_list"] = DegreeList;
            _sessionApis["degree/update_degree"] = UpdateDegree;
            _sessionApis["append_glow/emblem_list"] = GlowEmblemList;
            _sessionApis["guild/search_guild"] = SearchGuild;
            _sessionApis["guild/create"] = CreateGuild;
            _sessionApis["guild_chat/post"] = PostGuildChat;
            _sessionApis["guild_chat/messages"] = GuildChatMessages;
        }

        /// <summary>A guild the stand-in keeps (while it runs): its settings, members and chat.</summary>
        public sealed class GuildState
        {
            public int GuildId;
            public string Name = "";
            public int Activity;
            public int JoinCondition;
            public long EmblemId = 1;
            public string Description = "";
            public int LeaderViewerId;
            public List<int> Members = new List<int>();
            public List<JsonObject> Messages = new List<JsonObject>();
        }

        // The client's GuildInfo.eGUILD_STATUS, GuildMemberInfo.RoleType and ChatMessageInfo.eMessageType values.
        public const int GUILD_JOINING = 2;
        public const int GUILD_ROLE_REGULAR = 0;
        public const int GUILD_ROLE_LEADER = 1;
        public const int CHAT_MESSAGE_NORMAL = 0;
        public const int CHAT_MESSAGE_STAMP = 1;
        /// <summary>Seconds the chat waits between its asks for new messages.</summary>
        public const int CHAT_WAIT_INTERVAL = 5;
        /// <summary>Chat.eRequestDirection.NEW: the messages after the one named.</summary>
        public const int CHAT_DIRECTION_NEW = 2;

        private readonly List<GuildState> _guilds = new List<GuildState>();
        private int _nextGuildId = 1;
        private int _nextChatMessageId = 1;

        /// <summary>The guild the user is in, or null.</summary>
        public GuildState GuildOf(User user)
        {
            lock (_guilds)
            {
                return _guilds.FirstOrDefault(g => g.Members.Contains(user.ViewerId));
            }
        }

        private JsonObject GuildDetail(GuildState guild)
        {
            User leader = _server.Users.Find(guild.LeaderViewerId);
            return new JsonObject
            {
                ["guild_id"] = guild.GuildId,
                ["guild_name"] = guild.Name,
                ["guild_emblem_id"] = guild.EmblemId,
                ["description"] = guild.Description,
                ["join_condition"] = guild.JoinCondition,
                ["activity"] = guild.Activity,
                ["member_num"] = guild.Members.Count,
                ["leader_name"] = leader != null ? leader.Name : "",
                ["leader_viewer_id"] = guild.LeaderViewerId,
            };
        }

        /// <summary>A player as the guild's and chat's rows show them.</summary>
        private JsonObject GuildUserRow(User member, User viewer)
        {
            RankState rank;
            return new JsonObject
            {
                ["viewer_id"] = member.ViewerId,
                ["name"] = member.Name,
                ["emblem_id"] = member.EmblemId,
                ["degree_id"] = member.DegreeId,
                ["country_code"] = "",
                ["rank"] = member.Ranks.TryGetValue(FORMAT_ROTATION, out rank) ? rank.Rank : 1,
                ["honour_id"] = 0,
                ["is_friend"] = viewer.Friends.Contains(member.ViewerId),
                ["is_friend_apply"] = viewer.SentApplies.Any(a => a.ViewerId == member.ViewerId),
                ["is_official_mark_displayed"] = 0,
            };
        }

        /// <summary>guild/info's part for a member: the guild's detail and its members with their roles.</summary>
        private void AddGuild(JsonObject data, User user)
        {
            GuildState guild = GuildOf(user);
            if (guild == null)
            {
                return;
            }
            JsonArray members = new JsonArray();
            foreach (User member in guild.Members.Select(id => _server.Users.Find(id)).Where(m => m != null))
            {
                JsonObject row = GuildUserRow(member, user);
                row["role"] = member.ViewerId == guild.LeaderViewerId ? GUILD_ROLE_LEADER : GUILD_ROLE_REGULAR;
                members.Add(row);
            }
            data["guild_status"] = GUILD_JOINING;
            data["guild"] = new JsonObject { ["detail"] = GuildDetail(guild), ["members"] = members };
        }

        /// <summary>guild/search_guild: the guilds kept whose name holds guild_name (all for none).</summary>
        private JsonObject SearchGuild(Request request, User user)
        {
            string name = request.Text("guild_name") ?? "";
            JsonArray list = new JsonArray();
            lock (_guilds)
            {
                foreach (GuildState guild in _guilds.Where(g => g.Name.Contains(name)))
                {
                    list.Add(GuildDetail(guild));
                }
            }
            return Result(OK, user, new JsonObject { ["list"] = list });
        }

        /// <summary>guild/create: guild_name, activity, join_condition; a player in no guild makes one and leads it.</summary>
        private JsonObject CreateGuild(Request request, User user)
        {
            string name = request.Text("guild_name");
            if (string.IsNullOrEmpty(name) || GuildOf(user) != null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_guilds)
            {
                GuildState guild = new GuildState
                {
                    GuildId = _nextGuildId++,
                    Name = name,
                    Activity = request.Int("activity"),
                    JoinCondition = request.Int("join_condition"),
                    LeaderViewerId = user.ViewerId,
                };
                guild.Members.Add(user.ViewerId);
                _guilds.Add(guild);
            }
            return Result(OK, user, null);
        }

        /// <summary>guild_chat/post: type (text or stamp) and message, kept in the user's guild's chat.</summary>
        private JsonObject PostGuildChat(Request request, User user)
        {
            GuildState guild = GuildOf(user);
            lock (_guilds)
            {
                return Result(guild != null && AddChatMessage(guild.Messages, request, user) ? OK : INVALID_PARAMETER, user, null);
            }
        }

        /// <summary>A chat's post (type: text or stamp, and its message) kept in messages; false for one that is neither or empty.</summary>
        private bool AddChatMessage(List<JsonObject> messages, Request request, User user)
        {
            int type = request.Int("type");
            string message = request.Text("message");
            if (type != CHAT_MESSAGE_NORMAL && type != CHAT_MESSAGE_STAMP || string.IsNullOrEmpty(message))
            {
                return false;
            }
            messages.Add(new JsonObject
            {
                ["message_id"] = _nextChatMessageId++,
                ["viewer_id"] = user.ViewerId,
                ["message_type"] = type,
                ["message"] = message,
                ["create_time"] = Now(),
            });
            return true;
        }

        /// <summary>
        /// guild_chat/messages: start_message_id and direction: the messages after it (NEW), or
        /// those before it (OLD; all for 0), with the members who wrote them.
        /// </summary>
        private JsonObject GuildChatMessages(Request request, User user)
        {
            GuildState guild = GuildOf(user);
            if (guild == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_guilds)
            {
                return ChatAnswer(request, user, guild.Messages, guild.Members);
            }
        }

        /// <summary>
        /// A chat's answer: of its messages those after start_message_id (direction NEW) or before
        /// it (OLD; all for 0), and the rows of the users named (the writers).
        /// </summary>
        private JsonObject ChatAnswer(Request request, User user, List<JsonObject> chat, IEnumerable<int> writers)
        {
            int start = request.Int("start_message_id");
            bool newer = (request.Int("direction") & CHAT_DIRECTION_NEW) != 0;
            JsonArray messages = new JsonArray();
            foreach (JsonObject message in chat)
            {
                int id = (int)message["message_id"];
                if (start == 0 || (newer ? id > start : id < start))
                {
                    messages.Add(message.DeepClone());
                }
            }
            JsonArray users = new JsonArray();
            foreach (User member in writers.Select(id => _server.Users.Find(id)).Where(m => m != null))
            {
                users.Add(GuildUserRow(member, user));
            }
            return Result(OK, user, new JsonObject { ["users"] = users, ["chat_message"] = messages, ["wait_interval"] = CHAT_WAIT_INTERVAL, ["maintenance_card_list"] = new JsonArray() });
        }

        /// <summary>The emblems and degrees (of the master's emblem_data and degree_data) every player has from the start.</summary>
        public static readonly long[] STARTER_EMBLEMS = { 1, 2 };
        public static readonly int[] STARTER_DEGREES = { 1, 2 };

        /// <summary>The emblems the user has: the starters and the one shown.</summary>
        private static List<long> EmblemsOf(User user)
        {
            return STARTER_EMBLEMS.Append(user.EmblemId).Distinct().ToList();
        }

        private static List<int> DegreesOf(User user)
        {
            return STARTER_DEGREES.Append(user.DegreeId).Distinct().ToList();
        }

        /// <summary>emblem/emblem_list: the emblems the user has.</summary>
        private JsonObject EmblemList(Request request, User user)
        {
            JsonArray emblems = new JsonArray();
            foreach (long id in EmblemsOf(user))
            {
                emblems.Add(new JsonObject { ["emblem_id"] = id });
            }
            return Result(OK, user, new JsonObject { ["user_emblem_list"] = emblems });
        }

        /// <summary>emblem/update_emblem: emblem_id, one the user has, is the one shown.</summary>
        private JsonObject UpdateEmblem(Request request, User user)
        {
            long id = request.Int("emblem_id");
            if (!EmblemsOf(user).Contains(id))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.EmblemId = id);
            return Result(OK, user, null);
        }

        /// <summary>degree/degree_list: the degrees the user has.</summary>
        private JsonObject DegreeList(Request request, User user)
        {
            JsonArray degrees = new JsonArray();
            foreach (int id in DegreesOf(user))
            {
                degrees.Add(new JsonObject { ["degree_id"] = id });
            }
            return Result(OK, user, new JsonObject { ["user_degree_list"] = degrees });
        }

        /// <summary>degree/update_degree: degree_id, one the user has, is the one shown.</summary>
        private JsonObject UpdateDegree(Request request, User user)
        {
            int id = request.Int("degree_id");
            if (!DegreesOf(user).Contains(id))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.DegreeId = id);
            return Result(OK, user, null);
        }

        /// <summary>
        /// append_glow/emblem_list: the emblems that may be exchanged for their glowing kind, with
        /// the cost; the stand-in's master has no glowing emblems, so the list is empty.
        /// </summary>
        private JsonObject GlowEmblemList(Request request, User user)
        {
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray();
            return answer;
        }
    }
}
