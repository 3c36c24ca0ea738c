//SDK的常量定义
namespace BrivoRix.Unity3d
{
    /// <summary>
    /// Holds the SDK's shared constants. Most const strings are lookup keys, usually equal to their
    /// own field name, and some have a *_DATA companion holding that key's default value. The rest
    /// are integer result codes, callback-type names, Java class names and a few public static
    /// fields. C# embeds const values into calling code at compile time, so changing one needs
    /// those callers rebuilt; static fields are read at run time and can also be reassigned while
    /// the game runs.
    /// </summary>
    public class ConstProp
    {
        /// <summary>
        /// Key and value follow the naming pair used throughout: X is the key string and X_DATA is
        /// the default value stored under it.
        /// </summary>
        public const string JF_GAMEID = "JF_GAMEID";
        public const string JF_GAMEID_DATA = "YOUR_GAME_ID"; //测试游戏ID
        /// <summary>
        /// A static field rather than const, so it starts as an empty string and can be reassigned
        /// at run time; readers get an empty string, never null, until then.
        /// </summary>
        public static string LIVE_URL = "";
        public const string JF_OPEN_LOG_URL = "JF_OPEN_LOG_URL";
        /// <summary>
        /// Key/value pair for the open-log endpoint; the pay-log pair below follows the same
        /// pattern.
        /// </summary>
        public const string JF_OPEN_LOG_URL_DATA = "https://applog.example/client/sdk/open_log"; //新网关链接
        public const string JF_PAY_LOG_URL = "JF_PAY_LOG_URL";
        public const string JF_PAY_LOG_URL_DATA = "https://applog.example/client/sdk/ff_log";      //新网关链接
        public const string JF_LOG_KEY = "JF_LOG_KEY";
        // 申请的“应用加密密钥”
        public const string JF_LOG_KEY_DATA = "YOUR_JF_LOG_KEY";
        /// <summary>
        /// A key only; there is no *_DATA default for it.
        /// </summary>
        public const string SAUTH_JSON = "SAUTH_JSON";
        public const string UNISDK_JF_GAS3 = "UNISDK_JF_GAS3";
        /// <summary>
        /// Like the other URL statics that follow, this starts empty and is reassignable, so code
        /// reading it must expect an empty string before it is set.
        /// </summary>
        public static string UNISDK_JF_GAS3_URL = "";
        public const string UNISDK_CREATEORDER_URL = "UNISDK_CREATEORDER_URL";
        /// <summary>
        /// Unlike most *_DATA companions, this one is a mutable static, so its value can differ
        /// from the empty default at run time.
        /// </summary>
        public static string UNISDK_CREATEORDER_URL_DATA = "";

        public const string UNISDK_QUERYORDER_URL = "UNISDK_QUERYORDER_URL";
        public static string UNISDK_QUERYORDER_URL_DATA = "";
        /// <summary>
        /// These statics have no matching key constant and hold only a value.
        /// </summary>
        public static string UNISDK_QUERY_PRODUCT_URL = "";
        public static string QUERY_BUY_LIST_URL = "";
        public static string CHECK_ORDER_URL = "";
        public static string NAME_REV_URL = "";
        public static string WORD_REV_URL = "";

        // modes
        public static bool IsMaintaining = false;
        /// <summary>
        /// Together with IsMaintaining these form shared mutable state, defaulting to false and
        /// empty strings until something assigns them.
        /// </summary>
        public static string RecoverTime = "";
        public static string RecoverCompensate = "";


        // 1:native login
        // 2:guest login
        public const int AUTH_UNLOGIN = 0;
        /// <summary>
        /// Authentication modes are distinct consecutive integers, with AUTH_UNLOGIN as zero
        /// meaning no one is logged in.
        /// </summary>
        public const int AUTH_NATIVE = 1;
        public const int AUTH_GUEST = 2;
        public const int AUTH_WEIBO = 3;

