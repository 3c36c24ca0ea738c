// Stand-in for the game server's room APIs of a player gone from its room: the owner removing a
// guest whose connection is lost, and a guest closing the room of an owner who is gone.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddRoomDisconnectApis()
        {
            _sessionApis["open_room/force_kick_room"] = ForceKickRoom;
            _sessionApis["open_room/force_release_room"] = ForceReleaseRoom;
        }

        /// <summary>The owner removes its gone guest: the guest leaves the matching, the room waits for another; room_result 1 once done.</summary>
        private JsonObject ForceKickRoom(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room" || !entry.IsOwner)
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            Matchmaking.Entry guest = _server.Matching.Opponent(user.ViewerId);
            if (guest != null)
            {
                _server.Matching.Finish(guest.ViewerId);
            }
            return Result(OK, user, new JsonObject { ["room_result"] = 1 });
        }

        /// <summary>A guest closes the room of its gone owner: the room, its owner and the guest leave the matching; room_result 1 once done.</summary>
        private JsonObject ForceReleaseRoom(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            Matchmaking.Entry owner = _server.Matching.Opponent(user.ViewerId);
            if (owner != null)
            {
                _server.Matching.Finish(owner.ViewerId);
            }
            _server.Matching.Finish(user.ViewerId);
            return Result(OK, user, new JsonObject { ["room_result"] = 1 });
        }
    }
}
