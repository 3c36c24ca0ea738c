// Stand-in for the game server's end of a network battle: each side reports its result
// ("<battle kind>/finish"); the leader's class gains experience, a ranked battle counts the win or
// loss and moves the rank points as the rank master says, and the player leaves the matchmaking
// (a room's players stay in their room).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class BattleFinish
    {
        // The client's BattleManagerBase.BATTLE_RESULT_TYPE.
        public const int RESULT_WIN = 1;
        public const int RESULT_LOSE = 2;

        public const int CLASS_EXP_WIN = 50;
        public const int CLASS_EXP_LOSE = 20;
        public const int CLASS_EXP_PER_LEVEL = 100;
        public const int CLASS_LEVEL_MAX = 30;

        public const int BATTLE_POINT_WIN = 100;
        public const int BATTLE_POINT_LOSE = 50;
        public const int BATTLE_POINT_PER_RANK = 500;
        public const int RANK_MAX = 25;

        /// <summary>The battle kinds whose finish moves the rank points of a format.</summary>
        private static readonly Dictionary<string, int> RankedKinds = new Dictionary<string, int>
        {
            { "rotation_rank_battle", Apis.FORMAT_ROTATION },
            { "unlimited_rank_battle", Apis.FORMAT_UNLIMITED },
            { "ai_rotation_rank_battle", Apis.FORMAT_ROTATION },
            { "ai_unlimited_rank_battle", Apis.FORMAT_UNLIMITED },
        };

        private static readonly string[] UnrankedKinds =
        {
            "rotation_free_battle", "unlimited_free_battle", "pre_rotation_free_battle", "open_room_battle",
            "ai_rotation_free_battle", "ai_unlimited_free_battle",
        };

        private readonly Server _server;

        /// <summary>
        /// The rank master, as the load serves it (the client's RankInfoList): each rank's points
        /// to the next (necessary_point) and the points at its top (accumulate_point), and the
        /// points a win there adds (win_point) and a loss takes (lose_point); a win at the first rank
        /// goes up a rank, a loss there takes nothing.
        /// </summary>
        public static JsonArray RankMaster()
        {
            JsonArray rows = new JsonArray();
            for (int rank = 1; rank <= RANK_MAX; rank++)
            {
                JsonObject row = new JsonObject();
                row["rank_id"] = rank;
                row["necessary_point"] = BATTLE_POINT_PER_RANK;
                row["accumulate_point"] = rank * BATTLE_POINT_PER_RANK;
                row["win_point"] = rank == 1 ? BATTLE_POINT_PER_RANK : BATTLE_POINT_WIN;
                row["lose_point"] = rank == 1 ? 0 : BATTLE_POINT_LOSE;
                rows.Add(row);
            }
            return rows;
        }

        public BattleFinish(Server server)
        {
            _server = server;
        }

        public void AddApis(Dictionary<string, Func<Request, User, JsonObject>> apis)
        {
            foreach (KeyValuePair<string, int> kind in RankedKinds)
            {
                int format = kind.Value;
                apis[kind.Key + "/finish"] = (request, user) => Finish(request, user, format);
            }
            foreach (string kind in UnrankedKinds)
            {
                apis[kind + "/finish"] = (request, user) => Finish(request, user, 0);
            }
        }

        /// <summary>
        /// class_id, battle_result (1 while the sender's leader stood), is_retire: the result as the
        /// client reads it, the class's experience and level, and for a ranked format (format above 0)
        /// the rank, the points after and the run of wins.
        /// </summary>
        internal JsonObject Finish(Request request, User user, int format)
        {
            bool isWin = request.Int("battle_result") == 1 && request.Int("is_retire") == 0;
            int classId = request.Int("class_id");
            int gotExp = isWin ? CLASS_EXP_WIN : CLASS_EXP_LOSE;
            JsonObject data = new JsonObject();
            _server.Users.Update(user, u =>
            {
                ClassState state;
                if (!u.Classes.TryGetValue(classId, out state))
                {
                    state = new ClassState();
                    u.Classes[classId] = state;
                }
                state.Exp += gotExp;
                state.Level = Math.Min(CLASS_LEVEL_MAX, 1 + state.Exp / CLASS_EXP_PER_LEVEL);
                data["get_class_experience"] = gotExp;
                data["class_experience"] = state.Exp;
                data["class_level"] = state.Level;

                if (format > 0)
                {
                    RankState rank;
                    if (!u.Ranks.TryGetValue(format, out rank))
                    {
                        rank = new RankState();
                        u.Ranks[format] = rank;
                    }
                    JsonArray master = RankMaster();
                    JsonNode row = master[rank.Rank - 1];
                    rank.BattlePoint = Math.Max(0, rank.BattlePoint + (isWin ? (int)row["win_point"] : -(int)row["lose_point"]));
                    rank.Rank = Math.Min(RANK_MAX, 1 + master.Count(r => rank.BattlePoint >= (int)r["accumulate_point"]));
                    rank.SuccessiveWin = isWin ? rank.SuccessiveWin + 1 : 0;
                    rank.MaxSuccessiveWin = Math.Max(rank.MaxSuccessiveWin, rank.SuccessiveWin);
                    rank.Wins += isWin ? 1 : 0;
                    rank.Losses += isWin ? 0 : 1;
                    data["user_rank"] = rank.Rank;
                    data["after_battle_point"] = rank.BattlePoint;
                    data["after_master_point"] = rank.MasterPoint;
                    data["successive_win_number"] = rank.SuccessiveWin;
                    data["successive_win_bonus"] = 0;
                    data["max_successive_win_number"] = rank.MaxSuccessiveWin;
                    data["class_max_successive_win_number"] = rank.MaxSuccessiveWin;
                    data["rank_protect_trigger"] = 0;
                    data["rank_protect_setting"] = 0;
                }
            });
            Apis.AddBattlePassPoint(_server, user, isWin, data);
            data["battle_result"] = isWin ? RESULT_WIN : RESULT_LOSE;
            data["continue_lose"] = 0;
            _server.Battles.RecordResult(user.ViewerId, isWin);
            _server.Matching.FinishBattle(user.ViewerId, classId, isWin);
            return Apis.Result(Apis.OK, user, data);
        }
    }
}
