// Stand-in for the game server's take-two battles and a run's end: a run with its whole deck
// matched against another take-two run's player, each battle's win or loss added to the run, and
// after its battles (or on retirement) the reward box of its wins, into the user's holdings.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The rupies of a take-two run's reward box, a grade (the box's grade is one more a win).</summary>
        public const int TWO_PICK_BOX_RUPY = 50;
        /// <summary>The red ether of a run's reward box, a win.</summary>
        public const int TWO_PICK_WIN_RED_ETHER = 20;

        private void AddTwoPickApis()
        {
            _sessionApis["arena_two_pick_battle/do_matching"] = TwoPickBattleDoMatching;
            _sessionApis["arena_two_pick_battle/finish"] = TwoPickBattleFinish;
            _sessionApis["arena_two_pick/finish"] = TwoPickFinish;
            _sessionApis["arena_two_pick/retire"] = TwoPickRetire;
        }

        /// <summary>The run's battle matched against another player of a take-two run, with the run's deck; a run without a whole deck or with its battles played is refused.</summary>
        private JsonObject TwoPickBattleDoMatching(Request request, User user)
        {
            TwoPickRun run = user.TwoPick;
            if (!run.IsJoin || run.CardIds.Count < TWO_PICK_DECK_CARD_NUM || run.Results.Count >= TWO_PICK_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            Deck deck = new Deck { ClassId = run.ClassId, CardIds = run.CardIds.ToList() };
            return DoMatching(request, user, "arena_two_pick_battle", deck);
        }

        /// <summary>
        /// The result of the run's battle the server paired: its win or loss added to the run, and
        /// the run's battles after it (battle_result_info); a battle not paired (or already
        /// reported) and a run with all its battles played are refused.
        /// </summary>
        private JsonObject TwoPickBattleFinish(Request request, User user)
        {
            Matchmaking.Entry battle = _server.Matching.Find(user.ViewerId);
            if (!user.TwoPick.IsJoin || battle == null || battle.Queue != "arena_two_pick_battle" || battle.BattleId == null
                || user.TwoPick.Results.Count >= TWO_PICK_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject answer = Finishes.Finish(request, user, 0);
            bool isWin = (int)answer["data"]["battle_result"] == BattleFinish.RESULT_WIN;
            _server.Users.Update(user, u => u.TwoPick.Results.Add(isWin));
            answer["data"]["battle_result_info"] = TwoPickBattles(user.TwoPick);
            return answer;
        }

        /// <summary>The run over (all its battles played): it ends with the reward box of its wins.</summary>
        private JsonObject TwoPickFinish(Request request, User user)
        {
            if (!user.TwoPick.IsJoin || user.TwoPick.Results.Count < TWO_PICK_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return EndTwoPickRun(user);
        }

        /// <summary>The run given up, its deck complete or not: it ends with the reward box of the wins it had.</summary>
        private JsonObject TwoPickRetire(Request request, User user)
        {
            if (!user.TwoPick.IsJoin)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return EndTwoPickRun(user);
        }

        /// <summary>
        /// The run ended: its box of rupies (TWO_PICK_BOX_RUPY a grade) and red ether
        /// (TWO_PICK_WIN_RED_ETHER a win) to the user, who may enter again.
        /// </summary>
        private JsonObject EndTwoPickRun(User user)
        {
            int wins = user.TwoPick.Results.Count(r => r);
            int rupy = TWO_PICK_BOX_RUPY * (wins + 1);
            int redEther = TWO_PICK_WIN_RED_ETHER * wins;
            _server.Users.Update(user, u =>
            {
                u.Rupy += rupy;
                u.RedEther += redEther;
                u.TwoPick = new TwoPickRun();
            });
            JsonArray rewards = new JsonArray(RewardRow(PresentBox.GOODS_RUPY, 0, rupy));
            JsonArray totals = new JsonArray(GoodsRow(PresentBox.GOODS_RUPY, 0, user.Rupy));
            if (redEther > 0)
            {
                rewards.Add(RewardRow(PresentBox.GOODS_RED_ETHER, 0, redEther));
                totals.Add(GoodsRow(PresentBox.GOODS_RED_ETHER, 0, user.RedEther));
            }
            JsonObject data = new JsonObject();
            data["rewards"] = rewards;
            data["reward_list"] = totals;
            return Result(OK, user, data);
        }

        /// <summary>The run's battles as the client reads them: each result (1 a win) and the wins.</summary>
        private static JsonObject TwoPickBattles(TwoPickRun run)
        {
            JsonObject battles = new JsonObject();
            battles["result_list"] = new JsonArray(run.Results.Select(r => (JsonNode)(r ? 1 : 0)).ToArray());
            battles["win_count"] = run.Results.Count(r => r);
            return battles;
        }
    }
}
