/*
 * Login bonus data for a limited-period board. ConvertJsonData must run before the properties are
 * read, and it requires every key it reads, including start_date and end_date, which
 * TimeUtil.CstToUtc turns into DateTime values. A next reward is always claimed but a new lap
 * never is, so when the current reward is the last one, Base skips the next-reward phase.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// 特殊ログインボーナスクラス.
	/// </summary>
	public class SpecialData : IBaseData
	{
		// プロパティ
		public string BgImageName { get; private set; }
		public string Title { get; private set; }
		public List<Reward> RewardList { get; private set; }
		public int ThisTimeRewardIndex { get; private set; }

		public bool IsExistNextTimeReward { get { return true; } }
		public bool IsExistNextLap { get { return false; } }
		
		public DateTime StartDate { get; private set; }
		public DateTime EndDate { get; private set; }

		public int SleeveID { get; private set; }
		public int CharaID { get; private set; }
		public int DisplayType { get; private set; }
		public string TitleSub { get; private set; }

		// フィールド
		private JsonData _jsonData;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="jsonData">Json data.</param>
		public SpecialData(JsonData jsonData)
		{
			_jsonData = jsonData;
		}

		/// <summary>
		/// Jsonのデータを変換する.
		/// </summary>
		public void ConvertJsonData()
		{
			this.Title = _jsonData["name"].ToString();
			TitleSub = _jsonData["title"].ToString();
			// now_count is 1-based, as in NormalData.
			ThisTimeRewardIndex = _jsonData["now_count"].ToInt() - 1;
			StartDate = TimeUtil.CstToUtc(_jsonData["start_date"].ToString());
			EndDate = TimeUtil.CstToUtc(_jsonData["end_date"].ToString());
			BgImageName = _jsonData["img"].ToString();
			SleeveID = _jsonData["sleeve_id"].ToInt();
			CharaID = _jsonData["navi_id"].ToInt();
			DisplayType = _jsonData["display_type"].ToInt();

			RewardList = new List<Reward>();

			int rewardCount = _jsonData["reward"].Count;
			for (int i = 0; i < rewardCount; i++)
			{
				RewardList.Add(new Reward(_jsonData["reward"][i]));
			}
		}
	}
}
