/*
 * Applies the seating returned by random matchmaking to OCFastCompetitionManager. member_list
 * holds one viewer ID per seat in seat order. Each filled slot is placed into its 1-based seat,
 * and each empty slot clears that seat.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionRandomMatchTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionRandomMatch;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var manager = OCFastCompetitionManager.GetInstance();
			var data = ResponseData["data"];
			var memberList = data["member_list"];

			for(int i = 0; i < memberList.Count; ++i)
			{
				int viewerID = memberList[i].ToInt();
				// Array index to 1-based seat: index 0 is seat 1.
				int seatID = i + 1;
				// A viewer ID of 0 or less marks an empty seat. For example, [101, 0, 205] seats
				// 101 at seat 1, clears seat 2 and seats 205 at seat 3.
				if (viewerID > 0)
				{
					var competitor = manager.GetCompetitor(viewerID);
					competitor.SeatID = seatID;
					manager.AddCompetitor(seatID, competitor);
				}
				else
				{
					manager.RemoveCompetitor(seatID, false);
				}
			}

			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
