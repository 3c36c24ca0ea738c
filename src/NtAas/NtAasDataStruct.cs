/*
 * Holds the string and number constants shared with the anti-addiction SDK, and NtAasInfo, the
 * limit state read from its JSON replies. NtAasInfo uses -1 to mean "not reported" for remaining
 * time and for both curfew bounds. UpdateInfoFromJson refills only the five keyed fields. getData
 * turns a missing, null-valued or unreadable key into an empty value, so each of those fields
 * falls back to its default.
 */
using System;
using System.Linq;
using LitJson;
using BrivoRix;

namespace NtAas
{
    public class NtAasConstant
    {
        // EventType
        public const string EventType_AASInfo = "aas_info";
        public const string EventType_AASKick_Role = "aas_kick_role";

        // Function
        #region Function
        public const string Function_setCallbackModule = "setCallbackModule";
        public const string Function_InitServerInfo = "InitServerInfo";
        public const string Function_SendGetInfoMsg = "SendGetInfoMsg";
        public const string Function_SendKickRoleMsg = "SendKickRoleMsg";
        public const string Function_AppChangeToFront = "AppChangeToFront";
        public const string Function_AppChangeToBack = "AppChangeToBack";
        public const string Function_Logout = "Logout";
        #endregion Function

        // Code
        #region Code
        public const int Code_Normal = 200;
        public const int Code_Sleep_Time = 415;      // 用户为未成年,且宵禁已开始
        public const int Code_Rest_Time = 416;       // 用户的账号在当前时间点为非游戏时间
        public const int Code_Already_login = 417;   // 已有相同的角色登录(uuid+RoleName一样)
        public const int Code_Rest_Time_NoName = 418;// 用户的账号在当前时间点为非游戏时间（且未实名认证）
        public const int Code_Over_GameNum = 419;
        #endregion Code
            
    }

    public class NtAasInfo
    {
        public const string ONLINE_TIME_SUM = "online_time_sum";          // [int]用户当天已在线时长，单位分钟    普通/实名    当普通/实名用户  获取  在线时长      
        public const string ONLINE_TIME_LEFT = "online_time_left"; //[int]用户屏蔽成年限制失效当日剩余在线时长，单位分钟  角色只需判断UDP返回消息中是否包含online_time_left字段再作限时

        public const string CURFEW_START_TIME = "curfew_start_time";      //[long]宵禁开始时间unix时间戳（毫秒）              普通/实名    当普通/实名用户  获取  宵禁时间
        public const string CURFEW_END_TIME = "curfew_end_time";          //[long]宵禁结束时间unix时间戳（毫秒）                宵禁接口接收到信息的时间

        public const string WAIT_INTERVAL = "wait_interval";              //[int]等待时间上限，单位：秒、常规等待 ("1-30"),0不等待  由于游戏服务器返回extra数据时间与角色玩家上传时间同步点不是100%同时性，游戏服务器虽然默认接收extra数据，但只要求角色最晚在成就结算时上传extra，其他情况时中途上传extra等待时间由游戏确定

        public int online_time_sum;
        /// <summary>
        /// -1 means no remaining-time limit was reported: IsOverTime skips it, and IsNeedAasControl
        /// counts only values of 0 or more.
        /// </summary>
        public int online_time_left = -1;
        /// <summary>
        /// The curfew bounds share the -1 sentinel. IsNigntLimit compares servertime against both,
        /// so with both at -1 any servertime of 0 or above is outside the curfew.
        /// </summary>
        public long curfew_start_time = -1;
        public long curfew_end_time = -1;
        public int wait_interval;
        public bool need_realname;
        public int update_guide;
        /// <summary>
        /// Compared directly with the curfew bounds, so it has to be in the same unit as them.
        /// </summary>
        public long servertime;
        /// <summary>
        /// A non-empty value makes IsAasError true and replaces the standard dialog text on login.
        /// </summary>
        public string role_enter_msg="";

        // 是否实名认证
        public bool IsRealNameRegist
        {
            get {return UnisdkMgr.GetInstance().IsRealNameRegist;}
        }

        public void UpdateInfoFromJson(JsonData json)
        {
            // Each key is fetched twice, once to test for emptiness and once to convert. For
            // example, a missing online_time_sum yields 0 while a value of 45 yields 45, and a
            // missing online_time_left yields -1.
            online_time_sum = string.IsNullOrEmpty(getData(json, ONLINE_TIME_SUM).ToString()) ? 0 : getData(json, ONLINE_TIME_SUM).ToInt();
            online_time_left = string.IsNullOrEmpty(getData(json, ONLINE_TIME_LEFT).ToString()) ? -1 : getData(json, ONLINE_TIME_LEFT).ToInt();
            curfew_start_time = string.IsNullOrEmpty(getData(json, CURFEW_START_TIME).ToString()) ? -1 : getData(json, CURFEW_START_TIME).ToLong();
            curfew_end_time = string.IsNullOrEmpty(getData(json, CURFEW_END_TIME).ToString()) ? -1 : getData(json, CURFEW_END_TIME).ToLong();
            wait_interval = string.IsNullOrEmpty(getData(json, WAIT_INTERVAL).ToString()) ? 0 : getData(json, WAIT_INTERVAL).ToInt();
        }

        /// <summary>
        /// Returns an empty string for a missing or "null" key so callers can test ToString for
        /// emptiness; also returns an empty string on any exception.
        /// </summary>
        public static JsonData getData(JsonData json,string key)
        {
            try
            {
                if (json.Contains(key) && (json[key]).ToString() != "null")
                {
                    return json[key];
                }
                else
                {
                    // The string converts implicitly to a JsonData whose ToString is empty, which
                    // is the signal UpdateInfoFromJson tests for.
                    return "";
                }
            }
            catch (Exception e)
            {
                return "";
            }
        }
    }
}
