/*
 * Builds analytics event records and hands them to the SDK as JSON strings. Each public method
 * starts from the shared base record made by GetDefaultDRPF and adds its own fields. Most of those
 * fields are read from UnisdkMgr or PlayerStaticData at call time. The record is then serialized
 * with MiniJSON and passed to SdkU3d.DRPF. Update, Load and Tutorial also measure durations: a
 * call with status 0 stores a start timestamp in a static field, and later calls subtract it. The
 * Load, SendCacheDeleteLog and SendHttpDNSLog methods can return without sending anything.
 */
using UnityEngine;
using BrivoRix.Unity3d;
using System.Collections.Generic;
using System;
using Cute;
using Wizard;

namespace BrivoRix
{
    public static class NtDRPF
    {
        public static void Init()
        {

        }

        /// <summary>
        /// Start timestamps shared across calls of Update, Load and Tutorial respectively. They
        /// live only in memory and stay 0 until a status-0 call sets them.
        /// </summary>
        private static long Update_Begin_Time = 0;
        private static long Load_Begin_Time = 0;
        private static long Toturial_Begin_Time = 0;

        /// <summary>
        /// Creates a new dictionary on each call holding the fields every event carries, with the
        /// event name under "type". Callers add or overwrite keys before serializing.
        /// </summary>
        private static Dictionary<string, object> GetDefaultDRPF(string type)
        {
            Dictionary<string, object> drpfDic = new Dictionary<string, object>();
            drpfDic["project"] = "YOUR_PROJECT_ID";
            drpfDic["source"] = "zenvalor_p1";
            drpfDic["type"] = type;
            drpfDic["udid"] = SdkU3d.getUdid();
            drpfDic["app_ver"] = Cute.Toolbox.DeviceManager.GetAppVersionName();
            drpfDic["engine_ver"] = Cute.Toolbox.DeviceManager.GetUnityVersion();
            return drpfDic;
        }

        public static void Activation()
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("Activation");
            drpfDic["active_time"] = Cute.TimeUtil.GetTimeStampFromDevice();