        /// <summary>
        /// Callback type names are plain strings whose values mostly repeat the part of the field
        /// name after CALLBACKTYPE_.
        /// </summary>
        public const string CALLBACKTYPE_OnFinishInit = "OnFinishInit";
        public const string CALLBACKTYPE_OnLoginDone = "OnLoginDone";
        /// <summary>
        /// The value begins with a lowercase letter, unlike the field name; string equality in C#
        /// is case-sensitive, so anything matched against it must use this exact spelling.
        /// </summary>
        public const string CALLBACKTYPE_OnLogoutDone = "onLogoutDone";
        public const string CALLBACKTYPE_OnLeaveSdk = "OnLeaveSdk";
        public const string CALLBACKTYPE_OnOrderCheck = "OnOrderCheck";
        public const string CALLBACKTYPE_OnContinue = "OnContinue";
        public const string CALLBACKTYPE_OnExitView = "OnExitView";
        public const string CALLBACKTYPE_OnExitViewFailed = "OnExitViewFailed";
        public const string CALLBACKTYPE_OnQueryFriendList = "OnQueryFriendList";
        public const string CALLBACKTYPE_OnQueryAvailablesInvitees = "OnQueryAvailablesInvitees";
        public const string CALLBACKTYPE_OnQueryMyAccount = "OnQueryMyAccount";
        public const string CALLBACKTYPE_OnApplyFriend = "OnApplyFriend";

        //umeng ret
        public const string CALLBACKTYPE_OnIsDarenUpdated = "OnIsDarenUpdated";
        //youme ret
        public const string CALLBACKTYPE_OnQueryRank = "OnQueryRank";
        //wechat wrap
        public const string CALLBACKTYPE_OnShare = "OnShare";

        //notify
        public const string CALLBACKTYPE_OnReceivedNotification = "OnReceivedNotification";
        /// <summary>
        /// Same naming rule as the other callback types: the value equals the suffix of the field
        /// name.
        /// </summary>
        public const string CALLBACKTYPE_OnExtendFuncCall = "OnExtendFuncCall";

        //data
        public const string CALLBACKTYPE_OnQuerySkuDetails = "OnQuerySkuDetails";

        //Extra计费json
        public const string EXTRA_DATA = "EXTRA_DATA";

        /// <summary>
        /// APP_DATA and CPID are keys whose value equals the field name, with no default value
        /// defined here.
        /// </summary>
        public const string APP_DATA = "APP_DATA";
        public const string CPID = "CPID";

        /// <summary>
        /// The value keeps the spelling "NearyBy" as it stands, so anything matching it must use
        /// that exact text.
        /// </summary>
        public const string CALLBACKTYPE_IOSGetLocation = "IOSGetLocation";
        public const string CALLBACKTYPE_IOSGetNearyBy = "IOSGetNearyBy";

        public const string CALLBACKTYPE_OnProtocolFinish = "OnProtocolFinish";
		
		public const string CALLBACKTYPE_OnCodeScannerFinish = "OnCodeScannerFinish";
		public const string CALLBACKTYPE_OnCreateQRCodeDone = "OnCreateQRCodeDone";

        // ==============异步回调
        public enum WeiboSDKResponseStatusCode
        {
            WeiboSDKResponseStatusCodeSuccess = 0,
            WeiboSDKResponseStatusCodeUserCancel = -1,
            WeiboSDKResponseStatusCodeSentFail = -2,
            WeiboSDKResponseStatusCodeAuthDeny = -3,
            WeiboSDKResponseStatusCodeUserCancelInstall = -4,
            WeiboSDKResponseStatusCodePayFail = -5,
            WeiboSDKResponseStatusCodeShareInSDKFailed = -8,
            WeiboSDKResponseStatusCodeUnsupport = -99,
            WeiboSDKResponseStatusCodeUnknown = -100,
        };

