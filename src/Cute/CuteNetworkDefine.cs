/*
 * Maps each framework API to the path string that is appended to the server address. It also names
 * the numeric codes that come back in answers: data_headers result codes, linked-account types and
 * login queue replies. ApiType members are the keys of ApiUrlList, so every member needs exactly
 * one entry there; the dictionary indexer throws KeyNotFoundException for a member without one.
 * The result code enums and ParseResult all use 1 for success, so an int, an ApiResultCode and a
 * ResultCode can be compared after a cast. The only state is the static path table.
 */
using System.Collections.Generic;

namespace Cute
{
    /// <summary>
    /// Definitions shared by the network layer: the framework's own APIs and their paths, result
    /// codes and account types.
    /// </summary>
    public class CuteNetworkDefine
    {
        /// <summary>APIs of the framework itself; the game's own APIs are in ApiType.Type.</summary>
        public enum ApiType
        {
            /// <summary>
            /// Members take the implicit values 0, 1, 2 and onward in declaration order, which is
            /// alphabetical here. Inserting a member renumbers every member after it, so any stored
            /// or sent numeric value of this enum would shift. ApiUrlList lookups by member are not
            /// affected.
            /// </summary>
            AccountMigration,
            ActivityCheerInfo,
            ActivityCheerSelectCamp,
            BackFlowActivity,
            BirthUpdate,
            CompetitionBannerList,
            CompetitionSchedule,
            CompetitonResult,
            ConsumeReward,
            ConsumeRewardReceive,
            DataTransaction,
            ExchangeBuy,
            ExchangeInfo,
            FriendChatSkin,
            FriendMsgInfo,
            FriendRecruitAcceptHandle,
            FriendRecruitActivity,
            FriendRecruitBuyGift,
            FriendRecruitGift,
            FriendRecruitInviteHandle,
            FriendRecruitMissionHandle,
            FriendRecruitRefuseHandle,
            FriendSendMsg,
            FriendStampList,
            GMGetToken,
            GMMsgRead,
            GMOpenMissionFinish,
            GameStartCheck,
            GetFacebookNonce,
            GetGameDataBySocialAccount,
            GetGameDataByTransitionCode,
            GetTransitionCode,
            GiftCode,
            LocationPlayerInfoTask,
            LocationTokenTask,
            MonthCardInfo,
            MonthCardRecieve,
            NtAasKeepLive,
            NtFreshmanTask,
            NtNewerGuide,
            NtShareMissionTask,
            NtTutorialTask,
            /// <summary>
            /// Each path is the member name split at its capitalised words and joined by
            /// underscores in lower case, with an acronym such as OC, PC, SDK or GM kept as one
            /// word. OCFastCompetitionCreateRoom becomes oc_fast_competition_create_room, and
            /// PaymentPCStart becomes payment_pc_start.
            /// </summary>
            OCFastCompetitionCreateRoom,
            OCFastCompetitionDanmaku,
            OCFastCompetitionDelete,
            OCFastCompetitionEnterRoom,
            OCFastCompetitionInvite,
            OCFastCompetitionInviteList,
            OCFastCompetitionLeaveRoom,
            OCFastCompetitionRandomMatch,
            OCFastCompetitionRecieveInvite,
            OCFastCompetitionRefuseReturn,
            OCFastCompetitionReplace,
            OCFastCompetitionReplayDetail,
            OCFastCompetitionRoomInfo,
            OCFastCompetitionRoomList,
            OfflineSignupInfo,
            PaymentCancel,
            PaymentFinish,
            PaymentItemList,
            /// <summary>
            /// The PC payment members have their own paths beside PaymentStart, PaymentFinish and
            /// PaymentItemList, so the two purchase flows reach different server paths.
            /// </summary>
            PaymentPCFinish,
            PaymentPCItemList,
            PaymentPCStart,
            PaymentSendLog,
            PaymentStart,
            PhoneBinding,
            PhoneBindingQuery,
            PhoneUnbinding,
            PhoneValidateCode,
            PreSignUpCheck,
            PurchaseActivityReceive,
            PurchaseReward,
            PushOpen,
            RealNameVerify,
            SDKConfirmReceipt,
            SDKSignUp,
            ServerList,
            SignUp,
            Subscribe,
            TransitionCodeMigration
        }

