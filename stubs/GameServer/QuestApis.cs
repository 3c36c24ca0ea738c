// Stand-in for the game server's quests: a few quest stages, each against one class with bonus
// formats and classes and its missions; the stages with the user's cleared missions, the deck
// list to fight one with, its start, and the missions of the stage the user started last.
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
        }

        public static readonly QuestStage[] QuestStages =
        {
            new QuestStage
            {
                Id = 1, Name = "Forest Trial", Difficulty = "Beginner", ClassId = 1, BonusFormats = new[] { FORMAT_ROTATION }, BonusClassIds = new[] { 2 },
                Missions = new[]
                {
                    new QuestMission { Id = 101, Name = "Win the battle", Point = 100, Target = 1 },
                    new QuestMission { Id = 102, Name = "Evolve 2 followers", Point = 50, Target = 2 },
                },
            },
            new QuestStage
            {
                Id = 2, Name = "Tide Trial", Difficulty = "Intermediate", ClassId = 2, BonusFormats = new[] { FORMAT_UNLIMITED }, BonusClassIds = new[] { 1 },
                Missions = new[]
                {
                    new QuestMission { Id = 201, Name = "Win the battle", Point = 100, Target = 1 },
                    new QuestMission { Id = 202, Name = "Win by turn 8", Point = 80, Target = 1 },
                },
            },
        };

        private void AddQuestApis()
        {
            _sessionApis.Add("quest/info", QuestInfo);
            _sessionApis.Add("quest/get_deck_list", QuestDeckList);
            _sessionApis.Add("quest/start", QuestStart);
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
                row["mission_num"] = stage.Missions.Length;
                row["clear_mission_num"] = stage.Missions.Count(m => user.QuestMissionCounts.TryGetValue(m.Id, out int done) && done >= m.Target);
                row["bonus_deck_format"] = new JsonArray(stage.BonusFormats.Select(f => (JsonNode)f).ToArray());
                row["bonus_class_id"] = new JsonArray(stage.BonusClassIds.Select(c => (JsonNode)c).ToArray());
                stages.Add(row);
            }
            JsonObject data = new JsonObject();
            data["quest_stage_list"] = stages;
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
            _server.Users.Update(user, u => u.QuestStageId = stage.Id);
            return Result(OK, user, null);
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
    }
}
