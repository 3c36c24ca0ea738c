/*
 * Signs the player in to the game server with SDK login data and applies the reply to client
 * state. SetParameter maps a positional string list, native plugin probes and a checksum into
 * SDKSignUpTaskParam, and Url joins the application server address with the sign-up path. Parse
 * goes on only after a base result of 1 and a matching udid, and then derives an auth code. On
 * code 200 it stores the viewer id, account name, payment and service URLs, feature flags and
 * real-name data, then starts the dependent SDK managers; other codes only reach log calls.
 */
using Cute;
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UniSDK.Dctool;
using BrivoRix;
using BrivoRix.Unity3d;
using TelreVan;

namespace Wizard
{
	public class SDKSignUpTask :NetworkTask
	{

		public class SDKSignUpTaskParam:BaseParam{
			public string login_channel = "";
			public string app_channel = "";
			public string platform = "";
			public string uid = "";
			public string udid = "";
			public string sdk_version = "";
			public string deviceid = "";
			public string sessionid = "";
			public string os_name = "";
			public string isp = "";
			public string network = "";
			public string mac_addr = "";
			public string device_height = "";
			public string device_width = "";
			public string device_model = "";
			public string root = "";
			public string app_ver = "";
			public string os_ver = "";
			public string regid = "";
			public string debug_flag = "";
			/// <summary>
			/// The imei value is read from the plugin whenever a parameter object is built, before
			/// SetParameter fills the other fields.
			/// </summary>
			public string imei = NtCustomPlugin.GetIEMI();
			public string client_md5 = "";
			public string timestamp = "";
			public string yh_sdk_channel = "";
			public string yh_sdk_uid = "";
			public string run_time_platform="";
			public string redirect_uri = "";
			public string userid = "";
			public string cpid = "";
			public string check_sum = "";
			public string sl_md5 = "";
			public string saddr = "";
			public string engine_ver = "";
			public int imitator;
			public string location;
			public string realname = "";
			public string sauth_json = "";
			public string extra_data;
			/// <summary>
			/// Stays null unless entries 23 and 24 of the input list are both non-empty, so the
			/// request otherwise carries no viewer id and password pair.
			/// </summary>
			public Dictionary<string, string> transaction;
		}

		/// <summary>
		/// The auth code Parse treats as a successful login; debug logins are forced to it.
		/// </summary>
		public const int SAUTH_CODE_OK = 200;

		/// <summary>
		/// Values of debug_flag that bypass the server's auth code and keep the account name whole.
		/// </summary>
		public const int DEBUG_LOGIN_BY_VIEWID = 1;
		public const int DEBUG_LOGIN_BY_UDID = 2;

		private CuteNetworkDefine.ApiType apiType=Cute.CuteNetworkDefine.ApiType.SDKSignUp;

		public SDKSignUpTask()
		{
			// Registers six result codes, 98203 to 98208, through AddSkipCuteCheckResultCode when
			// the task is built, before any request is made.
			this.AddSkipCuteCheckResultCode(98205);
			this.AddSkipCuteCheckResultCode(98203);
			this.AddSkipCuteCheckResultCode(98204);
			this.AddSkipCuteCheckResultCode(98207);
			this.AddSkipCuteCheckResultCode(98206);
			this.AddSkipCuteCheckResultCode(98208);
		}
		