        /// <summary>
        /// Uses the same numbering, 0 down to -5, and the same meanings by name as the enum that
        /// follows, so an integer code reads the same way under either enum.
        /// </summary>
        public enum YXRespCode
        {
            kYXRespSuccess = 0,      /**< 成功 */
            kYXRespErrCommon = -1,    /**< 普通错误类型 */
            kYXRespErrUserCancel = -2,  /**< 用户点击取消并返回 */
            kYXRespErrSentFail = -3,  /**< 发送失败 */
            kYXRespErrAuthDeny = -4,  /**< 授权失败 */
            kYXRespErrUnsupport = -5,  /**< 微信不支持 */
        };

        public enum WXErrCode
        {
            WXSuccess = 0,   /**< 成功 */
            WXErrCodeCommon = -1,    /**< 普通错误类型 */
            WXErrCodeUserCancel = -2,    /**< 用户点击取消并返回 */
            WXErrCodeSentFail = -3,    /**< 发送失败 */
            WXErrCodeAuthDeny = -4,    /**< 授权失败 */
            WXErrCodeUnsupport = -5,    /**< 微信不支持 */
        };
        // ==================
        public const int OK = 0;
        /// <summary>
        /// General result codes are 0 to 6 and 10 to 13; 7 to 9 are unassigned, so a switch over
        /// these values should treat those as unknown.
        /// </summary>
        public const int CANCEL = 1;
        public const int WRONG_PASSWD = 2;
        public const int NET_UNAVAILABLE = 3;
        public const int SDK_SERV_ERR = 4;
        public const int NET_TIME_OUT = 5;
        public const int SDK_NOT_INIT = 6;
        public const int UNKNOWN_ERR = 10;
        public const int NEED_GS_CONFIRM = 11;          //for guest login to normal account.
        public const int NEED_RELOGIN = 12;          //for guest login to normal account.
        public const int BIND_OK = 13;

        /// <summary>
        /// The field is named UID but the key string is "UIN"; anything looking the key up goes by
        /// the value, not the field name.
        /// </summary>
        public const string UID = "UIN";
        public const string SESSION = "SESSION";

        /// <summary>
        /// Role and account keys share the USERINFO_ prefix in both name and value.
        /// </summary>
        public const string USERINFO_UID = "USERINFO_UID";
        public const string USERINFO_AID = "USERINFO_AID";
        public const string USERINFO_HOSTID = "USERINFO_HOSTID";           // 区id 
        public const string USERINFO_HOSTNAME = "USERINFO_HOSTNAME";      // 区名称
        public const string USERINFO_NAME = "USERINFO_NAME";                // 角色名
        public const string USERINFO_GRADE = "USERINFO_GRADE";         // 角色等级
        public const string USERINFO_BALANCE = "USERINFO_BALANCE";         // 角色余额
        public const string USERINFO_VIP = "USERINFO_VIP";                   // 角色VIP等级
        public const string USERINFO_ORG = "USERINFO_ORG";                  // 角色帮派
        public const string USERINFO_ROLE_TYPE_ID = "USERINFO_ROLE_TYPE_ID";              // 角色种类	
        public const string USERINFO_ROLE_TYPE_NAME = "USERINFO_ROLE_TYPE_NAME";            //角色类名称
        public const string USERINFO_MENPAI_ID = "USERINFO_MENPAI_ID";                 // 门派ID
        public const string USERINFO_MENPAI_NAME = "USERINFO_MENPAI_NAME";               // 门派名称
        public const string USERINFO_CAPABILITY = "USERINFO_CAPABILITY";              // 战力值
        public const string USERINFO_REGION_ID = "USERINFO_REGION_ID";                // 分服ID
        public const string USERINFO_REGION_NAME = "USERINFO_REGION_NAME";              // 分服名称

        /// <summary>
        /// Key string equal to its field name, like the other keys in this class.
        /// </summary>
        public const string DEVICE_ID = "DEVICE_ID";            //渠道多账号SDK字

        public const string USR_NAME = "USR_NAME";                 // 霸服渠道：account

