// Stand-in for the game server's quests: a few quest stages, each against one class with bonus
// formats and classes and its missions; the stages with the user's cleared missions, the deck
// list to fight one with, its start, its finish (the quest points, the missions it clears and the
// rewards of the point lines reached), and the missions of the stage the user started last. Its
// puzzle quests: each a set board against one opponent, listed with the stages, started (the board
// sent) and finished (a win clears it).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        public sealed class QuestStage
        {
            public int Id;
            public string Name;
            public string Difficulty;
            public int ClassId;
            /// <summary>The computer's logic and deck (a row of the quest_ai_setting master).</summary>
            public int EnemyAiId;
            public int[] BonusFormats;
            public int[] BonusClassIds;
            public QuestMission[] Missions;
        }

        public sealed class QuestMission
        {
            public int Id;
            public string Name;
            public int Point;
            public int Target;
            /// <summary>What a battle counts towards it: a win, the evolutions used, or a win by the turn given.</summary>
            public string Kind;
            public int Turn;
        }

        public const string QUEST_MISSION_WIN = "win";
        public const string QUEST_MISSION_EVOLVE = "evolve";
        public const string QUEST_MISSION_WIN_BY_TURN = "win_by_turn";

        /// <summary>The quest points of a battle won or lost, and of each bonus (the deck of a bonus class or format).</summary>
        public const int QUEST_POINT_WIN = 100;
        public const int QUEST_POINT_LOSE = 30;
        public const int QUEST_BONUS_POINT = 20;
        public const int QUEST_CLASS_EXP_WIN = 10;
        public const int QUEST_CLASS_EXP_LOSE = 5;

        /// <summary>A line of the user's quest points and the reward for reaching it.</summary>
        public sealed class QuestPointReward
        {
            public int Point;
            public int RewardType;
            public int RewardNumber;
        }

        public static readonly QuestPointReward[] QuestPointRewards =
        {
            new QuestPointReward { Point = 100, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new QuestPointReward { Point = 300, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 200 },
            new QuestPointReward { Point = 600, RewardType = PresentBox.GOODS_RED_ETHER, RewardNumber = 50 },
        };

        public static readonly QuestStage[] QuestStages =
        {
            new QuestStage
            {
                Id = 1, Name = "Forest Trial", Difficulty = "Beginner", ClassId = 1, EnemyAiId = 1, BonusFormats = new[] { FORMAT_ROTATION }, BonusClassIds = new[] { 2 },
                Missions = new[]
                {
                    new QuestMission { Id = 101, Name = "Win the battle", Point = 100, Target = 1, Kind = QUEST_MISSION_WIN },
                    new QuestMission { Id = 102, Name = "Evolve 2 followers", Point = 50, Target = 2, Kind = QUEST_MISSION_EVOLVE },
                },
            },
            new QuestStage
            {
                Id = 2, Name = "Tide Trial", Difficulty = "Intermediate", ClassId = 2, EnemyAiId = 1, BonusFormats = new[] { FORMAT_UNLIMITED }, BonusClassIds = new[] { 1 },
                Missions = new[]
                {
                    new QuestMission { Id = 201, Name = "Win the battle", Point = 100, Target = 1, Kind = QUEST_MISSION_WIN },
                    new QuestMission { Id = 202, Name = "Win by turn 8", Point = 80, Target = 1, Kind = QUEST_MISSION_WIN_BY_TURN, Turn = 8 },
                },
            },
        };

        /// <summary>One side of a puzzle's board: its leader's life, play points, hand, field and deck (top first).</summary>
        public sealed class PuzzleSide
        {
            public int CharaId;
            public int Life;
            public int Pp;
            public int[] Hand;
            public int[] InPlay;
            public int[] Deck;
        }

        /// <summary>A puzzle quest: its opponent (a class character), name, difficulty and set board.</summary>
        public sealed class PuzzleQuest
        {
            public int Id;
            public int CharaId;
            public string Name;
            public int Difficulty;
            public PuzzleSide Player;
            public PuzzleSide Enemy;
        }

        /// <summary>The cards of the puzzles (the first rows of the card master).</summary>
        public const int PUZZLE_STRIKER = 900011510;
        public const int PUZZLE_WALL = 900011520;

        public static readonly PuzzleQuest[] PuzzleQuests =
        {
            new PuzzleQuest
            {
                Id = 1, CharaId = 2, Name = "Break the Wall", Difficulty = 1,
                Player = new PuzzleSide { CharaId = 1, Life = 4, Pp = 2, Hand = new[] { PUZZLE_STRIKER }, InPlay = new[] { 100011040, 900011060 }, Deck = new[] { 100011010 } },
                Enemy = new PuzzleSide { CharaId = 2, Life = 5, Pp = 0, Hand = new int[0], InPlay = new[] { PUZZLE_WALL }, Deck = new[] { 100021010 } },
            },
            new PuzzleQuest
            {
                Id = 2, CharaId = 2, Name = "Two Walls", Difficulty = 2,
                Player = new PuzzleSide { CharaId = 1, Life = 2, Pp = 4, Hand = new[] { PUZZLE_STRIKER, PUZZLE_STRIKER }, InPlay = new[] { 100011040 }, Deck = new[] { 100011010 } },
                Enemy = new PuzzleSide { CharaId = 2, Life = 3, Pp = 0, Hand = new int[0], InPlay = new[] { PUZZLE_WALL, PUZZLE_WALL }, Deck = new[] { 100021010 } },
            },
        };

        private void AddQuestApis()
        {
            _sessionApis.Add("quest/puzzle_start", QuestPuzzleStart);
            _sessionApis.Add("quest/puzzle_finish", QuestPuzzleFinish);
            _sessionApis.Add("quest/info", QuestInfo);
            _sessionApis.Add("quest/get_deck_list", QuestDeckList);
            _sessionApis.Add("quest/start", QuestStart);
            _sessionApis.Add("quest/finish", QuestFinish);
            _sessionApis.Add("quest/mission", QuestMissionList);
        }

        /// <summary>The quest stages: each one's opponent class, its missions and how many the user cleared, its bonus formats and classes.</summary>
        private JsonObject QuestInfo(Request request, User user)
        {
            JsonArray stages = new JsonArray();
            foreach (QuestStage stage in QuestStages)
            {
                JsonObject row = new JsonObject();
                row["quest_stage_id"] = stage.Id;
                row["name"] = stage.Name;
                row["difficulty"] = stage.Difficulty;
                row["class_id"] = stage.ClassId;
                row["chara_id"] = stage.ClassId;
                row["enemy_ai_id"] = stage.EnemyAiId;
                row["mission_num"] = stage.Missions.Length;
                row["clear_mission_num"] = stage.Missions.Count(m => user.QuestMissionCounts.TryGetValue(m.Id, out int done) && done >= m.Target);
                row["bonus_deck_format"] = new JsonArray(stage.BonusFormats.Select(f => (JsonNode)f).ToArray());
                row["bonus_class_id"] = new JsonArray(stage.BonusClassIds.Select(c => (JsonNode)c).ToArray());
                stages.Add(row);
            }
            JsonObject data = new JsonObject();
            data["quest_stage_list"] = stages;
            data["puzzle_quest"] = PuzzleRows(user);
            return Result(OK, user, data);
        }

        /// <summary>quest_stage_id: the user's decks and the default decks to fight the stage with, and its bonus formats and classes.</summary>
        private JsonObject QuestDeckList(Request request, User user)
        {
            QuestStage stage = QuestStages.FirstOrDefault(s => s.Id == request.Int("quest_stage_id"));
            if (stage == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data = new JsonObject();
            data["user_deck_rotation"] = DeckRows(user, FORMAT_ROTATION);
            data["user_deck_unlimited"] = DeckRows(user, FORMAT_UNLIMITED);
            data["trial_deck_list"] = new JsonArray();
            data["build_deck_list"] = new JsonArray();
            data["default_deck_list"] = DefaultDecks();
            data["maintenance_card_list"] = new JsonArray();
            data["bonus_deck_format"] = new JsonArray(stage.BonusFormats.Select(f => (JsonNode)f).ToArray());
            data["bonus_class_id"] = new JsonArray(stage.BonusClassIds.Select(c => (JsonNode)c).ToArray());
            return Result(OK, user, data);
        }

        /// <summary>quest_stage_id: the stage the user now fights.</summary>
        private JsonObject QuestStart(Request request, User user)
        {
            QuestStage stage = QuestStages.FirstOrDefault(s => s.Id == request.Int("quest_stage_id"));
            if (stage == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => { u.QuestStageId = stage.Id; u.QuestUnderWay = true; });
            return Result(OK, user, null);
        }

        /// <summary>
        /// quest_stage_id, deck_no, deck_format, is_win, mission (turn, used_ep_count,
        /// leader_life): the stage started last ends. The deck's class gains experience; the user
        /// gets the quest points of the battle, of its bonuses (the deck's class or format among the
        /// stage's) and of the stage's missions it clears; a point line reached puts its reward in
        /// the present box. The answer tells the points, the missions cleared, the point lines and
        /// the rewards. A finish of a stage not under way is refused.
        /// </summary>
        private JsonObject QuestFinish(Request request, User user)
        {
            QuestStage stage = QuestStages.FirstOrDefault(s => s.Id == request.Int("quest_stage_id"));
            if (stage == null || user.QuestStageId != stage.Id || !user.QuestUnderWay)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            bool isWin = request.Text("is_win") == "true" || request.Int("is_win") == 1;
            JsonObject mission = request.Params["mission"] as JsonObject ?? new JsonObject();
            int turn = mission["turn"] == null ? 0 : (int)mission["turn"];
            int evolved = mission["used_ep_count"] == null ? 0 : (int)mission["used_ep_count"];
            int format = request.Int("deck_format");
            int deckNo = request.Int("deck_no");
            Deck deck = user.Decks.FirstOrDefault(d => d.DeckNo == deckNo && d.Format == format) ?? DefaultDeck(deckNo);
            int classId = deck != null ? deck.ClassId : 0;

            JsonObject data = new JsonObject();
            JsonArray characterMissions = new JsonArray();
            JsonArray rewards = new JsonArray();
            _server.Users.Update(user, u =>
            {
                u.QuestUnderWay = false;
                int gotExp = isWin ? QUEST_CLASS_EXP_WIN : QUEST_CLASS_EXP_LOSE;
                ClassState state;
                if (!u.Classes.TryGetValue(classId, out state))
                {
                    state = new ClassState();
                    u.Classes[classId] = state;
                }
                state.Exp += gotExp;
                state.Level = System.Math.Min(BattleFinish.CLASS_LEVEL_MAX, 1 + state.Exp / BattleFinish.CLASS_EXP_PER_LEVEL);
                data["get_class_experience"] = gotExp;
                data["class_experience"] = state.Exp;
                data["class_level"] = state.Level;

                int classBonus = stage.BonusClassIds.Contains(classId) ? QUEST_BONUS_POINT : 0;
                int formatBonus = stage.BonusFormats.Contains(format) ? QUEST_BONUS_POINT : 0;
                int added = (isWin ? QUEST_POINT_WIN : QUEST_POINT_LOSE) + classBonus + formatBonus;
                foreach (QuestMission m in stage.Missions)
                {
                    int count = u.QuestMissionCounts.TryGetValue(m.Id, out int done) ? done : 0;
                    int counted = m.Kind == QUEST_MISSION_WIN ? (isWin ? 1 : 0)
                        : m.Kind == QUEST_MISSION_EVOLVE ? evolved
                        : m.Kind == QUEST_MISSION_WIN_BY_TURN ? (isWin && turn <= m.Turn ? 1 : 0) : 0;
                    u.QuestMissionCounts[m.Id] = count + counted;
                    if (count < m.Target && count + counted >= m.Target)
                    {
                        JsonObject cleared = new JsonObject();
                        cleared["name"] = m.Name;
                        cleared["point"] = m.Point;
                        characterMissions.Add(cleared);
                        added += m.Point;
                    }
                }
                int before = u.QuestPoint;
                u.QuestPoint += added;
                foreach (QuestPointReward line in QuestPointRewards.Where(r => before < r.Point && u.QuestPoint >= r.Point))
                {
                    Present present = PresentBox.Add(u, line.RewardType, 0, line.RewardNumber, "Quest points: " + line.Point, Now());
                    JsonObject reward = new JsonObject();
                    reward["reward_type"] = present.RewardType;
                    reward["reward_detail_id"] = present.RewardDetailId;
                    reward["reward_number"] = present.RewardCount;
                    reward["reward_message"] = present.Message;
                    rewards.Add(reward);
                }
                data["current_point"] = u.QuestPoint;
                data["add_point"] = added;
                data["class_bonus_point"] = classBonus;
                data["format_bonus_point"] = formatBonus;
            });
            // the rewards went to the present box: the goods the user holds are as they were
            FinishLists(data, characterMissions, rewards);
            return Result(OK, user, data);
        }

        /// <summary>A finish's lists: the missions it cleared, the point line, the point line's rewards reached.</summary>
        private static void FinishLists(JsonObject data, JsonArray characterMissions, JsonArray rewards)
        {
            JsonObject clearMissions = new JsonObject();
            clearMissions["common_mission"] = new JsonArray();
            clearMissions["character_mission"] = characterMissions;
            data["clear_mission_list"] = clearMissions;
            JsonArray lines = new JsonArray();
            foreach (QuestPointReward line in QuestPointRewards)
            {
                JsonObject row = new JsonObject();
                row["point"] = line.Point;
                row["reward_type"] = line.RewardType;
                row["reward_number"] = line.RewardNumber;
                lines.Add(row);
            }
            data["point_reward_list"] = lines;
            JsonObject achieved = new JsonObject();
            achieved["reward_list"] = rewards;
            data["achieved_info"] = achieved;
            data["reward_list"] = new JsonArray();
        }

        /// <summary>The missions of the stage started last, with the user's progress; the answer's data is their list.</summary>
        private JsonObject QuestMissionList(Request request, User user)
        {
            QuestStage stage = QuestStages.FirstOrDefault(s => s.Id == user.QuestStageId);
            JsonArray missions = new JsonArray();
            if (stage != null)
            {
                foreach (QuestMission mission in stage.Missions)
                {
                    int count = user.QuestMissionCounts.TryGetValue(mission.Id, out int done) ? done : 0;
                    JsonObject row = new JsonObject();
                    row["mission_id"] = mission.Id;
                    row["name"] = mission.Name;
                    row["point"] = mission.Point;
                    row["current_num"] = System.Math.Min(count, mission.Target);
                    row["target_num"] = mission.Target;
                    row["is_clear"] = count >= mission.Target;
                    missions.Add(row);
                }
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = missions;
            return answer;
        }

        /// <summary>The puzzle quests as the quest page and the puzzle's finish list them, each marked if the user cleared it.</summary>
        private static JsonArray PuzzleRows(User user)
        {
            JsonArray rows = new JsonArray();
            foreach (PuzzleQuest puzzle in PuzzleQuests)
            {
                JsonObject row = new JsonObject();
                row["puzzle_quest_id"] = puzzle.Id;
                row["chara_id"] = puzzle.CharaId;
                row["name"] = puzzle.Name;
                row["difficulty"] = puzzle.Difficulty;
                row["is_cleared"] = user.PuzzlesCleared.Contains(puzzle.Id);
                rows.Add(row);
            }
            return rows;
        }

        private static JsonObject PuzzleSideRow(PuzzleSide side)
        {
            JsonObject row = new JsonObject();
            row["chara_id"] = side.CharaId;
            row["life"] = side.Life;
            row["pp"] = side.Pp;
            row["hand"] = new JsonArray(side.Hand.Select(id => (JsonNode)id).ToArray());
            row["inplay"] = new JsonArray(side.InPlay.Select(id => (JsonNode)id).ToArray());
            row["deck"] = new JsonArray(side.Deck.Select(id => (JsonNode)id).ToArray());
            return row;
        }

        /// <summary>puzzle_id: the puzzle the user now plays; the answer is its board, the player's side and the enemy's.</summary>
        private JsonObject QuestPuzzleStart(Request request, User user)
        {
            PuzzleQuest puzzle = PuzzleQuests.FirstOrDefault(p => p.Id == request.Int("puzzle_id"));
            if (puzzle == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.PuzzleQuestId = puzzle.Id);
            JsonObject data = new JsonObject();
            data["puzzle_id"] = puzzle.Id;
            data["player"] = PuzzleSideRow(puzzle.Player);
            data["enemy"] = PuzzleSideRow(puzzle.Enemy);
            return Result(OK, user, data);
        }

        /// <summary>
        /// puzzle_id, is_win, retry_count: the puzzle started last ends; a win clears it. The
        /// answer is a quest finish's (no points or experience for a puzzle: the user's as they
        /// are) with the puzzle quests to choose the next from. A finish of a puzzle not started is
        /// refused.
        /// </summary>
        private JsonObject QuestPuzzleFinish(Request request, User user)
        {
            int puzzleId = request.Int("puzzle_id");
            if (puzzleId == 0 || user.PuzzleQuestId != puzzleId)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            bool isWin = request.Text("is_win") == "true" || request.Int("is_win") == 1;
            _server.Users.Update(user, u =>
            {
                u.PuzzleQuestId = 0;
                if (isWin && !u.PuzzlesCleared.Contains(puzzleId))
                {
                    u.PuzzlesCleared.Add(puzzleId);
                }
            });
            PuzzleQuest puzzle = PuzzleQuests.First(p => p.Id == puzzleId);
            ClassState state;
            user.Classes.TryGetValue(puzzle.Player.CharaId, out state);
            JsonObject data = new JsonObject();
            data["get_class_experience"] = 0;
            data["class_experience"] = state != null ? state.Exp : 0;
            data["class_level"] = state != null ? state.Level : 1;
            data["current_point"] = user.QuestPoint;
            data["add_point"] = 0;
            data["class_bonus_point"] = 0;
            data["format_bonus_point"] = 0;
            FinishLists(data, new JsonArray(), new JsonArray());
            data["puzzle_quest"] = PuzzleRows(user);
            return Result(OK, user, data);
        }
    }
}
