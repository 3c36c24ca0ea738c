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
        }

        /// <summary>
        /// guild/search_guild: the guilds matching the search; the stand-in keeps no guilds, so the
        /// list is empty.
        /// </summary>
        private JsonObject SearchGuild(Request request, User user)
        {
            return Result(OK, user, new JsonObject { ["list"] = new JsonArray() });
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