            // Only a return value of 0 writes the PlayerPrefs key. Any other result leaves the key
            // as it was.
            if (SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic)) == 0)
            {
                PlayerPrefs.SetInt("DRPF_Activation", 0);
            }
        }

        public static void LoginUI()
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("LoginUI");
            drpfDic["reach_login_time"] = Cute.TimeUtil.GetTimeStampFromDevice();
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        public static void Identification()
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("Identification");
            drpfDic["reach_login_time"] = Cute.TimeUtil.GetTimeStampFromDevice();
            drpfDic["account_id"] = UnisdkMgr.GetInstance().Username;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        public static void SendProcessInfoListLog()
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendProcessInfoListLog");
            drpfDic["account_id"] = UnisdkMgr.GetInstance().Username;
            drpfDic["bao_ti"] = Application.identifier;
            // The process list comes from NtCustomPlugin and is stored as returned, so its JSON
            // shape depends on what MiniJSON makes of that value.
            drpfDic["info"] = NtCustomPlugin.GetProcessInfoList();
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// Status 0 restarts the clock, and every status, 0 included, sends an event. For example,
        /// status 0 at time 1000 sends use_time 0, and a later status 1 at time 1450 sends
        /// reach_update_time 1000 and use_time 450. If no status-0 call came first, the start is 0
        /// and use_time equals the raw timestamp.
        /// </summary>
        public static void Update(int update_status)
        {
            long value = Cute.TimeUtil.GetTimeStampFromDevice();
            if (update_status == 0)
            {
                Update_Begin_Time = value;
            }
            Dictionary<string, object> drpfDic = GetDefaultDRPF("Update");
            drpfDic["reach_update_time"] = Update_Begin_Time;
            drpfDic["update_status"] = update_status;
            drpfDic["update_time"] = value;
            drpfDic["use_time"] = value - Update_Begin_Time;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// Unlike Update, status 0 only records the start time and sends nothing. Any other status
        /// sends load_time_long measured from the most recent status-0 call.
        /// </summary>
        public static void Load(int load_status)
        {
            long value = Cute.TimeUtil.GetTimeStampFromDevice();
            if (load_status == 0)
            {
                Load_Begin_Time = value;
            }
            else
            {
                Dictionary<string, object> drpfDic = GetDefaultDRPF("Load");
                // This reads the clock a second time, so reach_game_time can be slightly later
                // than the value used for load_time_long.
                drpfDic["reach_game_time"] = Cute.TimeUtil.GetTimeStampFromDevice();
                drpfDic["account_id"] = UnisdkMgr.GetInstance().Username;
                drpfDic["old_accountid"] = UnisdkMgr.GetInstance().Old_Username;
                drpfDic["load_time_long"] = value - Load_Begin_Time;

                SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
            }
        }


        /// <summary>
        /// Uses the same start/elapsed scheme as Update: status 0 resets Toturial_Begin_Time, and
        /// every call sends. The status itself is reported as step_type.
        /// </summary>
        public static void Tutorial(string tutorial_id, string tutorial_name, int tutorial_status)
        {
            long value = Cute.TimeUtil.GetTimeStampFromDevice();
            if (tutorial_status == 0)
            {
                Toturial_Begin_Time = value;
            }
            Dictionary<string, object> drpfDic = GetDefaultDRPF("Tutorial");
            drpfDic["server"] = UnisdkMgr.GetInstance().ServerName;
            drpfDic["account_id"] = UnisdkMgr.GetInstance().Username;
            drpfDic["old_accountid"] = UnisdkMgr.GetInstance().Old_Username;
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            drpfDic["role_name"] = UnisdkMgr.GetInstance().RoleName;
            drpfDic["tutorial_id"] = tutorial_id;
            drpfDic["tutorial_name"] = tutorial_name;
            drpfDic["details"] = "";
            drpfDic["begin_time"] = Toturial_Begin_Time;
            // Both the begin and end levels read the current RoleLevel at send time, so the two
            // fields always hold the same value.
            drpfDic["begin_role_level"] = UnisdkMgr.GetInstance().RoleLevel;
            drpfDic["end_role_level"] = UnisdkMgr.GetInstance().RoleLevel;
            drpfDic["vip_level"] = UnisdkMgr.GetInstance().Vip;
            drpfDic["use_time"] = value - Toturial_Begin_Time;
            drpfDic["step_type"] = tutorial_status;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        //use deck_long_code
        public static void UseDeckLongCode(string deck_long_code)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("UseDeckLongCode");
            drpfDic["use_deck_long_code"] = deck_long_code;
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            // The career and card list are taken from the decoded code rather than from the
            // caller. The raw code string is sent alongside them.
            DeckBuilder.GetDeckDataFromCode code = Zenvalor.NtDeckLongCode.ConvToCardList(deck_long_code);
            drpfDic["career"] = code.clan_id;
            drpfDic["card_list"] = code.card_ids;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        public static void CreateDeckLongCode(string deck_long_code, Zenvalor.QRCodeMgr.QRLogType logType, int career, int[] ids)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("CreateDeckLongCode");
            drpfDic["create_deck_long_code"] = deck_long_code;
            // The enum value is sent as its member name, not its number.
            drpfDic["create_deck_long_code_type"] = logType.ToString();
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            drpfDic["career"] = career;
            drpfDic["card_list"] = ids;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// The only event method that returns the SDK's result to the caller. It reads the account
        /// through GetUserName() rather than the Username property.
        /// </summary>
        public static int OverseasIP(string email, string network, string message)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("OverseasIP");
            drpfDic["account_id"] = UnisdkMgr.GetInstance().GetUserName();
            drpfDic["email"] = email;
            drpfDic["network_name"] = network;
            drpfDic["message"] = message;
            return SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// Public switch. While it is true, SendCacheDeleteLog returns before building anything.
        /// </summary>
        public static bool notSendCacheDeleteLog = false;

        /// <summary>
        /// 发送资源被删除的情况到服务器
        /// </summary>
        public static void SendCacheDeleteLog(string msg)
        {
            if (notSendCacheDeleteLog)
                return;

            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendCacheDeleteLog");
            drpfDic["msg"] = msg;
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            // The memory figure is formatted to two decimals, so 123.456 is sent as "123.46".
            drpfDic["use_memory"] = Global.getUsedMemory().ToString("0.00");
            drpfDic["system_memory"] = Global.getSystemMemorySize();
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// 发送需要上传的快速登录的信息
        /// </summary>
        public static void SendOCFastLog(string msg)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendOCFastLog");
            drpfDic["msg"] = msg;
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// 发送对战数据日志
        /// </summary>
        public static void SendRoomBattleDataLog(int view_id, string start_time, int oppo_id, Dictionary<int, Dictionary<string, int>> roomBattleLog)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendRoomBattleDataLog");
            drpfDic["view_id"] = view_id;
            drpfDic["start_time"] = start_time;
            drpfDic["oppo_id"] = oppo_id;
            drpfDic["data"] = roomBattleLog;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        public static void SendReportLog(int view_id, int report_id,string reportType, string reportMsg, string report_name)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendReportLog");
            drpfDic["view_id"] = view_id;
            drpfDic["report_id"] = report_id;
            drpfDic["report_type"] = reportType;
            drpfDic["report"] = reportMsg;
            drpfDic["report_name"] = report_name;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        public static void TrySendDisconnectLog(int view_id, string disconnect_time)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("TrySendDisconnectLog");
            drpfDic["view_id"] = view_id;
            drpfDic["disconnect_time"] = disconnect_time;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

        /// <summary>
        /// 防沉迷被踢时向日志服务器发送消息
        /// </summary>
        public static void NtAAsLogoutMessage(string SceneType, long servertime, int reason)
        {
            // The event type is "fcm_log_out", not the method name, so this event is recorded
            // under that string.
            Dictionary<string, object> drpfDic = GetDefaultDRPF("fcm_log_out");
            drpfDic["view_id"] = PlayerStaticData.UserViewerID;
            drpfDic["SceneType"] = SceneType;
            drpfDic["servertime"] = servertime;
            drpfDic["reason"] = reason;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }

		//聊天屏蔽相关
		public static void SendShieldContent(int content_type, int shield_type, string content)
		{
			Dictionary<string, object> drpfDic = GetDefaultDRPF("SendShieldContent");
			drpfDic["view_id"] = PlayerStaticData.UserViewerID;
			drpfDic["content_type"] = content_type;
			drpfDic["shield_type"] = shield_type;
			drpfDic["content"] = content;
			SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
		}

        /// <summary>
        /// Holds the last log text that was actually sent, so consecutive identical calls are
        /// dropped. Only an immediate repeat is suppressed; A, B, A sends all three.
        /// </summary>
        private static string oldLog = "";
        public static void SendHttpDNSLog(string log)
        {
            if (oldLog.Equals(log))
                return;

            Dictionary<string, object> drpfDic = GetDefaultDRPF("SendHttpDNSLog");
            // device_name is added only when the device name is non-null. The name is fetched
            // twice.
            if (Cute.Toolbox.DeviceManager.GetDeviceName() != null)
                drpfDic["device_name"] = Cute.Toolbox.DeviceManager.GetDeviceName();
            drpfDic["view_id"] = PlayerStaticData.UserViewerID;
            drpfDic["log"] = log;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
            // This is updated only after the send call returns.
            oldLog = log;
        }

        public static void SendOCFastReSendSetupcompleteLog(string msg)
        {
            Dictionary<string, object> drpfDic = GetDefaultDRPF("OCFastReSendSetupcompleteLog");
            drpfDic["msg"] = msg;
            drpfDic["role_id"] = UnisdkMgr.GetInstance().RoleId;
            SdkU3d.DRPF(MiniJSON.Json.Serialize(drpfDic));
        }
    }
}
