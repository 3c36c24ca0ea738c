/*
 * Sends the login channel, the app channel, the platform and a short runtime platform tag. It then
 * applies the reply to client-wide settings: the channel switch flags, the information page URL,
 * whether login is allowed and the charge URL. The constructor skips all network checks for this
 * request. Settings that the reply omits keep their old values, except CanLogin, which falls back
 * to true.
 */
using UnityEngine;
using LitJson;
using Cute;
using BrivoRix.Unity3d;

namespace Wizard
{
	public class ChannelFunctionTask : BaseTask
	{
		public class ChannelFunctionParam : BaseParam
		{
			public string login_channel = "";
			public string app_channel = "";
			public string platform = "";
			public string run_time_platform = "";
		}

		public ChannelFunctionTask ()
		{
			type = ApiType.Type.ChannelFunction;
			SkipAllNetworkChecks();
		}

		public void SetParameter(
				string login_channel, 
				string app_channel,
				string platform)
		{
			ChannelFunctionParam param = new ChannelFunctionParam ();
			param.login_channel = login_channel;
			param.app_channel = app_channel;
			param.platform = platform;
			// Android maps to "ad", iPhone to "ios", and every other runtime, the editor included,
			// maps to "win".
			if (Application.platform == RuntimePlatform.Android) param.run_time_platform = "ad";
			else if (Application.platform == RuntimePlatform.IPhonePlayer) param.run_time_platform = "ios";
			else param.run_time_platform = "win";
			Params = param;
		}

		protected override int Parse ()
		{
			int result_code = base.Parse ();
			if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
				return result_code;
			
			var data = ResponseData ["data"];
            long channelFunctionFlagData = data["channel_switch"].ToLong();
            GameMgr.GetIns().GetOpenFlagMgrIns().UpdateServerFlag(channelFunctionFlagData);

            // The information URL is replaced only when the reply has the information_web key.
            if (data.Keys.Contains("information_web") && data.Count > 0)
            {
                CustomPreference.SetInformationUrl(data["information_web"].ToString());
            }

            if (data.Keys.Contains("login_limited"))
            {
                // A login_limited value of 0 sets CanLogin to true, and any other value sets it to
                // false. A reply without the key also allows login.
                NtTitleUIManager.CanLogin = (data["login_limited"].ToInt() == 0) ? true : false;
            }
            else
            {
                NtTitleUIManager.CanLogin = true;
            }

            if (data.Keys.Contains("charge_url"))
            {
                // The charge URL is written to three places: the static field, the SDK property
                // and saved data. All three therefore hold the latest value.
                ConstProp.UNISDK_JF_GAS3_URL = (string)data["charge_url"];
                SdkU3d.setPropStr("UNISDK_JF_GAS3_URL", ConstProp.UNISDK_JF_GAS3_URL);
                Cute.Toolbox.SavedataManager.SetString("UNISDK_JF_GAS3_URL", ConstProp.UNISDK_JF_GAS3_URL);
            }
            return result_code;
		}
    }
}