        //-=====game play=====
        public const string USERINFO_ROLE_CTIME = "USERINFO_ROLE_CTIME";       //角色创建时间
        /// <summary>
        /// Unlike the USERINFO_ keys, the NT_ keys drop their prefix in the value, so NT_ROLE_LEVEL
        /// maps to "ROLE_LEVEL".
        /// </summary>
        public const string NT_ROLE_LEVEL = "ROLE_LEVEL"; //角色等级

        //用户调用
        public const string NT_SERVER_ID = "SERVER_ID";                           //分服

        /// <summary>
        /// USERINFO_STAGE is the key, and the constants that follow are the stage values stored
        /// under it.
        /// </summary>
        public const string USERINFO_STAGE = "USERINFO_STAGE";
        public const string USERINFO_STAGE_CREATE_ROLE = "USERINFO_STAGE_CREATE_ROLE";
        public const string USERINFO_STAGE_ENTER_SERVER = "USERINFO_STAGE_ENTER_SERVER";
        public const string USERINFO_STAGE_LEVEL_UP = "USERINFO_STAGE_LEVEL_UP";
        public const string USERINFO_ROLE_LEVELMTIME = "USERINFO_ROLE_LEVELMTIME";          //角色等级修改时间
        public const string USERINFO_STAGE_PAY = "USERINFO_STAGE_PAY";
        public const string USERINFO_STAGE_PAY_SUCESS = "USERINFO_STAGE_PAY_SUCESS";
        public const string USERINFO_STAGE_LEAVE_SERVER = "USERINFO_STAGE_LEAVE_SERVER";
        public const string USERINFO_DATATYPE = "USERINFO_DATATYPE";

        /// <summary>
        /// Integer values for the USERINFO_DATATYPE key: 1 means entering the game, 2 creating a
        /// role and 3 leveling up.
        /// </summary>
        public const int USERINFO_DATATYPE_ENTER_SERVER = 1; //进入游戏
        public const int USERINFO_DATATYPE_CREATE_ROLE = 2; //创建角色
        public const int USERINFO_DATATYPE_LEVEL_UP = 3; //角色升级
        public const int USERINFO_DATATYPE_ORDER_CHECK = 3; //订单检查

        /// <summary>
        /// TIMESTAMP and REFRESH_TOKEN are keys whose value equals their name.
        /// </summary>
        public const string TIMESTAMP = "TIMESTAMP";

        public const string REFRESH_TOKEN = "REFRESH_TOKEN";

        public const string GAME_MONEY = "GAME_MONEY"; // Vivo充值信息

        /// <summary>
        /// The field names use MODE_ but the first five values start with FEATURE_, while the last
        /// two keep MODE_; lookups use the value strings.
        /// </summary>
        public const string MODE_HAS_LOGOUT = "FEATURE_HAS_LOGOUT";
        public const string MODE_HAS_MANAGER = "FEATURE_HAS_MANAGER";
        public const string MODE_HAS_PAUSE_VIEW = "FEATURE_HAS_PAUSE_VIEW";
        public const string MODE_NEED_UNITED_LOGIN = "FEATURE_NEED_UNITED_LOGIN";
        public const string MODE_EXIT_VIEW = "FEATURE_EXIT_VIEW";
        public const string MODE_HAS_GUEST = "MODE_HAS_GUEST";
        public const string MODE_USE_IAP = "MODE_USE_IAP";//是否开启jf内部的iap应用内支付；

        /// <summary>
        /// A Java-style package name kept as a single string constant.
        /// </summary>
        public const string PATCH_PACKAGE_NAME = "com.zenvalor.ma68Plugin"; // 热更的包名

        //环境类型
        public static string EnvGameID = "YOUR_GAME_ID";
        public static string EnvSecretKey = "YOUR_ENV_SECRET_KEY";

        /// <summary>
        /// These host names are static and reassignable; GMSDKTokenUrl starts empty, like the other
        /// URL statics.
        /// </summary>
        public static string InternalHost = "optsdk.internal.example";
        public static string ExternalHost = "optsdk.external.example";
        public static string GMSDKTokenUrl = "";

