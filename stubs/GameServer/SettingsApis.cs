// Stand-in for the game server's answers to the other page's buttons: the history of items got
// the serial codes and the push notifications' setting.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The answer to a serial code the server does not know.</summary>
        public const int GIFT_CODE_UNKNOWN = 99101;

        private void AddSettingsApis()
        {
            _sessionApis["item_acquire_history/info"] = ItemAcquireHistory;
            _sessionApis["gift_code"] = GiftCode;
            _sessionApis["push_open"] = PushOpen;
        }

        /// <summary>
        /// item_acquire_history/info: the items the user got, newest first; the stand-in keeps no
        /// log of them, so the list is empty.
        /// </summary>
        private JsonObject ItemAcquireHistory(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["histories"] = new JsonArray();
            return Result(OK, user, data);
        }

        /// <summary>gift_code: a serial code redeemed; the stand-in issues none, so every code is unknown.</summary>
        private JsonObject GiftCode(Request request, User user)
        {
            return Result(string.IsNullOrEmpty(request.Text("code")) ? INVALID_PARAMETER : GIFT_CODE_UNKNOWN, user, null);
        }

        /// <summary>push_open: whether the user allows push notifications (1) or not (0), kept in the user's state.</summary>
        private JsonObject PushOpen(Request request, User user)
        {
            int allow = request.Int("allow_push");
            if (request.Params["allow_push"] == null || allow != 0 && allow != 1)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.AllowPush = allow);
            return Result(OK, user, null);
        }
    }
}
