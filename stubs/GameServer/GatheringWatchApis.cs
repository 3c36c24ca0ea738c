// Stand-in for the game server's watching of a gathering's rooms: a member of the gathering watches
// a room of it (offered in its chat) as the gathering's watch setting allows, then enters its battle's view.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        // The gathering's watch setting (its rule's watch_type, the client's GatheringRule.eWatchSetting).
        private const int GATHERING_WATCH_OWNER_ONLY = 1;
        private const int GATHERING_WATCH_NONE = 3;

        private void AddGatheringWatchApis()
        {
            _sessionApis["gathering_room/watch_room"] = WatchGatheringRoom;
            _sessionApis["gathering_room/do_watch"] = DoWatchGatheringRoom;
        }

        /// <summary>Whether the gathering's rooms may be watched at all (by the owner alone, or by every member).</summary>
        private static bool GatheringWatchEnabled(GatheringState gathering)
        {
            return (int)gathering.Rules["watch_type"] != GATHERING_WATCH_NONE;
        }

        /// <summary>
        /// Whether the user may watch the room: a room of the user's gathering (not one the user
        /// plays in), which lets its rooms be watched by every member, or by the owner alone and
        /// the user is its owner.
        /// </summary>
        private bool MayWatchGatheringRoom(User user, string roomId)
        {
            GatheringState gathering = GatheringOf(user);
            Matchmaking.Entry owner = _server.Matching.RoomOwner(roomId);
            User roomOwner = owner != null ? _server.Users.Find(owner.ViewerId) : null;
            if (gathering == null || roomOwner == null || GatheringOf(roomOwner) != gathering || !GatheringWatchEnabled(gathering))
            {
                return false;
            }
            Matchmaking.Entry guest = _server.Matching.Opponent(owner.ViewerId);
            // a tournament match's room: its two seats play it (the second one before it came in too)
            TournamentMatch match = gathering.Matches?.FirstOrDefault(m => m.RoomId == roomId);
            if (owner.ViewerId == user.ViewerId || guest != null && guest.ViewerId == user.ViewerId || match != null && (match.ViewerId1 == user.ViewerId || match.ViewerId2 == user.ViewerId))
            {
                return false;
            }
            return (int)gathering.Rules["watch_type"] != GATHERING_WATCH_OWNER_ONLY || gathering.MasterViewerId == user.ViewerId;
        }

        /// <summary>
        /// The chat's room messages (a room's, a tournament match's) as the user is told them
        /// (gathering_chat/messages): the watch button of a room shown only to a member who may
        /// watch it (not one of its players).
        /// </summary>
        private void GatheringWatchButtons(JsonObject answer, User user)
        {
            JsonArray messages = answer["data"]?["chat_message"] as JsonArray;
            foreach (JsonObject message in messages != null ? messages.OfType<JsonObject>() : Enumerable.Empty<JsonObject>())
            {
                JsonObject room = message["room"] as JsonObject;
                int type = (int)message["message_type"];
                if ((type == CHAT_MESSAGE_ROOM_MATCH || type == CHAT_MESSAGE_TOURNAMENT_ROOM) && room != null)
                {
                    room["is_watch_enabled"] = MayWatchGatheringRoom(user, room["room_id"]?.ToString()) ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// gathering_room/watch_room: room_id, a room of the user's gathering watched as an open
        /// room is (its players, rules and node); result_reason 1 for a room the user may not watch.
        /// </summary>
        private JsonObject WatchGatheringRoom(Request request, User user)
        {
            if (!MayWatchGatheringRoom(user, request.Text("room_id")))
            {
                JsonObject data = new JsonObject();
                data["result_reason"] = ROOM_WATCH_REFUSED;
                data["owner_info"] = new JsonObject { ["sleeveId"] = 0 };
                data["deck_format"] = 0;
                return Result(OK, user, data);
            }
            return WatchRoom(request, user);
        }

        /// <summary>gathering_room/do_watch: room_id, the watched room's battle view entered, as an open room's is, by a member who may watch it.</summary>
        private JsonObject DoWatchGatheringRoom(Request request, User user)
        {
            if (!MayWatchGatheringRoom(user, request.Text("room_id")))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return DoWatchRoom(request, user);
        }
    }
}
