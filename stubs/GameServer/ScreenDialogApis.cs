// Stand-in for the game server's answers behind a few dialogs: the data link's transfer code (the
// password kept), the month's vote (my page's banner of it, each user's one vote), the friends a
// share goes to and the messages sent between friends, and new users' crystals by a setting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A message between two friends: who sent it to whom, its text, its kind (the client's FriendChatType) and when.</summary>
    public sealed class FriendMessage
    {
        public int From { get; set; }
        public int To { get; set; }
        public string Text { get; set; } = "";
        public int Type { get; set; }
        public long SentAt { get; set; }
    }

    public sealed partial class Apis
    {
        /// <summary>The vote the server holds, of the month, and the players it asks about.</summary>
        public const int VOTE_ID = 1;
        private static readonly string[] VoteTargets = { "Finalist 1", "Finalist 2", "Finalist 3" };

        /// <summary>The card share to a friend's open flag (FRIEND_MSG_CARD_SHARE_FLAG, bit 38).</summary>
        public const long FRIEND_CARD_SHARE_SWITCH = 1L << 38;

        /// <summary>A setting: a deck may be shared to a friend.</summary>
        public static bool FriendCardShareOpen;

        /// <summary>A setting: the crystals a new user starts with.</summary>
        public static int NewUserCrystals;

        /// <summary>The card share's flag, when open, for the channel's optional functions.</summary>
        private static long FriendCardShareSwitch
        {
            get { return FriendCardShareOpen ? FRIEND_CARD_SHARE_SWITCH : 0L; }
        }

        private void AddScreenDialogApis()
        {
            _sessionApis["get_transition_code"] = TransitionCode;
            _sessionApis["vote/info"] = VoteInfo;
            _sessionApis["vote/execute"] = VoteExecute;
            _sessionApis["friend_battle/friend_list"] = FriendList;
            _sessionApis["friend_send_msg"] = FriendSendMessage;
            Func<Request, User, JsonObject> myPage = _sessionApis["mypage/index"];
            _sessionApis["mypage/index"] = (request, user) => WithVoteBanner(myPage(request, user));
        }

        /// <summary>get_transition_code: the data link's password (its digest) kept for the user's transfer.</summary>
        private JsonObject TransitionCode(Request request, User user)
        {
            string password = request.Text("password");
            if (password == "")
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.TransitionPassword = password);
            return Result(OK, user, null);
        }

        /// <summary>My page's banner of the vote: a dialog of its own, named by the vote's id.</summary>
        private JsonObject WithVoteBanner(JsonObject answer)
        {
            JsonObject data = answer["data"] as JsonObject;
            if (data != null)
            {
                JsonArray banners = data["banner"] as JsonArray ?? new JsonArray();
                banners.Add(ActivityBanner("vote", "dialog", VOTE_ID.ToString()));
                data["banner"] = banners;
            }
            return answer;
        }

        /// <summary>vote/info: the vote's texts, the players to vote for, and the one the user voted for.</summary>
        private JsonObject VoteInfo(Request request, User user)
        {
            if (request.Int("vote_id") != VOTE_ID)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int voted;
            bool isVote = user.Votes.TryGetValue(VOTE_ID, out voted);
            JsonObject info = new JsonObject();
            info["title_text"] = "The month's vote";
            info["before_content_text"] = "Who wins the month's final?/nOne vote a player.";
            info["after_content_text"] = "You voted for {0}.";
            info["tweet_text"] = "";
            info["tweet_tag"] = "";
            info["tweet_url"] = "";
            info["tweet_image"] = "";
            JsonArray targets = new JsonArray();
            for (int i = 0; i < VoteTargets.Length; i++)
            {
                JsonObject target = new JsonObject();
                target["target_id"] = i + 1;
                target["vote_name"] = VoteTargets[i];
                targets.Add(target);
            }
            JsonObject data = new JsonObject();
            data["is_vote"] = isVote;
            if (isVote)
            {
                data["vote_name"] = VoteTargets[voted - 1];
            }
            data["vote_info"] = info;
            data["vote_list"] = targets;
            return Result(OK, user, data);
        }

        /// <summary>vote/execute: the user's one vote, for a player of the vote.</summary>
        private JsonObject VoteExecute(Request request, User user)
        {
            int target = request.Int("target_id");
            if (request.Int("vote_id") != VOTE_ID || target < 1 || target > VoteTargets.Length || user.Votes.ContainsKey(VOTE_ID))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.Votes[VOTE_ID] = target);
            return Result(OK, user, null);
        }

        /// <summary>friend_battle/friend_list: the user's friends.</summary>
        private JsonObject FriendList(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["friends"] = new JsonArray(user.Friends.Select(id => _server.Users.Find(id)).Where(f => f != null).Select(f => (JsonNode)Friends.UserRow(f, true)).ToArray());
            return Result(OK, user, data);
        }

        /// <summary>
        /// friend_send_msg: a message to a friend, kept with both; the two's messages back, each
        /// marked the user's own or not.
        /// </summary>
        private JsonObject FriendSendMessage(Request request, User user)
        {
            int friendId = request.Int("friend_viewer_id");
            User friend = _server.Users.Find(friendId);
            string text = request.Text("msg");
            if (friend == null || !user.Friends.Contains(friendId) || text == "")
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            FriendMessage message = new FriendMessage { From = user.ViewerId, To = friendId, Text = text, Type = request.Int("msg_type"), SentAt = Now() };
            _server.Users.Update(user, u => u.FriendMessages.Add(message));
            _server.Users.Update(friend, f => f.FriendMessages.Add(message));
            JsonArray list = new JsonArray();
            foreach (FriendMessage kept in user.FriendMessages.Where(m => m.From == friendId || m.To == friendId))
            {
                JsonObject row = new JsonObject();
                row["msg"] = kept.Text;
                row["msg_type"] = kept.Type;
                row["update_time"] = PresentBox.ServerTimeText(kept.SentAt);
                row["is_own"] = kept.From == user.ViewerId;
                list.Add(row);
            }
            JsonObject data = new JsonObject();
            data["msg_list"] = list;
            return Result(OK, user, data);
        }
    }
}
