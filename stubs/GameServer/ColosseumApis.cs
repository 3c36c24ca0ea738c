// Stand-in for the game server's colosseums of other kinds than the unlimited deck's: take two in
// the colosseum (three classes offered, one chosen, then pairs of the class's and neutral cards
// picked until the deck is whole, which is the run's deck), the hall of fame (a deck of each class
// offered, one registered) and the windfall (a deck of each class dealt anew at random, one
// registered); take two's chaos (three chaos leaders offered, each with its class, leader and
// the classes its cards come from, one chosen, then pairs of those classes' and neutral cards).
// The kind is the held colosseum's deck format, a setting of the stand-in; so is the round held
// (else the calendar's), whose runs' wins go on to the next round's group, and the second round's
// to the final, of one free entry, where a run is out at its losses and the champion plays all
// its battles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A chaos leader of a chaos take-two colosseum: its id, class, leader (a character) and the classes its deck's cards come from.</summary>
    public sealed class ChaosLeader
    {
        public int ChaosId { get; set; }
        public int ClassId { get; set; }
        public int CharaId { get; set; }
        public List<int> SourceClassIds { get; set; } = new List<int>();
    }

    public sealed partial class Apis
    {
        // The colosseum's deck formats (the client's ArenaColosseum.API_FORMAT_*: its Format + 1).
        public const int COLOSSEUM_FORMAT_TWO_PICK = 11;
        public const int COLOSSEUM_FORMAT_TWO_PICK_CHAOS = 12;
        /// <summary>The classes a chaos leader's cards come from: its own and others drawn.</summary>
        public const int CHAOS_SOURCE_CLASS_NUM = 2;
        public const int COLOSSEUM_FORMAT_HOF = 32;
        public const int COLOSSEUM_FORMAT_WINDFALL = 34;
        // Where a take-two colosseum's draft stands (the client's ArenaColosseum.eEntryStatus).
        public const int COLOSSEUM_TWO_PICK_CLASS_SELECT = 0;
        public const int COLOSSEUM_TWO_PICK_CARD_SELECT = 1;
        /// <summary>The number a take-two colosseum's drafted deck is known by.</summary>
        public const int COLOSSEUM_DRAFT_DECK_NO = 500;
        /// <summary>The numbers of the decks a hall of fame or windfall colosseum offers: the class's id after these.</summary>
        public const int COLOSSEUM_HOF_DECK_NO_OFFSET = 300;
        public const int COLOSSEUM_WINDFALL_DECK_NO_OFFSET = 400;
        /// <summary>The copies of a card a deck dealt at random holds at most.</summary>
        private const int DEALT_COPIES_MAX = 3;

        /// <summary>
        /// The kind of the colosseum the stand-in holds, by its deck format: the unlimited deck's
        /// (COLOSSEUM_DECK_FORMAT) unless set to take two's, the hall of fame's or the windfall's.
        /// </summary>
        public static int HeldColosseumFormat { get; set; } = COLOSSEUM_DECK_FORMAT;

        // The client's ArenaColosseum.eRound of the later stages' groups.
        public const int COLOSSEUM_ROUND_SECOND_B = 2;
        public const int COLOSSEUM_ROUND_FINAL_B = 4;
        public const int COLOSSEUM_ROUND_FINAL_A = 5;

        /// <summary>
        /// The round the stand-in holds (1 to 3), its period the one about today: 0 keeps the
        /// calendar's (rounds of COLOSSEUM_ROUND_DAYS from the server's opening day). The
        /// colosseum stays the calendar's, so the entries and runs of its rounds carry over.
        /// </summary>
        public static int HeldColosseumRound { get; set; }

        // The final (the third round): its one entry, free, and its battles; a run of it is out
        // at COLOSSEUM_FINAL_ELIMINATE_COUNT losses, and one that plays all its battles without
        // being put out is the colosseum's champion.
        public const int COLOSSEUM_FINAL_ENTRY_NUM = 1;
        public const int COLOSSEUM_FINAL_BATTLE_NUM = 2;

        /// <summary>The colosseum's name, by its first day.</summary>
        private static string ColosseumName(DateTimeOffset opened)
        {
            return "Colosseum " + opened.ToString("yyyy-MM-dd");
        }

        /// <summary>The battles of a run of the round: the final's, or an earlier round's.</summary>
        private static int ColosseumBattleNum(ColosseumRun run)
        {
            return ColosseumStage(run.Round) == 3 ? COLOSSEUM_FINAL_BATTLE_NUM : COLOSSEUM_BATTLE_NUM;
        }

        /// <summary>A run of the final that played all its battles without being put out.</summary>
        private static bool ColosseumChampion(ColosseumRun run)
        {
            return ColosseumStage(run.Round) == 3 && run.Results.Count >= COLOSSEUM_FINAL_BATTLE_NUM
                && run.Results.Count(r => !r) < COLOSSEUM_FINAL_ELIMINATE_COUNT;
        }

        /// <summary>The user's place in the final (round held 3): whether it is the champion, and then of which colosseum.</summary>
        private static void AddColosseumChampion(JsonObject status, ColosseumRun run, int round, DateTimeOffset opened)
        {
            if (round != 3)
            {
                return;
            }
            bool champion = ColosseumChampion(run);
            status["is_champion"] = champion;
            if (champion)
            {
                status["colosseum_name"] = ColosseumName(opened);
            }
        }

        /// <summary>
        /// The final's entry as the entry info tells it (the final held): whether the user may
        /// join it (it went through the second round), and whether its one entry is made.
        /// </summary>
        private void AddColosseumFinalEntry(JsonObject data, User user)
        {
            HeldColosseum(Now(), out int id, out DateTimeOffset opened, out int round);
            if (round != 3)
            {
                return;
            }
            ColosseumRun run = HeldRun(user);
            bool entered = ColosseumStage(run.Round) == 3;
            data["is_able_to_join_round_3"] = entered;
            data["is_already_entry_final_round"] = entered && run.Entries >= COLOSSEUM_FINAL_ENTRY_NUM;
        }

        /// <summary>The round held when it is set (HeldColosseumRound): the colosseum's first day put so that today is of that round.</summary>
        private static void HeldRound(long now, ref DateTimeOffset opened, ref int round)
        {
            if (HeldColosseumRound < 1 || HeldColosseumRound > 3)
            {
                return;
            }
            round = HeldColosseumRound;
            opened = DateTimeOffset.FromUnixTimeSeconds(ServerDayStart(now)).ToOffset(PresentBox.ServerZone).AddDays(-(round - 1) * COLOSSEUM_ROUND_DAYS);
        }

        /// <summary>The stage (1 to 3) of a round id; 0 for out of the colosseum.</summary>
        private static int ColosseumStage(int roundId)
        {
            switch (roundId)
            {
                case COLOSSEUM_ROUND_FIRST:
                    return 1;
                case COLOSSEUM_ROUND_SECOND_B:
                case COLOSSEUM_ROUND_SECOND_A:
                    return 2;
                case COLOSSEUM_ROUND_FINAL_B:
                case COLOSSEUM_ROUND_FINAL_A:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>The round a run of the round goes on to by its wins: the first's to the second's group A, a group to the final's same group; 0 after the final.</summary>
        private static int ColosseumRoundAfter(int roundId)
        {
            switch (roundId)
            {
                case COLOSSEUM_ROUND_FIRST:
                    return COLOSSEUM_ROUND_SECOND_A;
                case COLOSSEUM_ROUND_SECOND_B:
                    return COLOSSEUM_ROUND_FINAL_B;
                case COLOSSEUM_ROUND_SECOND_A:
                    return COLOSSEUM_ROUND_FINAL_A;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A later round under way (stage) and the user's entries of an earlier one, no run of them
        /// under way: the user goes on to the round its runs went on to, with its entries (the
        /// first free) and its record anew, or is out of the colosseum.
        /// </summary>
        private void ColosseumRoundOn(User user, int stage)
        {
            ColosseumRun run = user.Colosseum;
            int from = ColosseumStage(run.Round);
            if (run.IsJoin || from == 0 || from >= stage)
            {
                return;
            }
            int next = ColosseumStage(run.NextRound) == stage ? run.NextRound : COLOSSEUM_ROUND_LOSE;
            _server.Users.Update(user, u =>
            {
                u.Colosseum.Round = next;
                u.Colosseum.NextRound = 0;
                u.Colosseum.Entries = 0;
                u.Colosseum.FreeEntryUsed = false;
                u.Colosseum.Results = new List<bool>();
            });
        }

        private void AddColosseumApis()
        {
            _sessionApis["arena_colosseum/get_candidate_classes"] = ColosseumCandidateClasses;
            _sessionApis["arena_colosseum/class_choose"] = ColosseumClassChoose;
            _sessionApis["arena_colosseum/get_candidate_cards"] = ColosseumCandidateCards;
            _sessionApis["arena_colosseum/card_choose"] = ColosseumCardChoose;
            _sessionApis["arena_colosseum/get_hof_deck_list"] = (request, user) => ColosseumDeckList(user, COLOSSEUM_FORMAT_HOF);
            _sessionApis["arena_colosseum/register_hof_deck"] = (request, user) => ColosseumRegisterOffered(request, user, COLOSSEUM_FORMAT_HOF);
            _sessionApis["arena_colosseum/get_windfall_deck_list"] = (request, user) => ColosseumDeckList(user, COLOSSEUM_FORMAT_WINDFALL);
            _sessionApis["arena_colosseum/register_windfall_deck"] = (request, user) => ColosseumRegisterOffered(request, user, COLOSSEUM_FORMAT_WINDFALL);
        }

        /// <summary>The run's registered deck, which its battles are played with; null before it is registered.</summary>
        private Deck ColosseumRunDeck(User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!run.IsJoin || run.DeckNo == 0)
            {
                return null;
            }
            return new Deck { DeckNo = run.DeckNo, ClassId = run.ClassId, Format = HeldColosseumFormat, CardIds = new List<int>(run.CardIds) };
        }

        /// <summary>The colosseum held is of take two (chaos's too), whose deck is drafted.</summary>
        private static bool HeldTakeTwo()
        {
            return HeldColosseumFormat == COLOSSEUM_FORMAT_TWO_PICK || HeldColosseumFormat == COLOSSEUM_FORMAT_TWO_PICK_CHAOS;
        }

        /// <summary>A take-two run entered and its deck not yet drafted.</summary>
        private bool Drafting(ColosseumRun run)
        {
            return HeldTakeTwo() && run.IsJoin && run.DeckNo == 0;
        }

        /// <summary>The three classes offered to the run's draft (drawn once, when it starts).</summary>
        private JsonObject ColosseumCandidateClasses(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!Drafting(run) || run.ClassId != 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (HeldColosseumFormat == COLOSSEUM_FORMAT_TWO_PICK_CHAOS)
            {
                if (run.CandidateChaos.Count == 0)
                {
                    List<ChaosLeader> leaders = ChaosLeaders();
                    _server.Users.Update(user, u => u.Colosseum.CandidateChaos = leaders);
                }
                return Result(OK, user, ColosseumClassInfo(user.Colosseum));
            }
            if (run.CandidateClassIds.Count == 0)
            {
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
                _server.Users.Update(user, u => u.Colosseum.CandidateClassIds = offered);
            }
            return Result(OK, user, ColosseumClassInfo(user.Colosseum));
        }

        /// <summary>
        /// class_id: one of the classes offered (chaos's: chaos_id, one of the chaos leaders
        /// offered, whose class it is); the first pairs of cards are offered.
        /// </summary>
        private JsonObject ColosseumClassChoose(Request request, User user)
        {
            int classId = request.Int("class_id");
            ColosseumRun run = HeldRun(user);
            ChaosLeader leader = null;
            if (HeldColosseumFormat == COLOSSEUM_FORMAT_TWO_PICK_CHAOS)
            {
                int chaosId = request.Int("chaos_id");
                leader = run.CandidateChaos.FirstOrDefault(l => l.ChaosId == chaosId);
                classId = leader != null ? leader.ClassId : 0;
            }
            if (!Drafting(run) || run.ClassId != 0 || leader == null && !run.CandidateClassIds.Contains(classId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<List<int>> candidates = TwoPickCandidates(classId, leader != null ? ChaosCardPool(leader) : null);
            _server.Users.Update(user, u =>
            {
                u.Colosseum.ClassId = classId;
                u.Colosseum.ChaosId = leader != null ? leader.ChaosId : 0;
                u.Colosseum.Candidates = candidates;
            });
            JsonObject data = new JsonObject();
            data["class_info"] = ColosseumClassInfo(user.Colosseum);
            data["candidate_card_list"] = ColosseumCardPairRows(user.Colosseum);
            return Result(OK, user, data);
        }

        /// <summary>The draft as far as it has gone: its class, the cards picked and the pairs offered.</summary>
        private JsonObject ColosseumCandidateCards(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!Drafting(run) || run.ClassId == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data = new JsonObject();
            data["class_info"] = ColosseumClassInfo(run);
            data["deck_info"] = ColosseumDraftDeck(run);
            data["candidate_card_list"] = ColosseumCardPairRows(run);
            return Result(OK, user, data);
        }

        /// <summary>
        /// selected_id: the pair taken (its id, 1 or 2) goes into the deck; the next pairs are
        /// offered until the deck is whole, which then is the run's deck.
        /// </summary>
        private JsonObject ColosseumCardChoose(Request request, User user)
        {
            int selected = request.Int("selected_id");
            ColosseumRun run = HeldRun(user);
            if (!Drafting(run) || run.ClassId == 0 || selected < 1 || selected > run.Candidates.Count)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<int> pair = run.Candidates[selected - 1];
            bool complete = run.CardIds.Count + pair.Count >= TWO_PICK_DECK_CARD_NUM;
            ChaosLeader chosen = run.CandidateChaos.FirstOrDefault(l => l.ChaosId == run.ChaosId);
            List<List<int>> next = complete ? new List<List<int>>() : TwoPickCandidates(run.ClassId, chosen != null ? ChaosCardPool(chosen) : null);
            _server.Users.Update(user, u =>
            {
                u.Colosseum.CardIds.AddRange(pair);
                u.Colosseum.Candidates = next;
                if (complete)
                {
                    u.Colosseum.DeckNo = COLOSSEUM_DRAFT_DECK_NO;
                }
            });
            JsonObject data = new JsonObject();
            data["deck_info"] = ColosseumDraftDeck(user.Colosseum);
            data["candidate_card_list"] = ColosseumCardPairRows(user.Colosseum);
            return Result(OK, user, data);
        }

        /// <summary>
        /// The classes offered and the one chosen (0 before one is); chaos's: the chaos leaders
        /// offered (each one's id, class, leader and source classes) and the one chosen.
        /// </summary>
        private static JsonObject ColosseumClassInfo(ColosseumRun run)
        {
            if (run.CandidateChaos.Count > 0)
            {
                return ChaosClassInfo(run.CandidateChaos, run.ChaosId, run.ClassId);
            }
            JsonObject info = new JsonObject();
            for (int i = 0; i < TWO_PICK_CLASS_CANDIDATE_NUM; i++)
            {
                info["class_id_" + (i + 1)] = i < run.CandidateClassIds.Count ? run.CandidateClassIds[i] : 0;
            }
            info["selected_class_id"] = run.ClassId;
            return info;
        }

        /// <summary>The drafted deck: its class, the cards picked, and whether it is whole.</summary>
        private static JsonObject ColosseumDraftDeck(ColosseumRun run)
        {
            JsonObject deck = new JsonObject();
            deck["entry_id"] = run.DeckNo;
            deck["class_id"] = run.ClassId;
            deck["card_id_list"] = new JsonArray(run.CardIds.Select(id => (JsonNode)id).ToArray());
            deck["is_select_completed"] = run.CardIds.Count >= TWO_PICK_DECK_CARD_NUM;
            return deck;
        }

        private static JsonArray ColosseumCardPairRows(ColosseumRun run)
        {
            JsonArray rows = new JsonArray();
            for (int i = 0; i < run.Candidates.Count; i++)
            {
                JsonObject pair = new JsonObject();
                pair["id"] = i + 1;
                pair["card_id_1"] = run.Candidates[i][0];
                pair["card_id_2"] = run.Candidates[i][1];
                rows.Add(pair);
            }
            return rows;
        }

        /// <summary>The chaos leaders offered (each one's id, class, leader and source classes) and the one chosen (0 before one is), as the client's CandidateChaos reads them.</summary>
        private static JsonObject ChaosClassInfo(List<ChaosLeader> leaders, int chaosId, int classId)
        {
            JsonObject info = new JsonObject();
            for (int i = 0; i < leaders.Count; i++)
            {
                ChaosLeader leader = leaders[i];
                string n = (i + 1).ToString();
                info["chaos_id_" + n] = leader.ChaosId;
                info["chaos_class_id_" + n] = leader.ClassId;
                info["leader_skin_id_" + n] = leader.CharaId;
                info["source_class_ids_" + n] = new JsonArray(leader.SourceClassIds.Select(id => (JsonNode)id).ToArray());
            }
            ChaosLeader chosen = leaders.FirstOrDefault(l => l.ChaosId == chaosId);
            info["selected_chaos_id"] = chaosId;
            info["selected_leader_skin_id"] = chosen != null ? chosen.CharaId : 0;
            info["selected_class_id"] = classId;
            return info;
        }

        /// <summary>
        /// Three chaos leaders of classes drawn at random: each one's leader the class's own
        /// character (of the class character master), its cards of its class and of another drawn
        /// (CHAOS_SOURCE_CLASS_NUM in all), its id the class's and the other's (class * 100 + other).
        /// </summary>
        private List<ChaosLeader> ChaosLeaders()
        {
            List<int> classes = Enumerable.Range(CLASS_ID_MIN, CLASS_ID_MAX - CLASS_ID_MIN + 1).ToList();
            List<ChaosLeader> leaders = new List<ChaosLeader>();
            lock (s_Random)
            {
                while (leaders.Count < TWO_PICK_CLASS_CANDIDATE_NUM)
                {
                    int classId = classes[s_Random.Next(classes.Count)];
                    classes.Remove(classId);
                    List<int> others = Enumerable.Range(CLASS_ID_MIN, CLASS_ID_MAX - CLASS_ID_MIN + 1).Where(c => c != classId).ToList();
                    List<int> sources = new List<int> { classId };
                    while (sources.Count < CHAOS_SOURCE_CLASS_NUM)
                    {
                        int other = others[s_Random.Next(others.Count)];
                        others.Remove(other);
                        sources.Add(other);
                    }
                    leaders.Add(new ChaosLeader { ChaosId = classId * 100 + sources[1], ClassId = classId, CharaId = ClassLeader(classId), SourceClassIds = sources });
                }
            }
            return leaders;
        }

        /// <summary>The class's own character (the class character master's row of the class whose character is its own skin); the class's id when there is none.</summary>
        private int ClassLeader(int classId)
        {
            string[] row = File.ReadAllLines(Path.Combine(_server.DataDir, "patch", "AssetBundles", "master", "chara", "class_chara_master"))
                .Select(line => line.Split(',')).FirstOrDefault(columns => columns.Length > 2 && columns[1] == classId.ToString() && columns[0] == columns[2]);
            return row != null ? int.Parse(row[0]) : classId;
        }

        /// <summary>The card master's cards of the chaos leader's source classes and the neutral ones, by id.</summary>
        private List<int> ChaosCardPool(ChaosLeader leader)
        {
            return CardRows().Values
                .Where(card => (int)card["clan"] == 0 || leader.SourceClassIds.Contains((int)card["clan"]))
                .Select(card => (int)card["card_id"])
                .OrderBy(id => id)
                .ToList();
        }

        /// <summary>The run's chaos leader (chaos's take two), as the colosseum's page reads it: its id and its leader.</summary>
        private static void AddColosseumChaos(JsonObject data, ColosseumRun run)
        {
            ChaosLeader chosen = run.CandidateChaos.FirstOrDefault(l => l.ChaosId == run.ChaosId);
            if (chosen == null)
            {
                return;
            }
            data["selected_chaos_id"] = chosen.ChaosId;
            data["leader_skin_id"] = chosen.CharaId;
        }

        /// <summary>The card master's cards of the class and the neutral ones, by id.</summary>
        private List<int> ClassCardPool(int classId)
        {
            return CardRows().Values
                .Where(card => (int)card["clan"] == 0 || (int)card["clan"] == classId)
                .Select(card => (int)card["card_id"])
                .OrderBy(id => id)
                .ToList();
        }

        /// <summary>
        /// The decks the run may choose from, offered anew: the hall of fame's, each class's
        /// default deck; the windfall's, a whole deck of each class dealt at random of its class's
        /// and the neutral cards. The data is the list itself.
        /// </summary>
        private JsonObject ColosseumDeckList(User user, int format)
        {
            ColosseumRun run = HeldRun(user);
            if (HeldColosseumFormat != format || !run.IsJoin || run.DeckNo != 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<Deck> offered = new List<Deck>();
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                Deck deck = format == COLOSSEUM_FORMAT_HOF ? DefaultDeck(DEFAULT_DECK_NO_OFFSET + classId) : DealtDeck(classId);
                if (deck == null || deck.CardIds.Count != DECK_CARD_NUM)
                {
                    continue;
                }
                deck.DeckNo = (format == COLOSSEUM_FORMAT_HOF ? COLOSSEUM_HOF_DECK_NO_OFFSET : COLOSSEUM_WINDFALL_DECK_NO_OFFSET) + classId;
                deck.Format = format;
                offered.Add(deck);
            }
            _server.Users.Update(user, u => u.Colosseum.OfferedDecks = offered);
            JsonArray rows = new JsonArray();
            foreach (Deck deck in offered)
            {
                JsonObject row = new JsonObject();
                row["deck_no"] = deck.DeckNo;
                row["deck_format"] = deck.Format;
                row["class_id"] = deck.ClassId;
                row["deck_name"] = deck.Name;
                row["sleeve_id"] = 0;
                row["leader_skin_id"] = 0;
                row["card_id_array"] = new JsonArray(deck.CardIds.Select(id => (JsonNode)id).ToArray());
                row["is_complete_deck"] = true;
                rows.Add(row);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = rows;
            return answer;
        }

        /// <summary>A whole deck of the class dealt at random of its class's and the neutral cards; null when they are too few.</summary>
        private Deck DealtDeck(int classId)
        {
            List<int> pool = ClassCardPool(classId);
            if (pool.Count * DEALT_COPIES_MAX < DECK_CARD_NUM)
            {
                return null;
            }
            List<int> cards = new List<int>();
            lock (s_Random)
            {
                while (cards.Count < DECK_CARD_NUM)
                {
                    int card = pool[s_Random.Next(pool.Count)];
                    if (cards.Count(id => id == card) < DEALT_COPIES_MAX)
                    {
                        cards.Add(card);
                    }
                }
            }
            cards.Sort();
            return new Deck { ClassId = classId, CardIds = cards };
        }

        /// <summary>deck_no_list: the one deck of those offered the run registers.</summary>
        private JsonObject ColosseumRegisterOffered(Request request, User user, int format)
        {
            JsonArray numbers = JsonNode.Parse(request.Text("deck_no_list") ?? "[]") as JsonArray;
            ColosseumRun run = HeldRun(user);
            if (HeldColosseumFormat != format || !run.IsJoin || run.DeckNo != 0 || numbers == null || numbers.Count != 1)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int deckNo = (int)numbers[0];
            Deck deck = run.OfferedDecks.FirstOrDefault(d => d.DeckNo == deckNo);
            if (deck == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.Colosseum.DeckNo = deck.DeckNo;
                u.Colosseum.ClassId = deck.ClassId;
                u.Colosseum.CardIds = new List<int>(deck.CardIds);
                u.Colosseum.OfferedDecks = new List<Deck>();
            });
            return Result(OK, user, new JsonObject());
        }
    }
}
