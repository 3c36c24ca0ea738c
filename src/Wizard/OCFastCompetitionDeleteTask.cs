/*
 * Removes a competitor from a competition room seat. Callers use 1-based seat IDs, while the
 * server uses 0-based positions. The value is converted on the way out and on the way back. After
 * a successful reply, the manager drops the seat the server confirmed, which can differ from the
 * one requested.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionDeleteTask : Cute.NetworkTask
	{
		public class OCFastCompetitionDeleteTaskParam : Wizard.BaseParam
		{
			public int position;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionDelete;

		public void SetParameter(int seatID)
		{
			var param = new OCFastCompetitionDeleteTaskParam();
			// Converts to the server's 0-based position: seat 3 is sent as position 2, and seat 1
			// as 0.
			param.position = seatID - 1 ;
			this.Params = param;
		}

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var data = ResponseData["data"];
			// The returned position is 0-based, and 1 is added back before it is passed to
			// the manager.
			int position = data["position"].ToInt() + 1;
			// Passes true, while OCFastCompetitionRandomMatchTask calls the same method with
			// false.
			OCFastCompetitionManager.GetInstance().RemoveCompetitor(position, true);

			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