        /// <summary>Path of each API below the application server's address.</summary>
        public static Dictionary<ApiType, string> ApiUrlList = new Dictionary<ApiType, string>()
        {
            {ApiType.AccountMigration, "account_migration"},
            {ApiType.ActivityCheerInfo, "activity_cheer_info"},
            {ApiType.ActivityCheerSelectCamp, "activity_cheer_select_camp"},
            {ApiType.BackFlowActivity, "back_flow_activity"},
            {ApiType.BirthUpdate, "birth_update"},
            {ApiType.CompetitionBannerList, "competition_banner_list"},
            {ApiType.CompetitionSchedule, "competition_schedule"},
            {ApiType.CompetitonResult, "competiton_result"},
            {ApiType.ConsumeReward, "consume_reward"},
            {ApiType.ConsumeRewardReceive, "consume_reward_receive"},
            {ApiType.DataTransaction, "data_transaction"},
            {ApiType.ExchangeBuy, "exchange_buy"},
            {ApiType.ExchangeInfo, "exchange_info"},
            {ApiType.FriendChatSkin, "friend_chat_skin"},
            {ApiType.FriendMsgInfo, "friend_msg_info"},
            {ApiType.FriendRecruitAcceptHandle, "friend_recruit_accept_handle"},
            {ApiType.FriendRecruitActivity, "friend_recruit_activity"},
            {ApiType.FriendRecruitBuyGift, "friend_recruit_buy_gift"},
            {ApiType.FriendRecruitGift, "friend_recruit_gift"},
            {ApiType.FriendRecruitInviteHandle, "friend_recruit_invite_handle"},
            {ApiType.FriendRecruitMissionHandle, "friend_recruit_mission_handle"},
            {ApiType.FriendRecruitRefuseHandle, "friend_recruit_refuse_handle"},
            {ApiType.FriendSendMsg, "friend_send_msg"},
            {ApiType.FriendStampList, "friend_stamp_list"},
            {ApiType.GMGetToken, "gm_get_token"},
            {ApiType.GMMsgRead, "gm_msg_read"},
            {ApiType.GMOpenMissionFinish, "gm_open_mission_finish"},
            {ApiType.GameStartCheck, "game_start_check"},
            {ApiType.GetFacebookNonce, "get_facebook_nonce"},
            {ApiType.GetGameDataBySocialAccount, "get_game_data_by_social_account"},
            {ApiType.GetGameDataByTransitionCode, "get_game_data_by_transition_code"},
            {ApiType.GetTransitionCode, "get_transition_code"},
            {ApiType.GiftCode, "gift_code"},
            {ApiType.LocationPlayerInfoTask, "location_player_info_task"},
            {ApiType.LocationTokenTask, "location_token_task"},
            {ApiType.MonthCardInfo, "month_card_info"},
            {ApiType.MonthCardRecieve, "month_card_recieve"},
            {ApiType.NtAasKeepLive, "nt_aas_keep_live"},
            {ApiType.NtFreshmanTask, "nt_freshman_task"},
            {ApiType.NtNewerGuide, "nt_newer_guide"},
            {ApiType.NtShareMissionTask, "nt_share_mission_task"},
            {ApiType.NtTutorialTask, "nt_tutorial_task"},
            {ApiType.OCFastCompetitionCreateRoom, "oc_fast_competition_create_room"},
            {ApiType.OCFastCompetitionDanmaku, "oc_fast_competition_danmaku"},
            {ApiType.OCFastCompetitionDelete, "oc_fast_competition_delete"},
            {ApiType.OCFastCompetitionEnterRoom, "oc_fast_competition_enter_room"},
            {ApiType.OCFastCompetitionInvite, "oc_fast_competition_invite"},
            {ApiType.OCFastCompetitionInviteList, "oc_fast_competition_invite_list"},
            {ApiType.OCFastCompetitionLeaveRoom, "oc_fast_competition_leave_room"},
            {ApiType.OCFastCompetitionRandomMatch, "oc_fast_competition_random_match"},
            {ApiType.OCFastCompetitionRecieveInvite, "oc_fast_competition_recieve_invite"},
            {ApiType.OCFastCompetitionRefuseReturn, "oc_fast_competition_refuse_return"},
            {ApiType.OCFastCompetitionReplace, "oc_fast_competition_replace"},
            {ApiType.OCFastCompetitionReplayDetail, "oc_fast_competition_replay_detail"},
            {ApiType.OCFastCompetitionRoomInfo, "oc_fast_competition_room_info"},
            {ApiType.OCFastCompetitionRoomList, "oc_fast_competition_room_list"},
            {ApiType.OfflineSignupInfo, "offline_signup_info"},
            {ApiType.PaymentCancel, "payment_cancel"},
            {ApiType.PaymentFinish, "payment_finish"},
            {ApiType.PaymentItemList, "payment_item_list"},
            {ApiType.PaymentPCFinish, "payment_pc_finish"},
            {ApiType.PaymentPCItemList, "payment_pc_item_list"},
            {ApiType.PaymentPCStart, "payment_pc_start"},
            {ApiType.PaymentSendLog, "payment_send_log"},
            {ApiType.PaymentStart, "payment_start"},
            {ApiType.PhoneBinding, "phone_binding"},
            {ApiType.PhoneBindingQuery, "phone_binding_query"},
            {ApiType.PhoneUnbinding, "phone_unbinding"},
            {ApiType.PhoneValidateCode, "phone_validate_code"},
            {ApiType.PreSignUpCheck, "pre_sign_up_check"},
            {ApiType.PurchaseActivityReceive, "purchase_activity_receive"},
            {ApiType.PurchaseReward, "purchase_reward"},
            {ApiType.PushOpen, "push_open"},
            {ApiType.RealNameVerify, "real_name_verify"},
            {ApiType.SDKConfirmReceipt, "sdk_confirm_receipt"},
            {ApiType.SDKSignUp, "sdk_sign_up"},
            {ApiType.ServerList, "server_list"},
            {ApiType.SignUp, "sign_up"},
            {ApiType.Subscribe, "subscribe"},
            {ApiType.TransitionCodeMigration, "transition_code_migration"},
        };

