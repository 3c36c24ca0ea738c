// Stand-in for the game server's take-two arena and colosseum: a take-two entry paid in crystals,
// rupies or a take-two ticket, three classes offered and one chosen, then pairs of the class's and
// neutral cards picked two at a time until the deck is whole; and the colosseum held from the
// server's opening day, its rounds' periods and their groups, the user's entries (the first one
// free, the others paid), the deck registered, its battles' results, its end and retirement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A take-two run: entered, the classes offered and the one chosen, the cards picked and the pairs offered next.</summary>
    public sealed class TwoPickRun
    {
        public bool IsJoin { get; set; }
        public List<int> CandidateClassIds { get; set; } = new List<int>();
        public int ClassId { get; set; }
        public List<int> CardIds { get; set; } = new List<int>();
        /// <summary>The two pairs offered for the next pick, each of two card ids.</summary>
        public List<List<int>> Candidates { get; set; } = new List<List<int>>();
        /// <summary>The run's battles, true a win.</summary>
        public List<bool> Results { get; set; } = new List<bool>();
    }

    /// <summary>The user's place in a colosseum: its entries, the run under way and its deck and battles.</summary>
    public sealed class ColosseumRun
    {
        /// <summary>The colosseum the entries are of (a new one starts them again).</summary>
        public int ColosseumId { get; set; }
        public int Entries { get; set; }
        public bool FreeEntryUsed { get; set; }
        public bool IsJoin { get; set; }
        /// <summary>The deck registered for the run (its number, class and cards), 0 before it is.</summary>
        public int DeckNo { get; set; }
        public int ClassId { get; set; }
        public List<int> CardIds { get; set; } = new List<int>();
        public List<bool> Results { get; set; } = new List<bool>();
        /// <summary>The round the user's entries are of (the client's ArenaColosseum.eRound): the first, a group of a later one, or out.</summary>
        public int Round { get; set; } = Apis.COLOSSEUM_ROUND_FIRST;
        /// <summary>The round the user goes on to (the client's ArenaColosseum.eRound), 0 until a run goes through.</summary>
        public int NextRound { get; set; }
        /// <summary>A take-two colosseum's draft: the classes offered, and the pairs of cards offered next.</summary>
        public List<int> CandidateClassIds { get; set; } = new List<int>();
        public List<List<int>> Candidates { get; set; } = new List<List<int>>();
        /// <summary>A chaos take-two colosseum's draft: the chaos leaders offered, and the one chosen (0 before one is).</summary>
        public List<ChaosLeader> CandidateChaos { get; set; } = new List<ChaosLeader>();
        public int ChaosId { get; set; }
        /// <summary>The decks a hall of fame or windfall colosseum offers the run to choose from.</summary>
        public List<Deck> OfferedDecks { get; set; } = new List<Deck>();
    }

    public sealed partial class Apis
    {
        // The take-two entry's costs, each way of paying (the client's ArenaData.eARENA_PAY).
        public const int TWO_PICK_CRYSTAL_COST = 150;
        public const int TWO_PICK_RUPY_COST = 150;
        public const int TWO_PICK_TICKET_COST = 1;
        public const int TWO_PICK_TICKET_ITEM_ID = 2001;
        public const int ARENA_PAY_TICKET = 3;
        public const int TWO_PICK_CLASS_CANDIDATE_NUM = 3;
        public const int TWO_PICK_DECK_CARD_NUM = 30;
        public const int TWO_PICK_BATTLE_NUM = 5;

        // The colosseum of the month: an unlimited deck (unless the stand-in holds another kind:
        // HeldColosseumFormat), three rounds of about ten days each, and entries a round.
        public const int COLOSSEUM_DECK_FORMAT = FORMAT_UNLIMITED;
        public const int COLOSSEUM_ROUND_DAYS = 10;
        public const int COLOSSEUM_ENTRY_NUM = 3;
        public const int COLOSSEUM_CRYSTAL_COST = 150;
        public const int COLOSSEUM_RUPY_COST = 150;
        public const int COLOSSEUM_TICKET_COST = 1;
        public const int COLOSSEUM_BATTLE_NUM = 5;
        public const int COLOSSEUM_BREAKTHROUGH_NUM = 3;
        public const int COLOSSEUM_FINAL_ELIMINATE_COUNT = 2;
        // The client's ArenaColosseum.eRound: the first round, and out of the colosseum.
        public const int COLOSSEUM_ROUND_FIRST = 1;
        public const int COLOSSEUM_ROUND_LOSE = 6;
        /// <summary>The round a run of the first round goes on to by its wins: the second's group A.</summary>
        public const int COLOSSEUM_ROUND_SECOND_A = 3;
        public const int COLOSSEUM_TICKET_ITEM_ID = 2002;
        public const int ARENA_PAY_FREE = 4;
        /// <summary>The rupies of the reward box of a colosseum's run, a grade (the box's grade is one more a win).</summary>
        public const int COLOSSEUM_BOX_RUPY = 50;

        /// <summary>The day the server opened (0:00 server time), when its colosseum's first round began.</summary>
        private readonly long m_ColosseumOpened = ServerDayStart(Now());

        private void AddArenaApis()
        {
            _sessionApis["arena_two_pick/top"] = TwoPickTop;
            _sessionApis["arena_two_pick/entry"] = TwoPickEntry;
            _sessionApis["arena_two_pick/class_choose"] = TwoPickClassChoose;
            _sessionApis["arena_two_pick/card_choose"] = TwoPickCardChoose;
            _sessionApis["arena_colosseum/get_fee_info"] = ColosseumFeeInfo;
            _sessionApis["arena_colosseum/event_info"] = ColosseumEventInfo;
            _sessionApis["arena_colosseum/entry"] = ColosseumEntry;
            _sessionApis["arena_colosseum/register_deck"] = ColosseumRegisterDeck;
            _sessionApis["arena_colosseum/top"] = ColosseumTop;
            _sessionApis["arena_colosseum/retire"] = ColosseumRetire;
            _sessionApis["arena_colosseum/finish"] = ColosseumFinish;
            _sessionApis["colosseum_battle/do_matching"] = (request, user) => DoMatching(request, user, "colosseum_battle", ColosseumRunDeck(user));
            _sessionApis["colosseum_battle/finish"] = ColosseumBattleFinish;
        }

        /// <summary>My page's take-two part: whether the user is in a run, and the entry's costs.</summary>
        internal static JsonObject TwoPickMyPageInfo(User user)
        {
            JsonObject twoPick = new JsonObject();
            twoPick["is_join"] = user.TwoPick.IsJoin;
            twoPick["cost"] = TWO_PICK_CRYSTAL_COST;
            twoPick["rupy_cost"] = TWO_PICK_RUPY_COST;
            twoPick["ticket_cost"] = TWO_PICK_TICKET_COST;
            return twoPick;
        }

        /// <summary>The user's run as far as it has gone; nothing when the user is in none.</summary>
        private JsonObject TwoPickTop(Request request, User user)
        {
            JsonObject data = new JsonObject();
            if (user.TwoPick.IsJoin)
            {
                AddTwoPickRun(data, user.TwoPick);
            }
            return Result(OK, user, data);
        }

        /// <summary>
        /// consume_item_type: the entry is paid as asked, if the user holds enough, and three
        /// classes are offered; one run at a time.
        /// </summary>
        private JsonObject TwoPickEntry(Request request, User user)
        {
            int pay = request.Int("consume_item_type");
            if (user.TwoPick.IsJoin)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int tickets = user.Items.TryGetValue(TWO_PICK_TICKET_ITEM_ID, out int held) ? held : 0;
            JsonObject paid;
            if (pay == SEALED_PAY_CRYSTAL && user.Crystal >= TWO_PICK_CRYSTAL_COST)
            {
                _server.Users.Update(user, u => u.Crystal -= TWO_PICK_CRYSTAL_COST);
                paid = GoodsRow(PresentBox.GOODS_CRYSTAL, 0, user.Crystal);
            }
            else if (pay == SEALED_PAY_RUPY && user.Rupy >= TWO_PICK_RUPY_COST)
            {
                _server.Users.Update(user, u => u.Rupy -= TWO_PICK_RUPY_COST);
                paid = GoodsRow(PresentBox.GOODS_RUPY, 0, user.Rupy);
            }
            else if (pay == ARENA_PAY_TICKET && tickets >= TWO_PICK_TICKET_COST)
            {
                _server.Users.Update(user, u => u.Items[TWO_PICK_TICKET_ITEM_ID] = tickets - TWO_PICK_TICKET_COST);
                paid = GoodsRow(PresentBox.GOODS_ITEM, TWO_PICK_TICKET_ITEM_ID, tickets - TWO_PICK_TICKET_COST);
            }
            else
            {
                return Result(INVALID_PARAMETER, user, null);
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
            _server.Users.Update(user, u => u.TwoPick = new TwoPickRun { IsJoin = true, CandidateClassIds = offered });

            JsonObject data = new JsonObject();
            data["candidate_class_ids"] = new JsonArray(offered.Select(id => (JsonNode)id).ToArray());
            data["reward_list"] = new JsonArray(paid);
            AddTwoPickRun(data, user.TwoPick);
            return Result(OK, user, data);
        }

        /// <summary>class_id: one of the classes offered; the first pairs of cards are offered.</summary>
        private JsonObject TwoPickClassChoose(Request request, User user)
        {
            int classId = request.Int("class_id");
            TwoPickRun run = user.TwoPick;
            if (!run.IsJoin || run.ClassId != 0 || !run.CandidateClassIds.Contains(classId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<List<int>> candidates = TwoPickCandidates(classId);
            _server.Users.Update(user, u =>
            {
                u.TwoPick.ClassId = classId;
                u.TwoPick.Candidates = candidates;
            });
            JsonObject data = new JsonObject();
            AddTwoPickRun(data, user.TwoPick);
            return Result(OK, user, data);
        }

        /// <summary>
        /// selected_id: the pair taken (its id, 1 or 2) goes into the deck; the next pairs are
        /// offered until the deck is whole.
        /// </summary>
        private JsonObject TwoPickCardChoose(Request request, User user)
        {
            int selected = request.Int("selected_id");
            TwoPickRun run = user.TwoPick;
            if (!run.IsJoin || run.ClassId == 0 || selected < 1 || selected > run.Candidates.Count)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<int> pair = run.Candidates[selected - 1];
            bool complete = run.CardIds.Count + pair.Count >= TWO_PICK_DECK_CARD_NUM;
            List<List<int>> next = complete ? new List<List<int>>() : TwoPickCandidates(run.ClassId);
            _server.Users.Update(user, u =>
            {
                u.TwoPick.CardIds.AddRange(pair);
                u.TwoPick.Candidates = next;
            });
            JsonObject data = new JsonObject();
            AddTwoPickRun(data, user.TwoPick);
            return Result(OK, user, data);
        }

        /// <summary>Two pairs of cards of the class or neutral (or of the pool given), drawn at random.</summary>
        private List<List<int>> TwoPickCandidates(int classId, List<int> pool = null)
        {
            pool = pool ?? ClassCardPool(classId);
            List<List<int>> pairs = new List<List<int>>();
            if (pool.Count == 0)
            {
                return pairs;
            }
            lock (s_Random)
            {
                for (int i = 0; i < 2; i++)
                {
                    pairs.Add(new List<int> { pool[s_Random.Next(pool.Count)], pool[s_Random.Next(pool.Count)] });
                }
            }
            return pairs;
        }

        /// <summary>The run's classes, its deck once a class is chosen, the pairs offered, and its battles.</summary>
        private static void AddTwoPickRun(JsonObject data, TwoPickRun run)
        {
            JsonObject classInfo = new JsonObject();
            for (int i = 0; i < TWO_PICK_CLASS_CANDIDATE_NUM; i++)
            {
                classInfo["class_id_" + (i + 1)] = i < run.CandidateClassIds.Count ? run.CandidateClassIds[i] : 0;
            }
            classInfo["selected_class_id"] = run.ClassId;
            data["class_info"] = classInfo;
            if (run.ClassId != 0)
            {
                JsonObject deck = new JsonObject();
                deck["class_id"] = run.ClassId;
                deck["card_id_list"] = new JsonArray(run.CardIds.Select(id => (JsonNode)id).ToArray());
                deck["is_select_completed"] = run.CardIds.Count >= TWO_PICK_DECK_CARD_NUM;
                data["deck_info"] = deck;
                JsonArray candidates = new JsonArray();
                for (int i = 0; i < run.Candidates.Count; i++)
                {
                    JsonObject pair = new JsonObject();
                    pair["id"] = i + 1;
                    pair["card_id_1"] = run.Candidates[i][0];
                    pair["card_id_2"] = run.Candidates[i][1];
                    candidates.Add(pair);
                }
                data["candidate_card_list"] = candidates;
            }
            data["battle_result"] = TwoPickBattles(run);
            JsonObject entry = new JsonObject();
            entry["max_battle_count"] = TWO_PICK_BATTLE_NUM;
            data["entry_info"] = entry;
        }

        private static long ServerDayStart(long now)
        {
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
            return new DateTimeOffset(local.Year, local.Month, local.Day, 0, 0, 0, local.Offset).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The colosseum held now: one of three rounds of COLOSSEUM_ROUND_DAYS each, the first from
        /// the server's opening day, then the next colosseum; its id (the server day it opened, so
        /// that a server opened anew holds a new one), its first day, and the round under way (1 to 3).
        /// </summary>
        private void HeldColosseum(long now, out int id, out DateTimeOffset opened, out int round)
        {
            long days = Math.Max(0, (now - m_ColosseumOpened) / 86400);
            long held = days / (3 * COLOSSEUM_ROUND_DAYS);
            round = (int)(days % (3 * COLOSSEUM_ROUND_DAYS)) / COLOSSEUM_ROUND_DAYS + 1;
            opened = DateTimeOffset.FromUnixTimeSeconds(m_ColosseumOpened + held * 3L * COLOSSEUM_ROUND_DAYS * 86400).ToOffset(PresentBox.ServerZone);
            id = (int)PresentBox.ServerDay(opened.ToUnixTimeSeconds());
            if (HeldColosseumFormat != COLOSSEUM_DECK_FORMAT)
            {
                // a colosseum of another kind is one of its own, its entries apart
                id = id * 100 + HeldColosseumFormat;
            }
            HeldRound(now, ref opened, ref round);
        }

        /// <summary>The colosseum held now and the round under way, with its start and end.</summary>
        internal JsonObject ColosseumInfo(long now)
        {
            HeldColosseum(now, out int id, out DateTimeOffset opened, out int round);
            DateTimeOffset start = opened.AddDays((round - 1) * COLOSSEUM_ROUND_DAYS);
            JsonObject info = new JsonObject();
            info["is_colosseum_period"] = true;
            info["colosseum_id"] = id;
            info["colosseum_name"] = ColosseumName(opened);
            info["deck_format"] = HeldColosseumFormat;
            info["is_round_period"] = true;
            info["is_special_mode"] = 0;
            info["now_round"] = round;
            info["start_time"] = PresentBox.ServerTimeText(start.ToUnixTimeSeconds());
            info["end_time"] = PresentBox.ServerTimeText(start.AddDays(COLOSSEUM_ROUND_DAYS).ToUnixTimeSeconds());
            info["is_display_tips"] = 0;
            return info;
        }

        /// <summary>
        /// The colosseum's schedule: the whole colosseum's period, and each stage's (the first
        /// round, the second's groups A and B, the final's groups A and B) with its battles, the
        /// wins that go through and the entries; the first round's group has no name.
        /// </summary>
        private JsonObject ColosseumEventInfo(Request request, User user)
        {
            HeldColosseum(Now(), out int id, out DateTimeOffset opened, out int nowRound);
            JsonObject data = new JsonObject();
            JsonObject info = new JsonObject();
            info["format"] = HeldColosseumFormat;
            info["start_time"] = PresentBox.ServerTimeText(opened.ToUnixTimeSeconds());
            info["end_time"] = PresentBox.ServerTimeText(opened.AddDays(3 * COLOSSEUM_ROUND_DAYS).ToUnixTimeSeconds());
            info["final_round_eliminate_count"] = COLOSSEUM_FINAL_ELIMINATE_COUNT;
            data["colosseum_info"] = info;
            for (int stage = 1; stage <= 3; stage++)
            {
                DateTimeOffset start = opened.AddDays((stage - 1) * COLOSSEUM_ROUND_DAYS);
                JsonObject round = new JsonObject();
                round["start_time"] = PresentBox.ServerTimeText(start.ToUnixTimeSeconds());
                round["end_time"] = PresentBox.ServerTimeText(start.AddDays(COLOSSEUM_ROUND_DAYS).ToUnixTimeSeconds());
                round["is_now_round"] = nowRound == stage;
                JsonArray groups = new JsonArray();
                // a later stage's groups in the order of their round ids (B before A)
                foreach (string group in stage == 1 ? new[] { "" } : new[] { "B", "A" })
                {
                    JsonObject detail = new JsonObject();
                    detail["group"] = group;
                    detail["max_battle_count"] = stage == 3 ? COLOSSEUM_FINAL_BATTLE_NUM : COLOSSEUM_BATTLE_NUM;
                    detail["breakthrough_number"] = COLOSSEUM_BREAKTHROUGH_NUM;
                    detail["entry_number"] = stage == 3 ? COLOSSEUM_FINAL_ENTRY_NUM : COLOSSEUM_ENTRY_NUM;
                    groups.Add(detail);
                }
                round["round_detail"] = groups;
                data[stage.ToString()] = round;
            }
            data["colosseum_status"] = ColosseumStatus(user);
            return Result(OK, user, data);
        }

        /// <summary>
        /// The user's run of the colosseum held now: a run of an earlier colosseum is over, and its
        /// entries start again.
        /// </summary>
        private ColosseumRun HeldRun(User user)
        {
            HeldColosseum(Now(), out int id, out DateTimeOffset opened, out int round);
            if (user.Colosseum.ColosseumId != id)
            {
                _server.Users.Update(user, u => u.Colosseum = new ColosseumRun { ColosseumId = id });
            }
            ColosseumRoundOn(user, round);
            return user.Colosseum;
        }

        /// <summary>
        /// The user's place in the colosseum: in the round under way, when the user's entries are
        /// of it (the first round's, or the group gone on to), the entries left, the user's round
        /// and the one its runs went on to; else the user is out of it.
        /// </summary>
        private JsonObject ColosseumStatus(User user)
        {
            HeldColosseum(Now(), out int id, out DateTimeOffset opened, out int round);
            ColosseumRun run = HeldRun(user);
            bool entered = ColosseumStage(run.Round) == round;
            JsonObject status = new JsonObject();
            status["rest_entry_num"] = entered ? (round == 3 ? COLOSSEUM_FINAL_ENTRY_NUM : COLOSSEUM_ENTRY_NUM) - run.Entries : 0;
            status["now_round_id"] = entered ? run.Round : COLOSSEUM_ROUND_LOSE;
            status["next_round_id"] = entered ? run.NextRound : COLOSSEUM_ROUND_LOSE;
            AddColosseumChampion(status, run, round, opened);
            return status;
        }

        /// <summary>Whether the user's next entry of the colosseum is free: the first of the colosseum, while entries are open.</summary>
        internal bool ColosseumFreeEntry(User user)
        {
            ColosseumRun run = HeldRun(user);
            return !run.FreeEntryUsed && !run.IsJoin && (int)ColosseumStatus(user)["rest_entry_num"] > 0;
        }

        /// <summary>
        /// The colosseum's entry: the run under way, whether the next entry is free (the first of
        /// the colosseum), its costs, the colosseum and the user's place in it; the deck's format
        /// while the run waits for its deck.
        /// </summary>
        private JsonObject ColosseumFeeInfo(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            JsonObject data = new JsonObject();
            data["is_unfinished_entry_exists"] = run.IsJoin;
            data["is_allowed_free_entry"] = ColosseumFreeEntry(user);
            if (run.IsJoin && run.DeckNo == 0)
            {
                data["deck_format"] = HeldColosseumFormat;
                if (HeldTakeTwo())
                {
                    data["two_pick_status"] = run.ClassId == 0 ? COLOSSEUM_TWO_PICK_CLASS_SELECT : COLOSSEUM_TWO_PICK_CARD_SELECT;
                }
            }
            JsonObject fees = new JsonObject();
            fees["crystal_cost"] = COLOSSEUM_CRYSTAL_COST;
            fees["rupy_cost"] = COLOSSEUM_RUPY_COST;
            fees["ticket_cost"] = COLOSSEUM_TICKET_COST;
            data["fee_list"] = fees;
            data["colosseum_info"] = ColosseumInfo(Now());
            data["colosseum_status"] = ColosseumStatus(user);
            AddColosseumFinalEntry(data, user);
            return Result(OK, user, data);
        }

        /// <summary>
        /// consume_item_type: an entry of the first round, free the first time, else paid as asked
        /// if the user holds enough; none while a run is under way or no entries are left.
        /// </summary>
        private JsonObject ColosseumEntry(Request request, User user)
        {
            int pay = request.Int("consume_item_type");
            ColosseumRun run = HeldRun(user);
            if (run.IsJoin || (int)ColosseumStatus(user)["rest_entry_num"] <= 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int tickets = user.Items.TryGetValue(COLOSSEUM_TICKET_ITEM_ID, out int held) ? held : 0;
            JsonArray paid = new JsonArray();
            if (pay == ARENA_PAY_FREE && ColosseumFreeEntry(user))
            {
                _server.Users.Update(user, u => u.Colosseum.FreeEntryUsed = true);
            }
            else if (pay == SEALED_PAY_CRYSTAL && user.Crystal >= COLOSSEUM_CRYSTAL_COST)
            {
                _server.Users.Update(user, u => u.Crystal -= COLOSSEUM_CRYSTAL_COST);
                paid.Add(GoodsRow(PresentBox.GOODS_CRYSTAL, 0, user.Crystal));
            }
            else if (pay == SEALED_PAY_RUPY && user.Rupy >= COLOSSEUM_RUPY_COST)
            {
                _server.Users.Update(user, u => u.Rupy -= COLOSSEUM_RUPY_COST);
                paid.Add(GoodsRow(PresentBox.GOODS_RUPY, 0, user.Rupy));
            }
            else if (pay == ARENA_PAY_TICKET && tickets >= COLOSSEUM_TICKET_COST)
            {
                _server.Users.Update(user, u => u.Items[COLOSSEUM_TICKET_ITEM_ID] = tickets - COLOSSEUM_TICKET_COST);
                paid.Add(GoodsRow(PresentBox.GOODS_ITEM, COLOSSEUM_TICKET_ITEM_ID, tickets - COLOSSEUM_TICKET_COST));
            }
            else
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.Colosseum.Entries++;
                u.Colosseum.IsJoin = true;
                u.Colosseum.DeckNo = 0;
                u.Colosseum.ClassId = 0;
                u.Colosseum.CardIds = new List<int>();
                u.Colosseum.Results = new List<bool>();
                u.Colosseum.CandidateClassIds = new List<int>();
                u.Colosseum.Candidates = new List<List<int>>();
                u.Colosseum.CandidateChaos = new List<ChaosLeader>();
                u.Colosseum.ChaosId = 0;
            });
            JsonObject data = new JsonObject();
            data["reward_list"] = paid;
            JsonObject entry = new JsonObject();
            entry["deck_format"] = HeldColosseumFormat;
            data["entry_info"] = entry;
            return Result(OK, user, data);
        }

        /// <summary>
        /// deck_no_list: the one deck of the run, the user's own or a class's default deck, whole
        /// (DECK_CARD_NUM cards), registered once the run is entered.
        /// </summary>
        private JsonObject ColosseumRegisterDeck(Request request, User user)
        {
            JsonArray numbers = JsonNode.Parse(request.Text("deck_no_list") ?? "[]") as JsonArray;
            ColosseumRun run = HeldRun(user);
            if (!run.IsJoin || run.DeckNo != 0 || numbers == null || numbers.Count != 1 || HeldColosseumFormat != COLOSSEUM_DECK_FORMAT)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int deckNo = (int)numbers[0];
            Deck deck = user.Decks.FirstOrDefault(d => d.DeckNo == deckNo) ?? DefaultDeck(deckNo);
            if (deck == null || deck.CardIds.Count != DECK_CARD_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.Colosseum.DeckNo = deck.DeckNo;
                u.Colosseum.ClassId = deck.ClassId;
                u.Colosseum.CardIds = new List<int>(deck.CardIds);
            });
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// The run under way: its entry (by the deck's number, which its battles are matched with),
        /// the colosseum, the round, the deck, the battles and the wins that go through.
        /// </summary>
        private JsonObject ColosseumTop(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!run.IsJoin || run.DeckNo == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data = new JsonObject();
            JsonObject entry = new JsonObject();
            entry["id"] = run.DeckNo;
            data["entry_info"] = entry;
            JsonObject info = ColosseumInfo(Now());
            data["colosseum_info"] = info;
            data["now_round_id"] = run.Round;
            JsonObject deck = new JsonObject();
            deck["deck_no"] = run.DeckNo;
            deck["deck_format"] = HeldColosseumFormat;
            deck["class_id"] = run.ClassId;
            deck["deck_name"] = "";
            deck["sleeve_id"] = 0;
            deck["leader_skin_id"] = 0;
            deck["card_id_array"] = new JsonArray(run.CardIds.Select(id => (JsonNode)id).ToArray());
            deck["is_complete_deck"] = true;
            data["user_deck"] = new JsonArray(deck);
            data["max_battle_count"] = ColosseumBattleNum(run);
            AddColosseumResults(data, run);
            data["final_round_eliminate_count"] = COLOSSEUM_FINAL_ELIMINATE_COUNT;
            data["end_time"] = info["end_time"].DeepClone();
            data["breakthrough_number"] = COLOSSEUM_BREAKTHROUGH_NUM;
            // the reward box's grade by the wins: one grade more a win
            data["box_grade_list"] = new JsonArray(Enumerable.Range(1, ColosseumBattleNum(run) + 1).Select(grade => (JsonNode)grade).ToArray());
            data["colosseum_status"] = ColosseumStatus(user);
            AddColosseumChaos(data, run);
            return Result(OK, user, data);
        }

        /// <summary>
        /// A colosseum battle's end, reported once by each side of a battle the colosseum's
        /// matching paired: the finish of any battle, and its win or loss added to the run's
        /// battles (no more once the run is over); the run's record after it and the user's place
        /// (the next round's group once its wins go through).
        /// </summary>
        private JsonObject ColosseumBattleFinish(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            Matchmaking.Entry battle = _server.Matching.Find(user.ViewerId);
            if (!run.IsJoin || run.DeckNo == 0 || battle == null || battle.Queue != "colosseum_battle" || battle.BattleId == null
                || ColosseumRunOver(run))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject answer = Finishes.Finish(request, user, 0);
            bool isWin = (int)answer["data"]["battle_result"] == BattleFinish.RESULT_WIN;
            _server.Users.Update(user, u =>
            {
                u.Colosseum.Results.Add(isWin);
                if (u.Colosseum.Results.Count(r => r) >= COLOSSEUM_BREAKTHROUGH_NUM && ColosseumRoundAfter(u.Colosseum.Round) != 0)
                {
                    u.Colosseum.NextRound = ColosseumRoundAfter(u.Colosseum.Round);
                }
            });
            JsonObject data = answer["data"].AsObject();
            AddColosseumResults(data, user.Colosseum);
            data["colosseum_status"] = ColosseumStatus(user);
            return answer;
        }

        /// <summary>A run is over once its battles are played or its wins go through (the final's: or its losses put it out).</summary>
        private static bool ColosseumRunOver(ColosseumRun run)
        {
            if (ColosseumStage(run.Round) == 3)
            {
                return run.Results.Count >= COLOSSEUM_FINAL_BATTLE_NUM || run.Results.Count(r => !r) >= COLOSSEUM_FINAL_ELIMINATE_COUNT;
            }
            return run.Results.Count >= COLOSSEUM_BATTLE_NUM || run.Results.Count(r => r) >= COLOSSEUM_BREAKTHROUGH_NUM;
        }

        /// <summary>Whether the run is over, and its battles' results (1 a win) with the wins.</summary>
        private static void AddColosseumResults(JsonObject data, ColosseumRun run)
        {
            data["is_finish"] = ColosseumRunOver(run);
            JsonObject battles = new JsonObject();
            battles["result_list"] = new JsonArray(run.Results.Select(r => (JsonNode)(r ? 1 : 0)).ToArray());
            battles["win_count"] = run.Results.Count(r => r);
            data["battle_results"] = battles;
        }

        /// <summary>
        /// The run given up: it ends with the box of the wins it had, its rupies
        /// (COLOSSEUM_BOX_RUPY a grade) to the user.
        /// </summary>
        private JsonObject ColosseumRetire(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!run.IsJoin)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return EndColosseumRun(user, run);
        }

        /// <summary>The run over (its battles played or its wins gone through): it ends with the box of its wins, as a retirement does.</summary>
        private JsonObject ColosseumFinish(Request request, User user)
        {
            ColosseumRun run = HeldRun(user);
            if (!run.IsJoin || !ColosseumRunOver(run))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return EndColosseumRun(user, run);
        }

        /// <summary>The run ended: the box of the wins it had, its rupies (COLOSSEUM_BOX_RUPY a grade) to the user.</summary>
        private JsonObject EndColosseumRun(User user, ColosseumRun run)
        {
            int rupy = COLOSSEUM_BOX_RUPY * (run.Results.Count(r => r) + 1);
            _server.Users.Update(user, u =>
            {
                u.Colosseum.IsJoin = false;
                u.Rupy += rupy;
            });
            JsonObject data = new JsonObject();
            data["rewards"] = new JsonArray(RewardRow(PresentBox.GOODS_RUPY, 0, rupy));
            data["reward_list"] = new JsonArray(GoodsRow(PresentBox.GOODS_RUPY, 0, user.Rupy));
            data["colosseum_status"] = ColosseumStatus(user);
            return Result(OK, user, data);
        }
    }
}
