/*
 * Posts a read notification for a message to the configured endpoint and only runs the base
 * response handling. No parameters are set here and no local state changes.
 */
using Cute;

namespace Wizard
{
	public class GMMsgReadTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.GMMsgRead;
		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			return result;
		}
	}
}