        /// <summary>
        /// result_code of data_headers. OK is the only success; the others are the codes the
        /// network layer itself handles before a task's own error callback.
        /// </summary>
        public enum ApiResultCode
        {
            /// <summary>
            /// OK is 1, not 0, so a default-initialised ApiResultCode, whose value is 0, never
            /// reads as success.
            /// </summary>
            OK = 1,
            /// <summary>
            /// The hundreds digit groups the codes: 101 to 104 are version and maintenance codes,
            /// and 201 to 203 are session and block codes.
            /// </summary>
            APP_VERSION_UP = 101,
            RESOURCE_VERSION_UP = 102,
            ALL_MAINTENANCE = 103,
            EACH_FUNCTION_MAINTENANCE = 104,
            SESSION_ERROR = 201,
            ACCOUNT_BLOCK = 202,
            OVERSEAS_IP_BLOCK = 203,
            /// <summary>
            /// At 99202 this value sits far outside both blocks. It ends in 202 like ACCOUNT_BLOCK,
            /// but the two are distinct values, so a switch handles each separately.
            /// </summary>
            CHANGE_BANSHU_SESSION = 99202,
        }

        /// <summary>Same values as ApiResultCode, under the names the game's tasks use.</summary>
        public enum ResultCode
        {
            /// <summary>
            /// Defined through ApiResultCode.OK, so both enums get the value 1 from one definition,
            /// and (ResultCode)ApiResultCode.OK equals this member.
            /// </summary>
            DataManager_Result_Success = ApiResultCode.OK,
        }

        /// <summary>What Parse returns on success.</summary>
        public static class ParseResult
        {
            /// <summary>
            /// An int constant rather than an enum member, so it compares with an int result
            /// without a cast. Its value is 1, taken from ApiResultCode.OK at compile time.
            /// </summary>
            public const int Success = (int)ApiResultCode.OK;
        }

        /// <summary>social_account_type values of a linked account.</summary>
        public enum ACCOUNT_TYPE
        {
            /// <summary>
            /// The values are explicit and have gaps: 4 and 5 have no name. A number read from the
            /// server can therefore be cast to this enum without matching any member, and
            /// Enum.IsDefined tells the two cases apart.
            /// </summary>
            GOOGLE_PLAY = 1,
            GAME_CENTER = 2,
            FACEBOOK = 3,
            APPLE_ID = 6,
        }

        /// <summary>"ret" of the login queue.</summary>
        public enum LoginQueueReturnCode
        {
            /// <summary>
            /// Ok is 0 here, unlike ApiResultCode.OK, which is 1, so a login queue ret and a
            /// result_code cannot be compared with each other.
            /// </summary>
            Ok = 0,
            Waiting = 1,
            NoWaiting = 2,
            NoNeedWaiting = 3,
            /// <summary>
            /// StatControlError at 4 is the highest named value; a ret outside 0 to 4 has no
            /// member.
            /// </summary>
            StatControlError = 4,
        }
    }
}
