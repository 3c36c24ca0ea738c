// Stand-in for the game server's part in going back to what the program's end cut off: the account
// signed in again on a kept install is the same user; a practice cut off is retired; a battle cut off is answered with the arenas.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The battle kind a recovery names for a free battle (the client's NetworkDefine.ServerBattleType.Free; 0 for a rank battle).</summary>
        public const int BATTLE_TYPE_FREE = 1;

        private void AddRecoveryApis()
        {
            _sessionApis["npc_battle/abort_solo_play_recovery"] = AbortSoloPlayRecovery;
            _sessionApis["battle/get_recovery_params"] = BattleRecoveryParams;
        }

        /// <summary>The battle to go back to (RecoveryParams) with its messages so far (play_list), the opponent's deck and its kind (free or rank), and the arenas as my page tells them (the client reads them back).</summary>
        private JsonObject BattleRecoveryParams(Request request, User user)
        {
            JsonObject answer = RecoveryParams(request, user);
            answer["data"]["arenaInfo"] = new JsonObject { ["two_pick"] = TwoPickMyPageInfo(user) };
            if (answer["data"]["battle_id"] != null)
            {
                answer["data"]["play_list"] = _server.Battles.RecoveryPlayList(user.ViewerId);
                answer["data"]["battle_type"] = _server.Matching.Find(user.ViewerId).Queue.EndsWith("_free_battle") ? BATTLE_TYPE_FREE : 0;
                answer["data"]["opponent_deck"] = _server.Matching.PlayerInfo((int)answer["data"]["opponent_viewer_id"])["deck"].DeepClone();
            }
            return answer;
        }

        /// <summary>The battle against the computer the user left unfinished is given up: the practice started last ends, unreported.</summary>
        private JsonObject AbortSoloPlayRecovery(Request request, User user)
        {
            _server.Users.Update(user, u => u.PracticeStartedAt = 0);
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// A sign-in of an account the server knows (not a debug login): its user takes the login's new udid, so
        /// that the sign-up finds it.
        /// </summary>
        private void SignInAccount(Request request, string udid, bool isDebugLogin)
        {
            string uid = request.Text("uid");
            User user = isDebugLogin || uid == "" ? null : _server.Users.All().FirstOrDefault(u => u.Uid == uid);
            if (user != null)
            {
                _server.Users.Update(user, u => u.Udid = udid);
            }
        }
    }
}
