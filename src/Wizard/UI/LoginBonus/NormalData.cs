/*
 * Login bonus data for the regular board, read by Base through IBaseData. The constructor only
 * stores the JSON. ConvertJsonData must run before any property is read, and it reads every key
 * except is_next_reward unconditionally. The board has no period limit and always allows a new
 * lap, so after the last reward Base previews the first one again. GetDummyInfo builds a JsonData
 * object with the keys ConvertJsonData reads.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// ノーマルログインボーナスクラス.
	/// </summary>
	public class NormalData : IBaseData
	{
		// プロパティ
		public string Title { get; private set; }
		public List<Reward> RewardList { get; private set; }
		public int ThisTimeRewardIndex { get; private set; }

		/// <summary>
		/// Stays false unless "is_next_reward" is present and true.
		/// </summary>
		public bool IsExistNextTimeReward { get; private set; }
		/// <summary>
		/// Always true, so when the current reward is the last one, Base wraps its next-reward
		/// preview to index 0 and clears the obtained marks.
		/// </summary>
		public bool IsExistNextLap { get { return true; } }

		/// <summary>
		/// MinValue and MaxValue put no limit on the period.
		/// </summary>
		public DateTime StartDate { get { return DateTime.MinValue; } }
		public DateTime EndDate { get { return DateTime.MaxValue; } }

		public string BgImageName { get; private set; }
		public long SleeveID { get; private set; }
		public int CharaID { get; private set; }
		public int DisplayType { get; private set; }
		public string TitleSub { get; private set; }

		// 背景画像名.
		private const string BG_IMAGE_NAME = "bg_shop";

		// フィールド
		private JsonData _jsonData;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="jsonData">Json data.</param>
		public NormalData(JsonData jsonData)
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
			// now_count is 1-based: now_count 1 gives index 0, the first reward.
			ThisTimeRewardIndex = _jsonData["now_count"].ToInt() - 1;
			if (_jsonData.Keys.Contains("is_next_reward"))
			{
				IsExistNextTimeReward = _jsonData["is_next_reward"].ToBoolean();
			}
			BgImageName = _jsonData["img"].ToString();
			SleeveID = _jsonData["sleeve_id"].ToLong();
			CharaID = _jsonData["navi_id"].ToInt();
			DisplayType = _jsonData["display_type"].ToInt();

			RewardList = new List<Reward>();

			// Rewards keep server order, which fixes both their board position and the index
			// ThisTimeRewardIndex refers to.
			int rewardCount = _jsonData["reward"].Count;
			for (int i = 0; i < rewardCount; i++)
			{
				RewardList.Add(new Reward(_jsonData["reward"][i]));
			}
		}

		/// <summary>
		/// ダミーデータを取得する.
		/// </summary>
		/// <returns>Jsonのデータ.</returns>
		public static JsonData GetDummyInfo()
		{
			JsonData jsonData = new JsonData();

			jsonData["campaign_id"] = 3;
			jsonData["campaign_id"].SetJsonType(JsonType.Int);

			jsonData["name"] = "ログインボーナス";
			jsonData["name"].SetJsonType(JsonType.String);

			jsonData["title"] = "ログインボーナス";
			jsonData["title"].SetJsonType(JsonType.String);

			// now_count 15 makes ThisTimeRewardIndex 14, the last of the 15 rewards built below.
			// Base's next index then wraps to 0, and with is_next_reward true it runs the new-lap
			// reset.
			jsonData["now_count"] = 15;
			jsonData["now_count"].SetJsonType(JsonType.Int);

			jsonData["is_next_reward"] = true;
			jsonData["is_next_reward"].SetJsonType(JsonType.Boolean);

			jsonData["img"] = "bg_mypage_day";
			jsonData["img"].SetJsonType(JsonType.String);

			jsonData["sleeve_id"] = 0;
			jsonData["sleeve_id"].SetJsonType(JsonType.Int);

			jsonData["navi_id"] = 0;
			jsonData["navi_id"].SetJsonType(JsonType.Int);

			jsonData["display_type"] = 0;
			jsonData["display_type"].SetJsonType(JsonType.Int);

			jsonData["reward"] = new JsonData();
			jsonData["reward"].SetJsonType(JsonType.Array);

			// Three passes of five entries give 15 rewards. In each pass the fifth entry differs
			// from the other four in reward_detail_id, reward_number and effect_id.
			for (int i = 0; i < 3; i++)
			{
				JsonData tempJsonData_1 = new JsonData();
				tempJsonData_1["reward_type"] = 3;
				tempJsonData_1["reward_type"].SetJsonType(JsonType.Int);

				tempJsonData_1["reward_detail_id"] = 0;
				tempJsonData_1["reward_detail_id"].SetJsonType(JsonType.Int);

				tempJsonData_1["reward_number"] = 20;
				tempJsonData_1["reward_number"].SetJsonType(JsonType.Int);

				tempJsonData_1["effect_id"] = 1;
				tempJsonData_1["effect_id"].SetJsonType(JsonType.Int);

				jsonData["reward"].Add(tempJsonData_1);
				
				
				JsonData tempJsonData_2 = new JsonData();
				tempJsonData_2["reward_type"] = 3;
				tempJsonData_2["reward_type"].SetJsonType(JsonType.Int);

				tempJsonData_2["reward_detail_id"] = 0;
				tempJsonData_2["reward_detail_id"].SetJsonType(JsonType.Int);

				tempJsonData_2["reward_number"] = 20;
				tempJsonData_2["reward_number"].SetJsonType(JsonType.Int);

				tempJsonData_2["effect_id"] = 1;
				tempJsonData_2["effect_id"].SetJsonType(JsonType.Int);

				jsonData["reward"].Add(tempJsonData_2);
				
				
				JsonData tempJsonData_3 = new JsonData();
				tempJsonData_3["reward_type"] = 1;
				tempJsonData_3["reward_type"].SetJsonType(JsonType.Int);

				tempJsonData_3["reward_detail_id"] = 0;
				tempJsonData_3["reward_detail_id"].SetJsonType(JsonType.Int);

				tempJsonData_3["reward_number"] = 20;
				tempJsonData_3["reward_number"].SetJsonType(JsonType.Int);

				tempJsonData_3["effect_id"] = 1;
				tempJsonData_3["effect_id"].SetJsonType(JsonType.Int);

				jsonData["reward"].Add(tempJsonData_3);
				
				
				JsonData tempJsonData_4 = new JsonData();
				tempJsonData_4["reward_type"] = 1;
				tempJsonData_4["reward_type"].SetJsonType(JsonType.Int);

				tempJsonData_4["reward_detail_id"] = 0;
				tempJsonData_4["reward_detail_id"].SetJsonType(JsonType.Int);

				tempJsonData_4["reward_number"] = 20;
				tempJsonData_4["reward_number"].SetJsonType(JsonType.Int);

				tempJsonData_4["effect_id"] = 1;
				tempJsonData_4["effect_id"].SetJsonType(JsonType.Int);

				jsonData["reward"].Add(tempJsonData_4);
				
				
				JsonData tempJsonData_5 = new JsonData();
				tempJsonData_5["reward_type"] = 4;
				tempJsonData_5["reward_type"].SetJsonType(JsonType.Int);

				tempJsonData_5["reward_detail_id"] = 10001;
				tempJsonData_5["reward_detail_id"].SetJsonType(JsonType.Int);

				tempJsonData_5["reward_number"] = 1;
				tempJsonData_5["reward_number"].SetJsonType(JsonType.Int);

				tempJsonData_5["effect_id"] = 2;
				tempJsonData_5["effect_id"].SetJsonType(JsonType.Int);

				jsonData["reward"].Add(tempJsonData_5);
			}

			return jsonData;
		}
	}
}
