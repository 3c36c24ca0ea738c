/*
 * Serves as the base for the log tasks. Each subclass shown sets its own type and sends a param
 * derived from NtLogTaskParam. That constructor collects the device model, OS name and version,
 * device identifiers, app version and channel, network state, location and SDK version. Parse only
 * returns the base result.
 */
using UnityEngine;
using Cute;
using LitJson;
using BrivoRix.Unity3d;

namespace Wizard
{
	public class NtLogTask : BaseTask
	{
		public NtLogTask()
		{
			// Each subclass overwrites this type in its own constructor.
			type = ApiType.Type.PaymentDummy;
		}

		protected override int Parse()
		{
			int result_code = base.Parse ();
			return result_code;
		}

		public class NtLogTaskParam : BaseParam
		{
			public string device_model;
			public string sdk_ver;
			public string os_name;
			public string os_ver;
			public string mac_addr;
			public string udid;
			public string app_channel;
			public string app_ver;
			public string network;
			public string imei;
			public string location;

			public NtLogTaskParam()
			{
				var manager = Cute.Toolbox.DeviceManager;
				device_model = manager.GetModelName ();
				os_name = NtCustomPlugin.GetOSName ();
				mac_addr = manager.GetDeviceUniqueIdentifier ();
				udid = SdkU3d.getUdid();
				app_ver = manager.GetAppVersionName ();
				network = manager.GetNetworkState ();
				os_ver = NtCustomPlugin.GetOSVersion ();;
				app_channel = SdkU3d.getAppChannel ();
                imei = NtCustomPlugin.GetIEMI();
                location = NtCustomPlugin.GetLocation ();
				// getSDKVersion is given the channel from getChannel, which is a separate call
				// from the getAppChannel read above.
				sdk_ver = SdkU3d.getSDKVersion(SdkU3d.getChannel ());
			}
		}
	}
}
