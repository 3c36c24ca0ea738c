/*
 * Fetches the monthly card status and stores it in a static MonthCardInfo shared by all code that
 * reads it. Each successful Parse replaces that object with a new one built from the response
 * data, and a failed result leaves the previous one in place.
 */
using UnityEngine;
using Cute;
using LitJson;

namespace Wizard
{
	public class MonthCardInfoTask : NetworkTask
	{
		public class MonthCardInfo
		{
			public int gift_crystal;

			public int gift_ether;

			public int reward_days;

			public int left_days;

			public int crystal_per_day;

			public int gold_per_day;

			public int ether_per_day;

			public string goods_id;

			public bool recieved;

            public int glow_chip_per_day;
        }

		/// <summary>
		/// Static, so the last parsed status outlives the task; it stays null until the first
		/// successful Parse.
		/// </summary>
		public static MonthCardInfo monthCardInfo;

		private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.MonthCardInfo;

		public override string Url
		{
			get
			{
				return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
			}
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			JsonData jsonData = ResponseData["data"];
			monthCardInfo = new MonthCardInfo();
			// Values go through their string form and int.Parse, so a missing or non-numeric field
			// throws instead of defaulting.
			monthCardInfo.gift_crystal = int.Parse(jsonData["gift_crystal"].ToString());
			monthCardInfo.gift_ether = int.Parse(jsonData["gift_ether"].ToString());
			monthCardInfo.reward_days = int.Parse(jsonData["reward_days"].ToString());
			monthCardInfo.left_days = int.Parse(jsonData["left_days"].ToString());
			monthCardInfo.crystal_per_day = int.Parse(jsonData["crystal_per_day"].ToString());
			monthCardInfo.gold_per_day = int.Parse(jsonData["gold_per_day"].ToString());
			monthCardInfo.ether_per_day = int.Parse(jsonData["ether_per_day"].ToString());
			monthCardInfo.goods_id = jsonData["goods_id"].ToString();
			// Only the exact string "1" counts as received; any other value gives false.
			monthCardInfo.recieved = jsonData["recieved"].ToString().Equals("1");
			// glow_chip_per_day is optional; when the key is absent it keeps its default of 0.
			if (jsonData.Keys.Contains("glow_chip_per_day"))
			{
				monthCardInfo.glow_chip_per_day = jsonData["glow_chip_per_day"].ToInt();
			}
			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
