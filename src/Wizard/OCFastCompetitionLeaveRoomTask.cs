/*
 * Tells the server the player is leaving the current competition room. It sends no parameters and
 * changes no manager state, so any local cleanup happens elsewhere.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionLeaveRoomTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionLeaveRoom;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


		protected override int Parse()
		{
			var result = base.Parse();
			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
