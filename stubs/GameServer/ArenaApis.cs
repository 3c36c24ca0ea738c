// Stand-in for the game server's take-two arena and colosseum: a take-two entry paid in crystals,
// rupies or a take-two ticket, three classes offered and one chosen, then pairs of the class's and
// neutral cards picked two at a time until the deck is whole; and the colosseum of the month, its
// rounds' periods by the date and their groups, with the user's entries left.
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

        // The colosseum of the month: an unlimited deck, three rounds of about ten days each, and
        // entries a round.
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

        private void AddArenaApis()
        {
            _sessionApis["arena_two_pick/top"] = TwoPickTop;
            _sessionApis["arena_two_pick/entry"] = TwoPickEntry;
            _sessionApis["arena_two_pick/class_choose"] = TwoPickClassChoose;
            _sessionApis["arena_two_pick/card_choose"] = TwoPickCardChoose;
            _sessionApis["arena_colosseum/get_fee_info"] = ColosseumFeeInfo;
            _sessionApis["arena_colosseum/event_info"] = ColosseumEventInfo;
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

        /// <summary>Two pairs of cards of the class or neutral, drawn at random.</summary>
        private List<List<int>> TwoPickCandidates(int classId)
        {
            List<int> pool = CardRows().Values
                .Where(card => (int)card["clan"] == 0 || (int)card["clan"] == classId)
                .Select(card => (int)card["card_id"])
                .OrderBy(id => id)
                .ToList();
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
            JsonObject battles = new JsonObject();
            battles["result_list"] = new JsonArray();
            battles["win_count"] = 0;
            data["battle_result"] = battles;
            JsonObject entry = new JsonObject();
            entry["max_battle_count"] = TWO_PICK_BATTLE_NUM;
            data["entry_info"] = entry;
        }

        /// <summary>
        /// The colosseum held this month (server time): the first round from the month's start,
        /// the second ten days on, the final ten days after that until the month's end; the round
        /// under way with its start and end.
        /// </summary>
        internal static JsonObject ColosseumInfo(long now)
        {
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
            DateTimeOffset monthStart = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset);
            int round = Math.Min(3, (local.Day - 1) / COLOSSEUM_ROUND_DAYS + 1);
            DateTimeOffset start = monthStart.AddDays((round - 1) * COLOSSEUM_ROUND_DAYS);
            DateTimeOffset end = round < 3 ? start.AddDays(COLOSSEUM_ROUND_DAYS) : monthStart.AddMonths(1);
            JsonObject info = new JsonObject();
            info["is_colosseum_period"] = true;
            info["colosseum_id"] = local.Year * 100 + local.Month;
            info["colosseum_name"] = "Colosseum " + local.ToString("yyyy-MM");
            info["deck_format"] = COLOSSEUM_DECK_FORMAT;
            info["is_round_period"] = true;
            info["is_special_mode"] = 0;
            info["now_round"] = round;
            info["start_time"] = PresentBox.ServerTimeText(start.ToUnixTimeSeconds());
            info["end_time"] = PresentBox.ServerTimeText(end.ToUnixTimeSeconds());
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
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(Now()).ToOffset(PresentBox.ServerZone);
            DateTimeOffset monthStart = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset);
            JsonObject now = ColosseumInfo(Now());
            JsonObject data = new JsonObject();
            JsonObject info = new JsonObject();
            info["format"] = COLOSSEUM_DECK_FORMAT;
            info["start_time"] = PresentBox.ServerTimeText(monthStart.ToUnixTimeSeconds());
            info["end_time"] = PresentBox.ServerTimeText(monthStart.AddMonths(1).ToUnixTimeSeconds());
            info["final_round_eliminate_count"] = COLOSSEUM_FINAL_ELIMINATE_COUNT;
            data["colosseum_info"] = info;
            for (int stage = 1; stage <= 3; stage++)
            {
                DateTimeOffset start = monthStart.AddDays((stage - 1) * COLOSSEUM_ROUND_DAYS);
                DateTimeOffset end = stage < 3 ? start.AddDays(COLOSSEUM_ROUND_DAYS) : monthStart.AddMonths(1);
                JsonObject round = new JsonObject();
                round["start_time"] = PresentBox.ServerTimeText(start.ToUnixTimeSeconds());
                round["end_time"] = PresentBox.ServerTimeText(end.ToUnixTimeSeconds());
                round["is_now_round"] = (int)now["now_round"] == stage;
                JsonArray groups = new JsonArray();
                foreach (string group in stage == 1 ? new[] { "" } : new[] { "A", "B" })
                {
                    JsonObject detail = new JsonObject();
                    detail["group"] = group;
                    detail["max_battle_count"] = COLOSSEUM_BATTLE_NUM;
                    detail["breakthrough_number"] = COLOSSEUM_BREAKTHROUGH_NUM;
                    detail["entry_number"] = COLOSSEUM_ENTRY_NUM;
                    groups.Add(detail);
                }
                round["round_detail"] = groups;
                data[stage.ToString()] = round;
            }
            data["colosseum_status"] = ColosseumStatus(now);
            return Result(OK, user, data);
        }

        /// <summary>
        /// The user's place in the colosseum, who has entered no round: the first round's entries
        /// are left, a later round is closed to the user.
        /// </summary>
        private static JsonObject ColosseumStatus(JsonObject info)
        {
            bool firstRound = (int)info["now_round"] == 1;
            JsonObject status = new JsonObject();
            status["rest_entry_num"] = firstRound ? COLOSSEUM_ENTRY_NUM : 0;
            status["now_round_id"] = firstRound ? COLOSSEUM_ROUND_FIRST : COLOSSEUM_ROUND_LOSE;
            status["next_round_id"] = firstRound ? 0 : COLOSSEUM_ROUND_LOSE;
            return status;
        }

        /// <summary>
        /// The colosseum's entry: its costs, the colosseum and the user's place in it.
        /// </summary>
        private JsonObject ColosseumFeeInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["is_unfinished_entry_exists"] = false;
            data["is_allowed_free_entry"] = false;
            JsonObject fees = new JsonObject();
            fees["crystal_cost"] = COLOSSEUM_CRYSTAL_COST;
            fees["rupy_cost"] = COLOSSEUM_RUPY_COST;
            fees["ticket_cost"] = COLOSSEUM_TICKET_COST;
            data["fee_list"] = fees;
            JsonObject info = ColosseumInfo(Now());
            data["colosseum_info"] = info;
            data["colosseum_status"] = ColosseumStatus(info);
            return Result(OK, user, data);
        }
    }
}
