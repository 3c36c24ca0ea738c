// Stand-in for the game server's take two in a room: each player of a room of the take-two rule
// drafts a deck of its own there (three classes offered, one chosen, then pairs of cards picked
// until the deck is whole), and the room's battle is played with the decks drafted.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The number a room's drafted deck is known by (the client's deck id of its battle).</summary>
        public const int ROOM_TWO_PICK_DECK_NO = 1;

        /// <summary>The draft each player of a room has under way or done, by its viewer id.</summary>
        private readonly Dictionary<int, TwoPickRun> m_RoomDrafts = new Dictionary<int, TwoPickRun>();

        private void AddRoomTwoPickApis()
        {
            _sessionApis["open_room_two_pick_battle/reset_deck"] = RoomTwoPickResetDeck;
            _sessionApis["open_room_two_pick_battle/begin_create_deck"] = RoomTwoPickBeginCreateDeck;
            _sessionApis["open_room_two_pick_battle/select_class"] = RoomTwoPickSelectClass;
            _sessionApis["open_room_two_pick_battle/select_card_set"] = RoomTwoPickSelectCardSet;
            _sessionApis["open_room_two_pick_battle/do_matching"] = RoomTwoPickDoMatching;
            _sessionApis["open_room_two_pick_battle/finish"] = (request, user) => Finishes.Finish(request, user, 0);
        }

        /// <summary>The user's draft in its room, or null when the user is in no room.</summary>
        private TwoPickRun RoomDraft(User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return null;
            }
            lock (m_RoomDrafts)
            {
                TwoPickRun draft;
                return m_RoomDrafts.TryGetValue(user.ViewerId, out draft) ? draft : null;
            }
        }

        /// <summary>The user's draft in its room is dropped: a new one may begin.</summary>
        private JsonObject RoomTwoPickResetDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            lock (m_RoomDrafts)
            {
                m_RoomDrafts.Remove(user.ViewerId);
            }
            return Result(OK, user, new JsonObject());
        }

        /// <summary>A draft begins: three classes offered at random (candidate_class_ids).</summary>
        private JsonObject RoomTwoPickBeginCreateDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            List<int> classes = Enumerable.Range(CLASS_ID_MIN, CLASS_ID_MAX - CLASS_ID_MIN + 1).ToList();
            List<int> offered = new List<int>();
            lock (s_Random)
            {
                while (offered.Count < TWO_PICK_CLASS_CANDIDATE_NUM)
                {
                    int index = s_Random.Next(classes.Count);
                    offered.Add(classes[index]);
                    classes.RemoveAt(index);
                }
            }
            lock (m_RoomDrafts)
            {
                m_RoomDrafts[user.ViewerId] = new TwoPickRun { IsJoin = true, CandidateClassIds = offered };
            }
            JsonObject data = new JsonObject();
            data["candidate_class_ids"] = new JsonArray(offered.Select(id => (JsonNode)id).ToArray());
            return Result(OK, user, data);
        }

        /// <summary>class_id: one of the classes offered; the first pairs of cards (candidate_card_list).</summary>
        private JsonObject RoomTwoPickSelectClass(Request request, User user)
        {
            int classId = request.Int("class_id");
            TwoPickRun draft = RoomDraft(user);
            if (draft == null || draft.ClassId != 0 || !draft.CandidateClassIds.Contains(classId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            draft.ClassId = classId;
            draft.Candidates = TwoPickCandidates(classId);
            JsonObject data = new JsonObject();
            data["candidate_card_list"] = RoomTwoPickPairs(draft);
            return Result(OK, user, data);
        }

        /// <summary>
        /// card_set_id: the pair taken (1 or 2) goes into the deck (deck_info); the next pairs are
        /// offered until the deck is whole, which is then the deck of the user's room battle.
        /// </summary>
        private JsonObject RoomTwoPickSelectCardSet(Request request, User user)
        {
            int selected = request.Int("card_set_id");
            TwoPickRun draft = RoomDraft(user);
            if (draft == null || draft.ClassId == 0 || selected < 1 || selected > draft.Candidates.Count)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            draft.CardIds.AddRange(draft.Candidates[selected - 1]);
            bool complete = draft.CardIds.Count >= TWO_PICK_DECK_CARD_NUM;
            draft.Candidates = complete ? new List<List<int>>() : TwoPickCandidates(draft.ClassId);
            if (complete)
            {
                _server.Matching.Find(user.ViewerId).Deck = RoomTwoPickDeck(draft);
            }
            JsonObject deck = new JsonObject();
            deck["entry_id"] = ROOM_TWO_PICK_DECK_NO;
            deck["class_id"] = draft.ClassId;
            deck["card_id_list"] = new JsonArray(draft.CardIds.Select(id => (JsonNode)id).ToArray());
            deck["is_select_completed"] = complete;
            JsonObject data = new JsonObject();
            data["deck_info"] = deck;
            if (!complete)
            {
                data["candidate_card_list"] = RoomTwoPickPairs(draft);
            }
            return Result(OK, user, data);
        }

        /// <summary>The room's battle, with the deck the user drafted; a user whose deck is not whole is refused.</summary>
        private JsonObject RoomTwoPickDoMatching(Request request, User user)
        {
            TwoPickRun draft = RoomDraft(user);
            if (draft == null || draft.CardIds.Count < TWO_PICK_DECK_CARD_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Matching.Find(user.ViewerId).Deck = RoomTwoPickDeck(draft);
            return DoMatching(request, user, "open_room_battle");
        }

        private static Deck RoomTwoPickDeck(TwoPickRun draft)
        {
            return new Deck { DeckNo = ROOM_TWO_PICK_DECK_NO, ClassId = draft.ClassId, CardIds = draft.CardIds.ToList() };
        }

        /// <summary>The pairs offered, as the client reads them: each its id (1 or 2) and its two cards.</summary>
        private static JsonArray RoomTwoPickPairs(TwoPickRun draft)
        {
            JsonArray pairs = new JsonArray();
            for (int i = 0; i < draft.Candidates.Count; i++)
            {
                pairs.Add(new JsonObject { ["id"] = i + 1, ["card_id_1"] = draft.Candidates[i][0], ["card_id_2"] = draft.Candidates[i][1] });
            }
            return pairs;
        }
    }
}
