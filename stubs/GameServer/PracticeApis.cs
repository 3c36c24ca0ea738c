// Stand-in for the game server's practice battles against the computer: the opponents to choose
// (each class at its difficulties), the start of a practice and its finish, which gives the
// leader's class its experience.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>A practice opponent's difficulty: its number, its name and the degree shown with it.</summary>
        public sealed class PracticeDifficulty
        {
            public int Difficulty;
            public string Text;
            public int DegreeId;
        }

        /// <summary>The difficulties each class's practice opponent is played at.</summary>
        public static readonly PracticeDifficulty[] PracticeDifficulties =
        {
            new PracticeDifficulty { Difficulty = 0, Text = "Beginner", DegreeId = 1 },
        };

        public const int PRACTICE_CLASS_EXP_WIN = 10;
        public const int PRACTICE_CLASS_EXP_LOSE = 5;

        private void AddPracticeApis()
        {
            _sessionApis.Add("practice/info", PracticeInfo);
            _sessionApis.Add("practice/start", PracticeStart);
            _sessionApis.Add("practice/finish", PracticeFinish);
        }

        /// <summary>The opponents: a row for each class and difficulty; the answer's data is their list.</summary>
        private JsonObject PracticeInfo(Request request, User user)
        {
            JsonArray rows = new JsonArray();
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                foreach (PracticeDifficulty difficulty in PracticeDifficulties)
                {
                    JsonObject row = new JsonObject();
                    row["class_id"] = classId;
                    row["difficulty"] = difficulty.Difficulty;
                    row["text"] = difficulty.Text;
                    row["degree_id"] = difficulty.DegreeId;
                    row["is_campaign"] = false;
                    row["is_maintenance"] = false;
                    rows.Add(row);
                }
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = rows;
            return answer;
        }

        /// <summary>The user starts a practice battle.</summary>
        private JsonObject PracticeStart(Request request, User user)
        {
            _server.Users.Update(user, u => u.PracticeStartedAt = Now());
            return Result(OK, user, null);
        }

        /// <summary>
        /// class_id, is_win: the practice started last ends; the class gains experience (more for a
        /// win), the user's practice missions count it, and the answer tells what it got, its
        /// experience and level. A finish without a start is refused.
        /// </summary>
        private JsonObject PracticeFinish(Request request, User user)
        {
            if (user.PracticeStartedAt == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int classId = request.Int("class_id");
            int gotExp = request.Int("is_win") == 1 ? PRACTICE_CLASS_EXP_WIN : PRACTICE_CLASS_EXP_LOSE;
            JsonObject data = new JsonObject();
            _server.Users.Update(user, u =>
            {
                u.PracticeStartedAt = 0;
                ClassState state;
                if (!u.Classes.TryGetValue(classId, out state))
                {
                    state = new ClassState();
                    u.Classes[classId] = state;
                }
                state.Exp += gotExp;
                state.Level = Math.Min(BattleFinish.CLASS_LEVEL_MAX, 1 + state.Exp / BattleFinish.CLASS_EXP_PER_LEVEL);
                data["get_class_experience"] = gotExp;
                data["class_experience"] = state.Exp;
                data["class_level"] = state.Level;
            });
            Missions.Progress(user, Missions.KIND_PRACTICE, 1);
            AddBattlePassPoint(_server, user, request.Int("is_win") == 1, data);
            return Result(OK, user, data);
        }
    }
}
