/*
 * Only names the endpoint URL for the token request; all response handling is inherited unchanged.
 */
using Cute;

namespace Wizard
{
	public class GMSDKTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.GMGetToken;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }
	}
}