		/// <summary>
		/// The list is positional: indices 0 to 26 are always read, so fewer than 27 entries throws
		/// ArgumentOutOfRangeException; indices 27 and 28 are read only under the channel checks
		/// below.
		/// </summary>
		public void SetParameter(List<string> parmArray)
		{
			SDKSignUpTaskParam param = new SDKSignUpTaskParam();

			param.login_channel = parmArray[0];
			param.app_channel = parmArray[1];
			param.platform = parmArray[2];
			param.uid = parmArray[3];
			param.udid = parmArray[4];
			param.sdk_version = parmArray[5];
			param.deviceid = parmArray[6];
			param.sessionid = parmArray[7];
			param.os_name = parmArray[8];
			param.isp = parmArray[9];
			param.network = parmArray[10];
			param.mac_addr = parmArray[11];
			param.device_height = parmArray[12];
			param.device_width = parmArray[13];
			param.device_model = parmArray[14];
			param.root = parmArray[15];
			param.app_ver = parmArray[16];
			param.os_ver = parmArray[17];
			param.debug_flag = parmArray[18];			// 使用unisdk中debug的flag，测试环境是1，外网时都是0，启用时为1

			param.timestamp = parmArray[19];
			param.extra_data = parmArray[20];		
			param.redirect_uri = parmArray[21];			
			// Location and the emulator flag come from the native plugin, not from the list;
			// imitator is 1 on an emulator and 0 otherwise.
			param.location = NtCustomPlugin.GetLocation();
			
			param.imitator = NtCustomPlugin.IsImitator() ? 1 : 0;
			param.userid = parmArray[22];
			// Both the viewer id and the password must be non-empty; if either is missing,
			// transaction stays null.
			if (!string.IsNullOrEmpty(parmArray[23]) && !string.IsNullOrEmpty(parmArray[24]))
			{
				param.transaction = new Dictionary<string, string>();
				param.transaction.Add("viewer_id", parmArray[23]);
				param.transaction.Add("passwd", parmArray[24]);
			}
			param.realname = parmArray[25];
			param.sauth_json = parmArray[26];
			// This branch needs at least 29 entries, because index 28 is read whenever Count
			// exceeds 27 and the channel matches.
			if(parmArray.Count > 27 && UnisdkMgr.GetInstance().App_channel.Contains("yykj"))
			{
				param.yh_sdk_channel = parmArray[27];
				param.yh_sdk_uid = parmArray[28];
			}

			// Any runtime other than Android and iOS, the editor included, reports "win".
			if (Application.platform == RuntimePlatform.Android) {
				param.run_time_platform = "ad";
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				param.run_time_platform = "ios";
			} else {
				param.run_time_platform = "win";
			}

			// Two channel checks can set cpid. The later one runs second, so when its marker
			// matches and the list has a 28th entry, that entry replaces the fixed value set here.
			if(UnisdkMgr.GetInstance().App_channel.Contains("coolpad_sdk"))
			{
				param.cpid = "web_login";
			}

			if(UnisdkMgr.GetInstance().App_channel.Contains("toutiao_sdk") || UnisdkMgr.GetInstance().App_channel.Contains("bilibili_sdk"))
			{
				if(parmArray.Count > 27)
				{
					param.cpid = parmArray[27];
				}
			}

			param.check_sum = "";
			try{
				// The checksum covers uid, MAC address and app version in that order, wrapped
				// between two fixed strings.
				string content = "CHECKSUM_SALT_PREFIX"+param.uid + param.mac_addr + param.app_ver + "CHECKSUM_SALT_SUFFIX";
		
				// If hashing throws, the catch clears check_sum, and sl_md5 and saddr keep their
				// empty defaults because they are assigned after the hash inside the same try.
				param.check_sum = Utility.CreateHash(content).ToString();
				// These carry the hash and URL of the last server list that ServerListTask
				// downloaded, so the request names which list the client used.
				param.sl_md5 = SystemDefine.nt_serverlist_content_md5;
				param.saddr = SystemDefine.nt_serverlist_content_url;
			}
			catch 
			{
				param.check_sum = "";
			}

			param.engine_ver = Toolbox.DeviceManager.GetUnityVersion();
			
			Params = param;
		}

