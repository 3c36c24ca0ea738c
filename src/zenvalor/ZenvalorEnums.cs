/*
 * Declares a login queue result, battle effect levels and a list of feature toggles. The toggles
 * run consecutively from 0 to 48 with no gaps, and the trailing SIZEOF_FLAG member equals their
 * count.
 */
namespace Zenvalor
{
    public enum LoginQueueResult
    {
        None = 0,
        Enter = 1,
        Wating = 2,
    }

    /// <summary>
    /// Low, Midium and High are 1 to 3; Max is 4, one past High.
    /// </summary>
    public enum NtSimpleEffectType
    {
        None = 0,
        Low = 1,
        Midium = 2,
        High = 3,
        Max = 4,
        // The battle effect levels saved as NT_SIMPLE_BATTLE_EFFECT
        NT_SIMPLE = 1,
        NT_NORMAL = 2,
        NT_CLOSE = 3,
    }

    public enum OpenFlagType
    {
        PAINTER_FLAG = 0,
        SEIYUU_FLAG = 1,
        CARD_VOICE_FLAG = 2,
        RECHARGE_FLAG = 3,
        APP_COMMENT_FLAG = 4,
        PACKS_CODE_FLAG = 5,
        WEB_LOAD_FLAG = 6,
        ENCYCLOPEDIA_FLAG = 7,
        QRCODE_SCAN_FLAG = 8,
        LIVE_SCREEN_RECORD_FLAG = 9,
        PUSH_SETTING_FLAG = 10,
        GAME_WIZARD_FLAG = 11,
        BLACK_TECHNOLOGY_FLAG = 12,
        CARD_COMMENT_FLAG = 13,
        BIND_MOBILE_FLAG = 14,
        ORIGINAL_TUTORIAL = 15,
        REALNAME_BUTTON_CAN_CLOSE = 16,
        JP_DOWNLOAD = 17,
        WEIXIN_SHARE_BUTTON = 18,
        NEW_HAND_FLAG = 19,
        LIVE_CC_FLAG = 20,
        LIVE_DOUYU_FLAG = 21,
        LIVE_HUYA_FLAG = 22,
        LIVE_PANDA_FLAG = 23,
        OC_FLAG = 24,
        EXCHANGE_FLAG = 25,
        FEATURE_FLAG = 26,
        DECK_RECOMMEND_RAIDERS_FLAG = 27,
        QRCODE_OPEN_OFFICIAL_WEB_FLAG = 28,
        LOGIN_INTERFACE_SHOW_URL_FLAG = 29,
        WEIBO_SHARE_BUTTON = 30,
        DECK_CODE_INTERFACE = 31,
        LIVE_WATCH_FLAG = 32,
        SCAN_QRCODE_LOGIN_FLAG = 33,
        PC_PLATFORM_LOGIN_FLAG = 34,
        PC_PLATFORM_CHARGE_FLAG = 35,
        MAIN_PAGE_WIKI_FLAG = 36,
        OC_CREATE_ROOM_FLAG = 37,
        FRIEND_MSG_CARD_SHARE_FLAG = 38,
        FRIEND_MSG_OPEN_ROOM_FLAG = 39,
        TRANSFER_BUTTON_FLAG = 40,
        COMPETITION_SCHEDULE_FLAG = 41,
        REPORT_FLAG = 42,
        ANTI_ADDICTION_FLAG = 43,
        CONTEST_QUIZZES_FLAG = 44,
        GLOW_FLAG = 45,
        HONOUR_FLAG = 46,
        CUSTOMIZE_MAIN_FLAG = 47,
        PERSONALIZED_RECOMMENDATION_FLAG = 48,
        /// <summary>
        /// 49 is one past the last toggle, 48, so it counts the toggles and bounds an index from 0
        /// to 48.
        /// </summary>
        SIZEOF_FLAG = 49,
    }
}
