/*
 * Fetches the gathering ranking and turns each entry of data.ranking into a RankingUserInfo
 * holding the user, rank and score.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	public class GatheringRankingTask : BaseTask
	{
		public class RankingUserInfo
		{
			public GatheringUserInfo gatheringUserInfo { get; private set; }

			public int Order { get; private set; }

			public int WinCount { get; private set; }

			/// <summary>
			/// The JSON rank becomes Order and score becomes WinCount. RankingList keeps the order
			/// of the response array, not the order given by Order.
			/// </summary>
			public RankingUserInfo(JsonData data)
			{
				gatheringUserInfo = new GatheringUserInfo(data["user"]);
				Order = data["rank"].ToInt();
				WinCount = data["score"].ToInt();
			}
		}

		public List<RankingUserInfo> RankingList { get; private set; }

		public GatheringRankingTask()
		{
			type = ApiType.Type.GatheringRanking;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			JsonData jsonData = base.ResponseData["data"]["ranking"];
			RankingList = new List<RankingUserInfo>();
			for (int i = 0; i < jsonData.Count; i++)
			{
				RankingUserInfo item = new RankingUserInfo(jsonData[i]);
				RankingList.Add(item);
			}
			return result;
		}
	}
}
