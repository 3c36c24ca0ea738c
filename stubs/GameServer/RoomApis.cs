// Stand-in for the game server's room (private match) APIs beside making and entering a room: the
// deck chosen in a room, the owner closing its room, a guest leaving it, the room taken up again after its battle;
// for a rule of several decks, the decks registered and the past battles' results, cleared anew; of a
// rule with a ban, the opponent's deck each bans, which it may not play.
using System.Collections.Generic;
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
            _sessionApis["open_room/initialize_room_battle_history"] = ResetRoomHistory;
            _sessionApis["deck/deck_entry"] = RoomDeckEntry;
            _sessionApis["open_room/ban_deck"] = BanRoomDeck;
        }

        /// <summary>
        /// Back in the room after its battle: the room's battle id (its room's), under which it is
        /// entered again, and the past results of the room's battles, the user's against its
        /// opponent (my_battle_result) and the opponent's against the user (opponent_battle_result),
        /// each under the other's viewer id: the class played and 1 for a win, 0 for a loss. None
        /// for a room the user is not in.
        /// </summary>
        private JsonObject InitializeRoomBattle(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room" || entry.BattleId != request.Text("room_id"))
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            JsonObject data = new JsonObject();
            data["battle_id"] = entry.BattleId;
            Matchmaking.Entry opponent = _server.Matching.Opponent(user.ViewerId);
            if (opponent != null)
            {
                data["my_battle_result"] = RoomResults(entry, opponent.ViewerId);
                data["opponent_battle_result"] = RoomResults(opponent, user.ViewerId);
            }
            return Result(OK, user, data);
        }

        /// <summary>A player's past results against the opponent of the viewer id, under that id.</summary>
        private static JsonObject RoomResults(Matchmaking.Entry entry, int opponentId)
        {
            JsonArray list = new JsonArray();
            List<KeyValuePair<int, bool>> results;
            if (entry.RoomResults.TryGetValue(opponentId, out results))
            {
                foreach (KeyValuePair<int, bool> result in results.ToList())
                {
                    list.Add(new JsonObject { ["class_id"] = result.Key, ["battle_result"] = result.Value ? 1 : 0 });
                }
            }
            return new JsonObject { [opponentId.ToString()] = list };
        }

        /// <summary>
        /// The room's past results between the user and its opponent begin anew (each one's against
        /// the other); is_deck_reset 1 drops the decks each registered too.
        /// </summary>
        private JsonObject ResetRoomHistory(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            Matchmaking.Entry opponent = _server.Matching.Opponent(user.ViewerId);
            foreach (Matchmaking.Entry side in new[] { entry, opponent })
            {
                if (side == null)
                {
                    continue;
                }
                side.RoomResults.Clear();
                if (request.Int("is_deck_reset") == 1)
                {
                    side.RoomDecks = null;
                    side.RoomBannedDeck = 0;
                }
            }
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// The decks a rule of several asks for, registered in the room (deck_no_list, each the
        /// user's deck of that number or a default deck's); result_reason 0 once they are.
        /// </summary>
        private JsonObject RoomDeckEntry(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            JsonArray numbers = request.Params["deck_no_list"] as JsonArray;
            if (entry == null || entry.Queue != "room" || entry.BattleId != request.Text("room_id") || numbers == null || numbers.Count == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<Deck> decks = new List<Deck>();
            foreach (JsonNode number in numbers)
            {
                int deckNo = int.Parse(number.ToString());
                Deck deck = user.Decks.FirstOrDefault(d => d.DeckNo == deckNo) ?? _server.Matching.DefaultDeck(deckNo);
                if (deck == null)
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                decks.Add(deck);
            }
            entry.RoomDecks = decks;
            entry.RoomBannedDeck = 0;
            JsonObject data = new JsonObject();
            data["result_reason"] = 0;
            return Result(OK, user, data);
        }

        /// <summary>
        /// Of a rule with a ban: the opponent's registered deck of the number entry_num (from 1, in
        /// the order it registered them) is banned, kept in the opponent's room state; one ban a
        /// player, once the opponent has registered its decks.
        /// </summary>
        private JsonObject BanRoomDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            Matchmaking.Entry opponent = _server.Matching.Opponent(user.ViewerId);
            int number = request.Int("entry_num");
            if (entry == null || entry.Queue != "room" || opponent == null || opponent.RoomDecks == null || opponent.RoomBannedDeck != 0
                || number < 1 || number > opponent.RoomDecks.Count)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            opponent.RoomBannedDeck = number;
            return Result(OK, user, new JsonObject());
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

        /// <summary>The deck chosen in the room (its number, or a default deck's; of a rule of several decks, one registered and not banned) is the one its battle is played with.</summary>
        private JsonObject SetRoomDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            int deckNo = request.Int("deck_no");
            Deck deck = user.Decks.FirstOrDefault(d => d.DeckNo == deckNo) ?? _server.Matching.DefaultDeck(deckNo);
            // a rule of several decks plays one of those registered, not the one the opponent banned
            if (entry == null || deck == null || entry.RoomDecks != null && !entry.RoomDecks.Where((d, i) => i + 1 != entry.RoomBannedDeck).Any(d => d.DeckNo == deck.DeckNo && d.ClassId == deck.ClassId))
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
