// Stand-in for the game server's room (private match) APIs of its watchers: a room entered to be
// watched by its id (its players and the node to watch it on), its battle's view entered, and, of a
// rule of several decks, the past results of its battles.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The watch_room's result_reason of a room that is none, or one its owner does not let others watch.</summary>
        private const int ROOM_WATCH_REFUSED = 1;

        private void AddRoomWatchApis()
        {
            _sessionApis["open_room/watch_room"] = WatchRoom;
            _sessionApis["open_room/do_watch"] = DoWatchRoom;
            _sessionApis["open_room/get_score"] = WatchedRoomScore;
        }

        /// <summary>
        /// A watched room's past battles (of a rule of several decks), room_id's: the owner's
        /// results against its guest (my_battle_result) and the guest's against the owner
        /// (opponent_battle_result), as initialize_room_battle tells each player its own; none
        /// while no guest is in. A room that is none is not found.
        /// </summary>
        private JsonObject WatchedRoomScore(Request request, User user)
        {
            Matchmaking.Entry owner = _server.Matching.RoomOwner(request.Text("room_id"));
            if (owner == null)
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            JsonObject data = new JsonObject();
            Matchmaking.Entry guest = _server.Matching.Opponent(owner.ViewerId);
            if (guest != null)
            {
                data["my_battle_result"] = RoomResults(owner, guest.ViewerId);
                data["opponent_battle_result"] = RoomResults(guest, owner.ViewerId);
            }
            return Result(OK, user, data);
        }

        /// <summary>
        /// A room watched by its id (room_id): its owner and, once one entered, its guest (each as
        /// the watch shows them), its rules and the node it is watched on; result_reason 1 for a
        /// room that is none or whose owner let no one watch it. The owner's sleeve is told
        /// whatever the reason (a room of take two shows its decks in it).
        /// </summary>
        private JsonObject WatchRoom(Request request, User user)
        {
            string roomId = request.Text("room_id");
            Matchmaking.Entry owner = _server.Matching.RoomOwner(roomId);
            JsonObject data = new JsonObject();
            if (owner == null || !owner.CanWatch || owner.ViewerId == user.ViewerId)
            {
                data["result_reason"] = ROOM_WATCH_REFUSED;
                data["owner_info"] = new JsonObject { ["sleeveId"] = 0 };
                data["deck_format"] = 0;
                return Result(OK, user, data);
            }
            data["result_reason"] = 0;
            data["owner_info"] = RoomWatchUser(owner);
            Matchmaking.Entry guest = _server.Matching.Opponent(owner.ViewerId);
            if (guest != null)
            {
                data["visitor_info"] = RoomWatchUser(guest);
            }
            data["battle_type"] = owner.BattleType;
            data["deck_format"] = owner.DeckFormat;
            data["rule"] = owner.Rule;
            data["two_pick_type"] = owner.TwoPickType;
            data["is_admin"] = 0;
            data["node_server_url"] = "ws://" + _server.HostAndPort;
            return Result(OK, user, data);
        }

        /// <summary>A player of a watched room as watch_room tells it.</summary>
        private JsonObject RoomWatchUser(Matchmaking.Entry entry)
        {
            User player = _server.Users.Find(entry.ViewerId);
            JsonObject info = new JsonObject();
            info["viewer_id"] = entry.ViewerId;
            info["userName"] = player != null ? player.Name : "";
            info["battlePoint"] = 0;
            info["degreeId"] = player != null ? player.DegreeId : 0;
            info["honourId"] = 0;
            info["emblemId"] = player != null ? player.EmblemId : 0;
            info["country_code"] = "";
            info["rank"] = 1;
            info["isOfficial"] = 0;
            info["sleeveId"] = entry.Deck != null ? entry.Deck.SleeveId : 0;
            return info;
        }

        /// <summary>The card master a watched room's battle is played with (the client's CardMaster.CardMasterId.Default).</summary>
        private const int ROOM_WATCH_CARD_MASTER = 0;

        /// <summary>The watched room's battle entered by its watcher: no hands shown (neither player opened its hand), no admin, the default cards.</summary>
        private JsonObject DoWatchRoom(Request request, User user)
        {
            if (_server.Matching.RoomOwner(request.Text("room_id")) == null)
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            JsonObject data = new JsonObject();
            data["is_admin"] = 0;
            data["is_open_hand_owner"] = 0;
            data["is_open_hand_guest"] = 0;
            data["card_master_id"] = ROOM_WATCH_CARD_MASTER;
            return Result(OK, user, data);
        }
    }
}
