// Stand-in for the game server's take two in a room: each player of a room of the take-two rule
// drafts a deck of its own there (three classes offered, one chosen, then pairs of cards picked
// until the deck is whole), and the room's battle is played with the decks drafted. Take two's
// chaos in a room: three chaos leaders offered instead of classes, the pairs drawn from the chosen
// leader's source classes and neutral.
using System;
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
        /// <summary>The chaos leaders offered to a player of a room of take two's chaos, by its viewer id (its draft's class is the chosen one's).</summary>
        private readonly Dictionary<int, List<ChaosLeader>> m_RoomChaosLeaders = new Dictionary<int, List<ChaosLeader>>();
        /// <summary>The chaos leader each such player chose, by its viewer id.</summary>
        private readonly Dictionary<int, ChaosLeader> m_RoomChaosChosen = new Dictionary<int, ChaosLeader>();

        /// <summary>The two-pick format of take two's chaos (the client's TwoPickFormat.Chaos), and the formats a room offers (room_rule_two_pick_format_list).</summary>
        public const int ROOM_TWO_PICK_FORMAT_CHAOS = 4;
        private static readonly int[] RoomTwoPickFormats = { 1, ROOM_TWO_PICK_FORMAT_CHAOS };

        private void AddRoomTwoPickApis()
        {
            _sessionApis["open_room_two_pick_battle/reset_deck"] = RoomTwoPickResetDeck;
            _sessionApis["open_room_two_pick_battle/begin_create_deck"] = RoomTwoPickBeginCreateDeck;
            _sessionApis["open_room_two_pick_battle/select_class"] = RoomTwoPickSelectClass;
            _sessionApis["open_room_two_pick_battle/select_card_set"] = RoomTwoPickSelectCardSet;
            _sessionApis["open_room_two_pick_battle/do_matching"] = RoomTwoPickDoMatching;
            _sessionApis["open_room_two_pick_battle/finish"] = (request, user) => Finishes.Finish(request, user, 0);
            _sessionApis["open_room_two_pick_chaos_battle/reset_deck"] = RoomTwoPickResetDeck;
            _sessionApis["open_room_two_pick_chaos_battle/begin_create_deck"] = RoomTwoPickChaosBeginCreateDeck;
            _sessionApis["open_room_two_pick_chaos_battle/select_class"] = RoomTwoPickChaosSelectClass;
            _sessionApis["open_room_two_pick_chaos_battle/select_card_set"] = RoomTwoPickSelectCardSet;
            _sessionApis["open_room_two_pick_chaos_battle/do_matching"] = RoomTwoPickDoMatching;
            _sessionApis["open_room_two_pick_chaos_battle/finish"] = (request, user) => Finishes.Finish(request, user, 0);
            // my page tells the two-pick formats a room may be made with
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) =>
            {
                JsonObject answer = myPage(request, user);
                if (answer["data"] is JsonObject data)
                {
                    data["room_rule_two_pick_format_list"] = new JsonArray(RoomTwoPickFormats.Select(f => (JsonNode)f).ToArray());
                }
                return answer;
            };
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
                m_RoomChaosLeaders.Remove(user.ViewerId);
                m_RoomChaosChosen.Remove(user.ViewerId);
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
                m_RoomChaosLeaders.Remove(user.ViewerId);
                m_RoomChaosChosen.Remove(user.ViewerId);
            }
            JsonObject data = new JsonObject();
            data["candidate_class_ids"] = new JsonArray(offered.Select(id => (JsonNode)id).ToArray());
            return Result(OK, user, data);
        }

        /// <summary>
        /// A draft of take two's chaos begins: three chaos leaders offered at random
        /// (candidate_chaos_ids, and chaos_info: each one's class, leader and source classes under
        /// its id).
        /// </summary>
        private JsonObject RoomTwoPickChaosBeginCreateDeck(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            if (entry == null || entry.Queue != "room")
            {
                return Result(ROOM_NOT_FOUND, user, null);
            }
            List<ChaosLeader> leaders = ChaosLeaders();
            lock (m_RoomDrafts)
            {
                m_RoomDrafts[user.ViewerId] = new TwoPickRun { IsJoin = true, CandidateClassIds = leaders.Select(l => l.ClassId).ToList() };
                m_RoomChaosLeaders[user.ViewerId] = leaders;
                m_RoomChaosChosen.Remove(user.ViewerId);
            }
            JsonObject info = new JsonObject();
            foreach (ChaosLeader leader in leaders)
            {
                info[leader.ChaosId.ToString()] = new JsonObject
                {
                    ["class_id"] = leader.ClassId,
                    ["leader_skin_id"] = leader.CharaId,
                    ["source_class_ids"] = new JsonArray(leader.SourceClassIds.Select(id => (JsonNode)id).ToArray()),
                };
            }
            JsonObject data = new JsonObject();
            data["candidate_chaos_ids"] = new JsonArray(leaders.Select(l => (JsonNode)l.ChaosId).ToArray());
            data["chaos_info"] = info;
            return Result(OK, user, data);
        }

        /// <summary>
        /// chaos_id: one of the chaos leaders offered, whose class the draft's is; the first pairs
        /// of cards, of its source classes and neutral (candidate_card_list), and the leaders with
        /// the choice (class_info).
        /// </summary>
        private JsonObject RoomTwoPickChaosSelectClass(Request request, User user)
        {
            int chaosId = request.Int("chaos_id");
            TwoPickRun draft = RoomDraft(user);
            List<ChaosLeader> leaders;
            lock (m_RoomDrafts)
            {
                m_RoomChaosLeaders.TryGetValue(user.ViewerId, out leaders);
            }
            ChaosLeader leader = leaders != null ? leaders.FirstOrDefault(l => l.ChaosId == chaosId) : null;
            if (draft == null || draft.ClassId != 0 || leader == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (m_RoomDrafts)
            {
                m_RoomChaosChosen[user.ViewerId] = leader;
            }
            draft.ClassId = leader.ClassId;
            draft.Candidates = TwoPickCandidates(leader.ClassId, ChaosCardPool(leader));
            JsonObject data = new JsonObject();
            data["candidate_card_list"] = RoomTwoPickPairs(draft);
            data["class_info"] = ChaosClassInfo(leaders, leader.ChaosId, leader.ClassId);
            return Result(OK, user, data);
        }

        /// <summary>The chaos leader the user chose in its room's draft, or null (no choice, or not of chaos).</summary>
        private ChaosLeader RoomChaosChosen(User user)
        {
            lock (m_RoomDrafts)
            {
                ChaosLeader chosen;
                return m_RoomChaosChosen.TryGetValue(user.ViewerId, out chosen) ? chosen : null;
            }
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
            ChaosLeader chosen = RoomChaosChosen(user);
            draft.Candidates = complete ? new List<List<int>>() : TwoPickCandidates(draft.ClassId, chosen != null ? ChaosCardPool(chosen) : null);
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
