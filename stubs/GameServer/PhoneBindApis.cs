// Stand-in for the game server's phone binding: a text-message code sent to a number (the SMS service
// is outside; its outbox keeps what it would have delivered), the number bound with that code, and the
// bound number asked for again.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A user's phone binding: the code sent last (to which number, when), and the number bound (when).</summary>
    public sealed class PhoneBindState
    {
        public string CodeMobile { get; set; } = "";
        public string Code { get; set; } = "";
        public long CodeSentAt { get; set; }
        public string Mobile { get; set; } = "";
        public long BoundAt { get; set; }
    }

    public sealed partial class Apis
    {
        /// <summary>The binding's refusals (the client handles 98401 to 98404 itself, showing the answer's msg).</summary>
        public const int PHONE_NUMBER_INVALID = 98401;
        public const int PHONE_CODE_WRONG = 98402;
        public const int PHONE_CODE_EXPIRED = 98403;
        public const int PHONE_CODE_TOO_SOON = 98404;

        /// <summary>The phone binding's open flag (BIND_MOBILE_FLAG, bit 14).</summary>
        public const long BIND_MOBILE_SWITCH = 1L << 14;

        /// <summary>How long a code sent holds, and how long before another is sent to the same number, in seconds.</summary>
        public const int PHONE_CODE_LIFETIME = 300;
        public const int PHONE_CODE_INTERVAL = 60;

        private const int PHONE_NUMBER_LENGTH = 11;
        private const int PHONE_CODE_RANGE = 1000000;

        /// <summary>A setting: the channel's phone binding is open.</summary>
        public static bool PhoneBindOpen;

        /// <summary>A setting: the rank a new user starts at in each ranked format (0: the lowest).</summary>
        public static int NewUserRank;

        /// <summary>The SMS service's outbox: the last code sent to each number.</summary>
        private static readonly ConcurrentDictionary<string, string> SmsOutbox = new ConcurrentDictionary<string, string>();

        /// <summary>The last code the SMS service delivered to the number, null when none was sent.</summary>
        public static string SmsSentTo(string mobile)
        {
            string code;
            return SmsOutbox.TryGetValue(mobile, out code) ? code : null;
        }

        /// <summary>The phone binding's flag, when open, for the channel's optional functions.</summary>
        private static long PhoneBindSwitch
        {
            get { return PhoneBindOpen ? BIND_MOBILE_SWITCH : 0L; }
        }

        private void AddPhoneBindApis()
        {
            _sessionApis["phone_validate_code"] = PhoneValidateCode;
            _sessionApis["phone_binding"] = PhoneBinding;
            _sessionApis["phone_binding_query"] = PhoneBindingQuery;
        }

        /// <summary>A new user's rank in a ranked format: the setting's, with the battle points it takes, else the lowest.</summary>
        private static RankState NewUserRankState()
        {
            RankState rank = new RankState();
            if (NewUserRank > 1)
            {
                rank.Rank = Math.Min(NewUserRank, BattleFinish.RANK_MAX);
                rank.BattlePoint = (rank.Rank - 1) * BattleFinish.BATTLE_POINT_PER_RANK;
            }
            return rank;
        }

        /// <summary>When the user bound a number, as the client reads it (China Standard Time text; all zero: never).</summary>
        internal static string LastBindMobileTime(User user)
        {
            if (user.PhoneBind.BoundAt == 0)
            {
                return "0000-00-00 00:00:00";
            }
            return DateTimeOffset.FromUnixTimeSeconds(user.PhoneBind.BoundAt).ToOffset(PresentBox.ServerZone).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static JsonObject PhoneRefusal(int resultCode, User user, string message)
        {
            JsonObject data = new JsonObject();
            data["msg"] = message;
            return Result(resultCode, user, data);
        }

        private static bool IsPhoneNumber(string mobile)
        {
            return mobile.Length == PHONE_NUMBER_LENGTH && mobile[0] == '1' && mobile.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// phone_validate_code: a new code sent to mobile_num (kept with the user and put in the SMS
        /// service's outbox); refused for what is not a mobile number, or a second code to the same
        /// number within the interval.
        /// </summary>
        private JsonObject PhoneValidateCode(Request request, User user)
        {
            string mobile = request.Text("mobile_num");
            if (!IsPhoneNumber(mobile))
            {
                return PhoneRefusal(PHONE_NUMBER_INVALID, user, "The phone number is not valid.");
            }
            PhoneBindState state = user.PhoneBind;
            long now = Now();
            if (state.CodeMobile == mobile && now - state.CodeSentAt < PHONE_CODE_INTERVAL)
            {
                return PhoneRefusal(PHONE_CODE_TOO_SOON, user, "A code was sent; try again in " + (PHONE_CODE_INTERVAL - (now - state.CodeSentAt)) + " s.");
            }
            string code = RandomNumberGenerator.GetInt32(PHONE_CODE_RANGE).ToString("D6", CultureInfo.InvariantCulture);
            _server.Users.Update(user, u =>
            {
                u.PhoneBind.CodeMobile = mobile;
                u.PhoneBind.Code = code;
                u.PhoneBind.CodeSentAt = now;
            });
            SmsOutbox[mobile] = code;
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// phone_binding: mobile_num bound when sms_code is the code sent to it and still holds (the
        /// code then used up); the answer tells when it was bound, and achieves nothing. Refused for
        /// a code not sent to the number or another code, or one expired.
        /// </summary>
        private JsonObject PhoneBinding(Request request, User user)
        {
            string mobile = request.Text("mobile_num");
            PhoneBindState state = user.PhoneBind;
            if (!IsPhoneNumber(mobile))
            {
                return PhoneRefusal(PHONE_NUMBER_INVALID, user, "The phone number is not valid.");
            }
            if (state.Code == "" || state.CodeMobile != mobile || request.Text("sms_code") != state.Code)
            {
                return PhoneRefusal(PHONE_CODE_WRONG, user, "The verification code is wrong.");
            }
            if (Now() - state.CodeSentAt > PHONE_CODE_LIFETIME)
            {
                return PhoneRefusal(PHONE_CODE_EXPIRED, user, "The verification code has expired.");
            }
            _server.Users.Update(user, u =>
            {
                u.PhoneBind.Mobile = mobile;
                u.PhoneBind.BoundAt = Now();
                u.PhoneBind.Code = "";
            });
            JsonObject achieved = new JsonObject();
            achieved["reward_list"] = new JsonArray();
            JsonObject data = new JsonObject();
            data["achieved_info"] = achieved;
            data["last_bind_mobile_time"] = LastBindMobileTime(user);
            return Result(OK, user, data);
        }

        /// <summary>phone_binding_query: the number the user bound (none: no number).</summary>
        private JsonObject PhoneBindingQuery(Request request, User user)
        {
            JsonObject data = new JsonObject();
            if (user.PhoneBind.Mobile != "")
            {
                data["mobile_num"] = user.PhoneBind.Mobile;
            }
            return Result(OK, user, data);
        }
    }
}
