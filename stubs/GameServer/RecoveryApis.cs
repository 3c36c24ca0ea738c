// Stand-in for the game server's part in going back to what the program's end cut off: the account
// signed in again on a kept install is the same user; a battle cut off is resumed from the node's
// record of it, or retired; a room left is offered again, re-entered or given up.
using System;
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
            _sessionApis["battle/abort_recovery"] = BattleAbortRecovery;
            Func<Request, User, JsonObject> load = _sessionApis["load/index"];
            _sessionApis["load/index"] = (request, user) => RoomRecoveryStatus(load(request, user), user);
            _sessionApis["open_room/get_recovery_params"] = RoomRecoveryParams;
            _sessionApis["open_room/abort_recovery"] = RoomAbortRecovery;
        }

        /// <summary>The load's answer (Load) with room_recovery_status 1 while the user is in a room and no battle of it runs: the client offers to go back to it.</summary>
        private JsonObject RoomRecoveryStatus(JsonObject answer, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            answer["data"]["room_recovery_status"] = entry != null && entry.Queue == "room" && !_server.Matching.InBattle(user.ViewerId) ? 1 : 0;
            return answer;
        }

        /// <summary>
        /// The room the user is in, to go back to: its ids, node and rules, its owner, nothing of its
        /// past (seq, wins 0) nor opponent; result_reason 1 when the user is in none.
        /// </summary>
        private JsonObject RoomRecoveryParams(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            JsonObject data = new JsonObject();
            data["result_reason"] = entry == null || entry.Queue != "room" ? 1 : 0;
            if (entry == null || entry.Queue != "room")
            {
                return Result(OK, user, data);
            }
            Matchmaking.Entry owner = _server.Matching.RoomOwner(entry.BattleId);
            data["battle_id"] = entry.BattleId;
            data["node_server_url"] = "ws://" + _server.HostAndPort;
            data["room_id"] = entry.BattleId;
            data["display_room_id"] = entry.BattleId;
            data["battle_type"] = owner.BattleType;
            data["deck_format"] = owner.DeckFormat;
            data["rule"] = owner.Rule;
            data["two_pick_type"] = owner.TwoPickType;
            data["seq"] = 0;
            data["turn_select"] = 0;
            data["owner_win"] = 0;
            data["guest_win"] = 0;
            data["is_invitation_user"] = 0;
            data["ownerId"] = owner.ViewerId;
            data["oppo_info"] = null;
            data["is_friend"] = 0;
            data["guild_id"] = 0;
            data["oppo_guild_id"] = 0;
            return Result(OK, user, data);
        }

        /// <summary>The room is given up: its owner closes it (CloseRoom), a guest leaves it (LeaveRoom).</summary>
        private JsonObject RoomAbortRecovery(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            return entry != null && entry.IsOwner ? CloseRoom(request, user) : LeaveRoom(request, user);
        }

        /// <summary>The battle cut off is given up (AbortRecovery); its opponent is told of the retire.</summary>
        private JsonObject BattleAbortRecovery(Request request, User user)
        {
            _server.Battles.Retire(user.ViewerId);
            return AbortRecovery(request, user);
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