        //认证返回
        public const int ENV_RETCODE_ERRORPASS = 100;
        /// <summary>
        /// The environment check returns 100, 200 or 202. GM_RETCODE_SUCCESS is a separate constant
        /// that shares the value 200.
        /// </summary>
        public const int ENV_RETCODE_PASS = 200;
        public const int ENV_RETCODE_GUIDE = 202;

        public const int GM_RETCODE_SUCCESS = 200;

        //-==== for oppo data report
        public const string EnvGameIDKey = "EnvGameID";


        //ios
        public const string NSCameraUsageDescription = "需要您的同意才能使用您的相机";
        /// <summary>
        /// The texts shown to the user by iOS permission prompts; each pairs with the matching *Key
        /// constant below, which names the Info.plist entry it goes under.
        /// </summary>
        public const string NSMicrophoneUsageDescription = "需要您的同意才能使用您的麦克风";
        public const string NSPhotoLibraryUsageDescription = "需要您的同意才能访问您的相册";
        public const string NSPhotoLibraryAdditionsUsageDescription = "需要您的同意才能访问您的相册";


        /// <summary>
        /// Info.plist key names, spelled exactly as iOS expects them.
        /// </summary>
        public const string NSCameraUsageDescriptionKey = "NSCameraUsageDescription";
        public const string NSMicrophoneUsageDescriptionKey = "NSMicrophoneUsageDescription";
        public const string NSPhotoLibraryUsageDescriptionKey = "NSPhotoLibraryUsageDescription";
        public const string NSPhotoLibraryAdditionsUsageDescriptionKey = "NSPhotoLibraryAdditionsUsageDescription";



        // android
        public const string SdkInitClass = "com.zenvalor.brivorix.unisdk4UnityPlugin.AndroidPlugin";
        /// <summary>
        /// Fully qualified Java class names, like the plugin, push, device and HttpDNS classes
        /// around it; UnityPlayerName is Unity's Android player class.
        /// </summary>
        public const string UnityPlayerName = "com.unity3d.player.UnityPlayer";

        public const string PushManagerClass = "com.zenvalor.pushclient.PushManager";
        public const string NativePushManagerClass = "com.zenvalor.pushclient.NativePushManager";

        public const string PushConstantsClass = "com.zenvalor.push.utils.PushConstants";
        public const string PushRequestClass = "com.zenvalor.ma68.NgPushRequest";
        public const string PushNotificationUtilsClass = "com.zenvalor.utils.NotificationUtils";
        public const string DeviceUtilsClass = "com.zenvalor.utils.DeviceUtil";
        public const string HttpDNSProxyClass = "com.zenvalor.httpdns.HttpDNSProxy";
        public const string HttpDNSCallBackClass = "com.zenvalor.httpdns.HttpDnsCallBack";

        /// <summary>
        /// LANGUAGE_CODE is the key and the codes below are its values; AUTO means the device
        /// default.
        /// </summary>
        public const string NT_LANGUAGE_CODE = "LANGUAGE_CODE";
        public const string NT_LANGUAGE_CODE_ZH_CN = "ZH_CN";              // 简体中文
        public const string NT_LANGUAGE_CODE_ZH_HK = "ZH_HK";              // 繁体中文(香港)
        public const string NT_LANGUAGE_CODE_ZH_TW = "ZH_TW";              // 繁体中文(台湾)
        public const string NT_LANGUAGE_CODE_EN = "EN";                    // 英语
        public const string NT_LANGUAGE_CODE_ES_EUR = "ES_EUR";            // 西班牙(欧洲)
        public const string NT_LANGUAGE_CODE_ES = "ES";                    // 西班牙(拉丁美洲)
        public const string NT_LANGUAGE_CODE_PT_EUR = "PT_EUR";            // 葡萄牙(欧洲)
        public const string NT_LANGUAGE_CODE_PT = "PT";                    // 葡萄牙(巴西)
        public const string NT_LANGUAGE_CODE_AR = "AR";                    // 阿拉伯语
        public const string NT_LANGUAGE_CODE_DE = "DE";                    // 德语
        public const string NT_LANGUAGE_CODE_FR = "FR";                    // 法语
        public const string NT_LANGUAGE_CODE_IN = "IN";                    // 印尼语
        public const string NT_LANGUAGE_CODE_IT = "IT";                    // 意大利语
        public const string NT_LANGUAGE_CODE_JA = "JA";                    // 日语
        public const string NT_LANGUAGE_CODE_KO = "KO";                    // 韩语
        public const string NT_LANGUAGE_CODE_MS = "MS";                    // 马来西亚语
        public const string NT_LANGUAGE_CODE_NL = "NL";                    // 荷兰语
        public const string NT_LANGUAGE_CODE_RU = "RU";                    // 俄语
        public const string NT_LANGUAGE_CODE_TH = "TH";                    // 泰语
        public const string NT_LANGUAGE_CODE_VI = "VI";                    // 越南语      
        public const string NT_LANGUAGE_CODE_AUTO = "AUTO";                // 设备默认

