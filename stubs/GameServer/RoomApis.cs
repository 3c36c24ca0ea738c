// Stand-in for the game server's room (private match) APIs beside making and entering a room: the
// owner closes its room, a guest leaves it.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddRoomApis()
        {
            _sessionApis["open_room/close_room"] = CloseRoom;
            _sessionApis["open_room/leave_room"] = LeaveRoom;
        }

        /// <summary>The owner closes its room: the room and whoever was in it are gone from the matching.</summary>
        private JsonObject CloseRoom(Request request, User user)
        {
            Matchmaking.Entry guest = _server.Matching.Opponent(user.ViewerId);
            if (guest != null)
            {
                _server.Matching.Finish(guest.ViewerId);
            }
            _server.Matching.Finish(user.ViewerId);
            return Result(OK, user, new JsonObject());
        }

        /// <summary>A guest leaves the room it entered, which waits for another.</summary>
        private JsonObject LeaveRoom(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry != null && !entry.IsOwner)
            {
                _server.Matching.Finish(user.ViewerId);
            }
            return Result(OK, user, new JsonObject());
        }
    }
}
