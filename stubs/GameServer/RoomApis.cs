// Stand-in for the game server's room (private match) APIs beside making and entering a room: the
// deck chosen in a room, the owner closing its room, a guest leaving it, the room taken up again after its battle.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The result code of a room that is no more (the client's Matching_Room.RESULT_CODE_ROOM_NOT_FOUND).</summary>
        private const int ROOM_NOT_FOUND = 1751;

        private void AddRoomApis()
        {
            _sessionApis["open_room/close_room"] = CloseRoom;
            _sessionApis["open_room/leave_room"] = LeaveRoom;
            _sessionApis["open_room_battle/set_deck"] = SetRoomDeck;
            _sessionApis["open_room/initialize_room_battle"] = InitializeRoomBattle;
        }

        /// <summary>Back in the room after its battle: the room's battle id (its room's), under which it is entered again; none for a room the user is not in.</summary>
        private JsonObject InitializeRoomBattle(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room" || entry.BattleId != request.Text("room_id"))
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            JsonObject data = new JsonObject();
            data["battle_id"] = entry.BattleId;
            return Result(OK, user, data);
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
