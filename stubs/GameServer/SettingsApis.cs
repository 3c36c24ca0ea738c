// Stand-in for the game server's answers to the other page's buttons: the history of items got
// the serial codes, the push notifications' setting, the contest quizzes and the customer service page's token.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The answer to a serial code the server does not know.</summary>
        public const int GIFT_CODE_UNKNOWN = 99101;

        /// <summary>The answer to a vote in a quiz that is not held now, or already answered.</summary>
        public const int CONTEST_QUIZ_CLOSED = 99201;
        public const int CONTEST_QUIZ_ANSWERED = 99202;

        /// <summary>
        /// The quizzes: today's two (held the whole server day), one answered free of items, the
        /// other with vote items staked, and tomorrow's, to come. Their candidates are the classes.
        /// </summary>
        public const int CONTEST_QUIZ_TODAY = 1;
        public const int CONTEST_QUIZ_TOMORROW = 2;
        public const int CONTEST_QUIZ_ITEM = 3;
        private const int CONTEST_USE_ITEM = 0;
        private const int CONTEST_NO_ITEM = 1;
        /// <summary>The vote items a player stakes on the item quiz's answer, at least and at most.</summary>
        public const int CONTEST_ITEM_MIN = 1;
        public const int CONTEST_ITEM_MAX = 10;
        private const int CONTEST_ICON_SKIN = 0;
        private const int CONTEST_ITEM_TYPE = 254;
        private const int CONTEST_ITEM_ID = 91;

        private void AddSettingsApis()
        {
            _sessionApis["item_acquire_history/info"] = ItemAcquireHistory;
            _sessionApis["gift_code"] = GiftCode;
            _sessionApis["push_open"] = PushOpen;
            _sessionApis["contest_quizzes/info"] = ContestQuizzesInfo;
            _sessionApis["contest_quizzes/vote"] = ContestQuizzesVote;
            _sessionApis["gm_get_token"] = GmGetToken;
            _sessionApis["gm_open_mission_finish"] = GmOpenMissionFinish;
        }

        /// <summary>How long a customer service token lasts, in seconds.</summary>
        public const int GM_TOKEN_LIFETIME = 3600;

        /// <summary>
        /// gm_get_token: a new token for the customer service page, as the JSON text the client
        /// reads (its code, the page's address with the token and the user, and when it expires).
        /// </summary>
        private JsonObject GmGetToken(Request request, User user)
        {
            string token = Guid.NewGuid().ToString("N");
            JsonObject json = new JsonObject();
            json["code"] = 200;
            json["refer"] = "http://" + _server.HostAndPort + "/gm?token=" + token + "&game_uid=" + user.ViewerId;
            json["expireTime"] = Now() + GM_TOKEN_LIFETIME;
            JsonObject data = new JsonObject();
            data["token"] = json.ToJsonString();
            return Result(OK, user, data);
        }

        /// <summary>gm_open_mission_finish: the customer service page was opened; no mission of the stand-in counts it, so nothing is achieved.</summary>
        private JsonObject GmOpenMissionFinish(Request request, User user)
        {
            return Result(OK, user, new JsonObject());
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
    
        /// <summary>
        /// contest_quizzes/info: the screen's pictures, today's quizzes and tomorrow's.
        /// </summary>
        private JsonObject ContestQuizzesInfo(Request request, User user)
        {
            long dayStart = ServerDayStart();
            JsonObject today = TodaysQuiz(user, CONTEST_QUIZ_TODAY, CONTEST_NO_ITEM, 0, 0, dayStart);
            today["title"] = "Which class wins the most battles today?";
            today["desc"] = "Choose the class you think wins the most battles today.";
            today["logo_icon"] = "contest_quiz_1";
            JsonObject staked = TodaysQuiz(user, CONTEST_QUIZ_ITEM, CONTEST_USE_ITEM, CONTEST_ITEM_MIN, CONTEST_ITEM_MAX, dayStart);
            staked["title"] = "Which class wins the most ranked battles today?";
            staked["desc"] = "Stake vote items on the class you think wins the most ranked battles today.";
            staked["logo_icon"] = "contest_quiz_3";
            JsonObject tomorrow = new JsonObject();
            tomorrow["vote_id"] = CONTEST_QUIZ_TOMORROW;
            tomorrow["title"] = "Which class wins the most battles tomorrow?";
            tomorrow["start_time"] = PresentBox.ServerTimeText(dayStart + 86400);
            tomorrow["logo_icon"] = "contest_quiz_2";
            JsonObject data = new JsonObject();
            data["logo_image"] = "contest_quizzes_logo";
            data["skin_image"] = "contest_quizzes_skin";
            data["bg_image1"] = "bg_contest_quizzes_1";
            data["bg_image2"] = "bg_contest_quizzes_2";
            data["vote_item_type"] = CONTEST_ITEM_TYPE;
            data["vote_item_id"] = CONTEST_ITEM_ID;
            data["current_items"] = new JsonArray(today, staked);
            data["next_items"] = new JsonArray(tomorrow);
            return Result(OK, user, data);
        }

        /// <summary>
        /// A quiz held today: its kind and the items staked on an answer, its candidates, the one
        /// the user chose, and each candidate's share of the users' answers.
        /// </summary>
        private JsonObject TodaysQuiz(User user, int quiz, int voteType, int minItems, int maxItems, long dayStart)
        {
            JsonObject today = new JsonObject();
            today["vote_id"] = quiz;
            int chosen;
            today["vote_player_id"] = user.ContestVotes.TryGetValue(quiz, out chosen) ? chosen : 0;
            today["vote_type"] = voteType;
            today["start_time"] = PresentBox.ServerTimeText(dayStart);
            today["end_time"] = PresentBox.ServerTimeText(dayStart + 86400);
            today["min_vote_num"] = minItems;
            today["max_vote_num"] = maxItems;
            JsonArray candidates = new JsonArray();
            int answers = 0;
            foreach (User other in _server.Users.All())
            {
                answers += other.ContestVotes.ContainsKey(quiz) ? 1 : 0;
            }
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                int votes = 0;
                foreach (User other in _server.Users.All())
                {
                    votes += other.ContestVotes.TryGetValue(quiz, out chosen) && chosen == classId ? 1 : 0;
                }
                JsonObject candidate = new JsonObject();
                candidate["id"] = classId;
                candidate["player_id"] = classId;
                candidate["player_name"] = "Class " + classId;
                candidate["player_desc"] = "The class of id " + classId + ".";
                candidate["rate"] = (answers == 0 ? 0.0 : (double)votes / answers).ToString(System.Globalization.CultureInfo.InvariantCulture);
                candidate["player_icon_type"] = CONTEST_ICON_SKIN;
                candidate["player_icon_pic"] = "";
                candidates.Add(candidate);
            }
            today["vote_list"] = candidates;
            return today;
        }

        /// <summary>
        /// contest_quizzes/vote: the user's answer to a quiz, judged from the user's state: only
        /// today's quizzes are held, a candidate must be chosen, and a quiz is answered once; the
        /// free quiz asks no items, the item quiz as many as it allows, held by the user and taken.
        /// </summary>
        private JsonObject ContestQuizzesVote(Request request, User user)
        {
            int quiz = request.Int("vote_id");
            int candidate = request.Int("player_id");
            int items = request.Int("vote_num");
            if (quiz != CONTEST_QUIZ_TODAY && quiz != CONTEST_QUIZ_ITEM)
            {
                return Result(CONTEST_QUIZ_CLOSED, user, null);
            }
            if (candidate < CLASS_ID_MIN || candidate > CLASS_ID_MAX
                || (quiz == CONTEST_QUIZ_TODAY ? items != 0 : items < CONTEST_ITEM_MIN || items > CONTEST_ITEM_MAX || Holding(user, CONTEST_ITEM_TYPE, CONTEST_ITEM_ID) < items))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (user.ContestVotes.ContainsKey(quiz))
            {
                return Result(CONTEST_QUIZ_ANSWERED, user, null);
            }
            _server.Users.Update(user, u => { Pay(u, CONTEST_ITEM_TYPE, CONTEST_ITEM_ID, items); u.ContestVotes[quiz] = candidate; });
            return Result(OK, user, null);
        }

        /// <summary>The start of the server's day now, in seconds.</summary>
        private static long ServerDayStart()
        {
            return PresentBox.ServerDay(Now()) * 86400 - (long)PresentBox.ServerZone.TotalSeconds;
        }
    }
}
