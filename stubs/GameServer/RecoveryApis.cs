// Stand-in for the game server's part in going back to what the program's end cut off: the account
// signed in again on a kept install is the same user; a practice cut off is retired.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddRecoveryApis()
        {
            _sessionApis["npc_battle/abort_solo_play_recovery"] = AbortSoloPlayRecovery;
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