        public override string Url
        {
            get
            {
                // The two parts are joined with no separator, so the server URL must end where the
                // API path begins.
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

		/// <summary>
		/// Checks run in order: the base result, then the udid echo, then the auth code. Each
		/// failure returns early or only logs, and the method always returns the base result
		/// unchanged.
		/// </summary>
		protected override int  Parse ()
		{
			Log( "SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
			int result = base.Parse();
			
			if (result != 1)
				return result;

			JsonData headers = ResponseData["data_headers"];
			int viewerId = headers["viewer_id"].ToInt();
			int shortUdid = headers["short_udid"].ToInt();
			string udid = headers["udid"].ToString();
			// A reply for another udid returns the base result, possibly 1, without applying any
			// login state.
			if(Certification.Udid != udid)
			{
				Log("udid不一致");
				return result;
			}

			JsonData data = ResponseData["data"];
			int sauth_code;

			// int.Parse throws on a non-numeric flag, so debug_flag must hold digits even in
			// normal logins.
			int debugFlag = int.Parse(((SDKSignUpTaskParam)Params).debug_flag);
			// Flags 1 and 2 skip the server's sauth_code and treat the login as successful.
			if (DEBUG_LOGIN_BY_VIEWID == debugFlag || DEBUG_LOGIN_BY_UDID == debugFlag)
			{
				sauth_code = SAUTH_CODE_OK;
			}
			else
			{
				sauth_code = (int)data["sauth_code"];
			}

			// Codes above 400 only log, with 401, 501 and 502 named; 400 and -1 fall to the else
			// branch because they are not above 400.
			if(sauth_code > 400)
			{
				switch(sauth_code)
				{
				case 401:
					Log("validateAccessTokenUsingOauthCodeGAS code 401: auth fail");
					break;
				case 501:
					Log("validateAccessTokenUsingOauthCodeGAS code 501: internal error");
					break;
				case 502:
					Log("validateAccessTokenUsingOauthCodeGAS code 502: external system error");
					break;
				default:
					break;
				}
			}
			else
			{
				// Only 200 applies the login; every other code up to 400 ends in the switch at the
				// end.
				if (SAUTH_CODE_OK == sauth_code)
				{
					Log("jfLogin OK!");
					UnisdkMgr.isLogin = true;
					Certification.ViewerId = viewerId;
					Certification.ShortUdid = shortUdid;
					PlayerSaveDataBindViewID_NT.SaveViewId_CN = Certification.ViewerId;
					// kept, as a sign-up keeps it: the title's next start knows the player (and keeps its battle's record)
					Certification.SetKeyChainViewerId(Certification.ViewerId.ToString());
					UnisdkMgr.GetInstance().Aid = data["aid"].ToString();
					Log("aid" + UnisdkMgr.GetInstance().Aid);
					SdkU3d.setPropInt("USERINFO_AID", (int)data["aid"]);
					String username = (String)data["username"];
					// For this channel, when a non-empty stored account name differs from the new
					// one, downloads stop and the software reset runs before the new name is
					// saved.
					if(UnisdkMgr.GetInstance().App_channel.Contains("coolpad_sdk") 
					   && !string.IsNullOrEmpty(UnisdkMgr.GetInstance().Username) 
					   && !username.Equals(UnisdkMgr.GetInstance().Username) ) 
					{
						//清空保存版本信息
						TelreVanMgr.GetInstance().StopDownload();
						SoftwareReset.exec(null);
					}
					UnisdkMgr.GetInstance().Username = username;
					// Debug logins keep the name whole. Otherwise the part before the last '@' is
					// the UID, so "name@a@b" gives "name@a"; the name needs at least one '@' here,
					// since LastIndexOf returns -1 without one and Substring then throws.
					if (DEBUG_LOGIN_BY_VIEWID == debugFlag || DEBUG_LOGIN_BY_UDID == debugFlag)
					{
						Log("uid=" + username);
						SdkU3d.setPropStr("UID", username);
					}
					else
					{
						Log("uid=" + username.Substring(0, username.LastIndexOf("@")));
						SdkU3d.setPropStr("UID", username.Substring(0, username.LastIndexOf("@")));
					}

					String charge_url = (String)data["charge_url"];
					ConstProp.UNISDK_JF_GAS3_URL = charge_url;
					// The order endpoints are built by appending fixed names, so charge_url must
					// end with its own separator; a base "X/" gives "X/create_order".
					ConstProp.UNISDK_CREATEORDER_URL_DATA = charge_url + "create_order";
					ConstProp.UNISDK_QUERYORDER_URL_DATA = charge_url + "query_order";
					ConstProp.UNISDK_QUERY_PRODUCT_URL = charge_url + "query_product";
					SdkU3d.setPropStr("UNISDK_JF_GAS3_URL", ConstProp.UNISDK_JF_GAS3_URL);
					// The charge base is also written to local save data, so it is kept beyond
					// this session.
					Toolbox.SavedataManager.SetString("UNISDK_JF_GAS3_URL", ConstProp.UNISDK_JF_GAS3_URL);

					String gid = data["gid"].ToString(); //net game id
					UnisdkMgr.GetInstance().ServerId = gid;
					// int.Parse throws if gid is not numeric; ServerId keeps the string form.
					SdkU3d.setPropInt("USERINFO_HOSTID", int.Parse(gid));

					String stgid = viewerId.ToString(); //just game id
					// The viewer id from the reply headers is reported as the user id, separate
					// from the gid host id.
					SdkU3d.setPropStr("USERINFO_UID", stgid);

					//                getOrderUrl
					ConstProp.CHECK_ORDER_URL = data["get_orderId_url"].ToString();
					//                console env secret key
					ConstProp.EnvSecretKey = data["env_secret_key"].ToString();
					//				console GMTokenUrl
					ConstProp.GMSDKTokenUrl = data["gm_token_url"].ToString();

					//[JIRA] D4GFAND-1152 和华为发排队的问题
					if(data.Keys.Contains("queue_url"))
					{
						// Each optional URL is stored only when its key is present, so an absent
						// key leaves the value already held unchanged.
						CustomPreference.SetLoginQueueUrl(data["queue_url"].ToString());
					}

					//达白客url
					if(data.Keys.Contains("dabaike_url"))
					{
						CustomPreference.SetDaBaiKeUrl(data["dabaike_url"].ToString());
					}

					//公告url
					if(data.Keys.Contains("announcement_url"))
					{
						CustomPreference.SetAnnouncementUrl(data["announcement_url"].ToString());
					}

					//读取开关时间段配置
					long channelSwitchFlag = data["channel_switch"].ToLong();
					// The server flag is pushed before the flag check that follows reads flag
					// state.
					GameMgr.GetIns().GetOpenFlagMgrIns().UpdateServerFlag(channelSwitchFlag);
					//服务器开关会控制以下开关
					if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.BLACK_TECHNOLOGY_FLAG))
					{
						// With the flag on, resource_flag 0 makes IsBanshuFlag true and any other
						// value false; with the flag off it is always true.
						Certification.IsBanshuFlag = (headers["resource_flag"].ToInt() == 0 ? true : false);
					}
					else
					{
						Certification.IsBanshuFlag = true;//默认反和谐
					}
					
					//fake_pay
					int fakePay = (int)data["fake_pay"];
					Log("fake_pay"+fakePay);
					// fake_pay 0 means real payment, and any other value marks payments as not
					// real.
					UnisdkMgr.GetInstance().IsRealPay = (fakePay == 0 ? true : false);

					if(data.Keys.Contains("realname_status"))
					{
						// Only status 1 counts as registered; without the key the previous setting
						// stays.
						int realNameStatus = data["realname_status"].ToInt();
						UnisdkMgr.GetInstance().IsRealNameRegist = (realNameStatus == 1 ? true : false);
					}

					if(UnisdkMgr.GetInstance().App_channel.Contains("coolpad_sdk"))
					{
						// Session values are passed to the SDK only for this channel and only when
						// their keys exist.
						if(data.Keys.Contains("access_token") && data["access_token"] != null)
						{
							SdkU3d.setPropStr("SESSION", data["access_token"].ToString());	
						}
						if(data.Keys.Contains("expires_in") && data["access_token"] != null)
						{
							SdkU3d.setPropStr("TIMESTAMP", data["expires_in"].ToString());	
						}	
						if(data.Keys.Contains("refresh_token") && data["access_token"] != null)
						{
							SdkU3d.setPropStr("REFRESH_TOKEN", data["refresh_token"].ToString());	
						}	
					}
					//				note:  call after setting user info ,because the user info will be used in getInstance() call
					UnisdkMgr.GetInstance().InitGAS3();

					//登陆结束，报告信息
					SdkU3d.ntGameLoginSuccess();


					EnvSDK.instance.Init(!SystemDefine.isOverSea());
					

					// GMSDK is reset before its options are set and InitSDK runs, so each sign-up
					// reinitializes it with the float window hidden.
					GMSDK.instance.Reset();
					GMSDK.instance.SetShowFloatWindowWhenInit(false);
					GMSDK.instance.SetFloatButtonVisibleIOS(false);
					GMSDK.instance.InitSDK();
					NgPushMgr.instance.Init();

					//直播地址
					if(data.Keys.Contains("live_video_url") )
					{
						ConstProp.LIVE_URL = data["live_video_url"].ToString();
					}

					//SDK DC SEND
					NtDRPF.SendProcessInfoListLog();

					//AAS
					NtAas.NtAasInfo aasInfo;
					// update_guide decides whether AAS info exists at all; without it AASInfo is
					// set to null, dropping info from an earlier sign-up.
					if (data.Keys.Contains ("update_guide")) {
						aasInfo = new NtAas.NtAasInfo ();
			
						aasInfo.need_realname = data ["need_realname"].ToBoolean ();

						aasInfo.update_guide = data ["update_guide"].ToInt ();

						// servertime is taken from the headers, not from data.
						aasInfo.servertime = headers["servertime"].ToLong();
				
						NtAas.NtAasManager.GetInstance ().AASInfo = aasInfo;
					} else {
						NtAas.NtAasManager.GetInstance ().AASInfo = null;
					}

					if(data.Keys.Contains("role_enter_msg"))   //[JIRA] D4GFAND-1411
					{
						// The role message is merged into the AAS info set above, or into a new
						// object when there is none, so it is stored even without update_guide.
						NtAas.NtAasInfo roleEnterMsgAasInfo = NtAas.NtAasManager.GetInstance().AASInfo;
						if(roleEnterMsgAasInfo == null)
						{
							roleEnterMsgAasInfo = new NtAas.NtAasInfo();
						}
						roleEnterMsgAasInfo.role_enter_msg = NtAas.NtAasInfo.getData(data, "role_enter_msg").ToString();

						NtAas.NtAasManager.GetInstance().AASInfo = roleEnterMsgAasInfo;
					}
				}
				else
				{
					switch(sauth_code)
					{
					case -1:
						Log("validateAccessTokenUsingOauthCodeGAS :parse code error");
						break;
					case 400:
						// The subcode is read from the top level of the response, not from data; 0
						// and 1 are named, and any other value is logged as a bad game id.
						int subCode = (int)ResponseData["subcode"];
						switch(subCode)
						{
						case 0:
							Log("validateAccessTokenUsingOauthCodeGAS code 400: unknown cmd");
							break;
						case 1:
							Log("validateAccessTokenUsingOauthCodeGAS code 400: invalid param");	
							break;
						default:
							Log("validateAccessTokenUsingOauthCodeGAS code 400: bad gameid");	
							break;
						}
						break;					
					default:
						break;
					}
				}

			}

			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