        /// <summary>
        /// This callback name begins with a lowercase letter, so matching it is case-sensitive like
        /// the others.
        /// </summary>
        public const string CALLBACKTYPE_onRealNameVerifyCallback = "onRealNameVerifyCallback";

        /* dr.pf相关常量 begin */
        public const string UNISDK_DRPF_URL = "UNISDK_DRPF_URL";
        /// <summary>
        /// Declared static, not const, so this key and the three verification levels 0, 1 and 2 can
        /// be reassigned at run time.
        /// </summary>
        public static string REAL_NAME_VERIFIED = "REAL_NAME_VERIFIED";
        public static int REAL_NAME_VERIFIED_NO = 0;          //未实名验证
        public static int REAL_NAME_VERIFIED_UNDER_18 = 1;    //已实名验证未满十八
        public static int REAL_NAME_VERIFIED_18_AND_ABOVE = 2;   //已实名验证年满十八
        /// <summary>
        /// HttpDNS also sends this id as its AUTH-PROJECT request header, so it is shared beyond
        /// the dr.pf reporting.
        /// </summary>
        public const string UNISDK_DRPF_ID = "YOUR_GAME_ID";
        public const string UNISDK_DRPF_SOURCE = "zenvalor_p1";
        /// <summary>
        /// Separate per-platform defaults for the dr.pf endpoint; UNISDK_DRPF_URL is the key they
        /// belong to.
        /// </summary>
        public const string UNISDK_DRPF_URL_IOS = "https://drpf.example";
        public const string UNISDK_DRPF_URL_ANDROID = "http://drpf-android.example";

        //dr.pf接口返回码
        public const int DRPF_SUCCESS = 0;                     //成功
        /// <summary>
        /// Error codes run from 1 to 5, and each names which part of the request was rejected.
        /// </summary>
        public const int DRPF_ERR_NO_PROJECT = 1;              //请求参数有问题，找不到project
        public const int DRPF_ERR_NO_SOURCE = 2;               //请求参数有问题，找不到source
        public const int DRPF_ERR_NO_TYPE = 3;                 //请求参数有问题，找不到type
        public const int DRPF_ERR_JSON = 4;                    //请求参数有问题，无效的json
        public const int DRPF_ERR_INVALID_INPUT_JSON = 5;      //请求参数有问题，JSON中的字段无效
        /* dr.pf相关常量 end */

        // 渠道直播相关
        public static int CC_PERFORMANCE_NOT_SUPPORT = -1;   // 设备不支持
        /// <summary>
        /// Performance tiers go from -1 (not supported) to 1. The window states below use 1 for
        /// open and 0 for closed, and all of them are mutable statics.
        /// </summary>
        public static int CC_PERFORMANCE_GOOD = 0;           // 高配
        public static int CC_PERFORMANCE_SOSO = 1;           // 中配
        public static int WIN_STATE_OPEN = 1;  // 悬浮窗状态-开启
        public static int WIN_STATE_CLOSE = 0; // 悬浮窗状态-关闭
    }
}
