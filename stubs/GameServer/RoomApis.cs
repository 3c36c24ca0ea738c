// Stand-in for the game server's room (private match) APIs beside making and entering a room: the
// deck chosen in a room, the owner closing its room, a guest leaving it.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddRoomApis()
        {
            _sessionApis["open_room/close_room"] = CloseRoom;
            _sessionApis["open_room/leave_room"] = LeaveRoom;
            _sessionApis["open_room_battle/set_deck"] = SetRoomDeck;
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

        /// <summary>The deck chosen in the room (its number, or a default deck's) is the one its battle is played with.</summary>
        private JsonObject SetRoomDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            int deckNo = request.Int("deck_no");
            Deck deck = user.Decks.FirstOrDefault(d => d.DeckNo == deckNo) ?? _server.Matching.DefaultDeck(deckNo);
            if (entry == null || deck == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            entry.Deck = deck;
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
