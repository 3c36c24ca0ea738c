/*
 * Holds raw JSON until ConvertJsonData turns each entry of its "reward" array into a Reward;
 * RewardList stays null before that call.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// 連続ログインボーナスクラス.
	/// </summary>
	public class ContinuousData
	{
		// プロパティ
		public List<Reward> RewardList { get; private set; }

		// フィールド
		private JsonData _jsonData;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="jsonData">Json data.</param>
		public ContinuousData(JsonData jsonData)
		{
			_jsonData = jsonData;
		}

		/// <summary>
		/// Jsonのデータを変換する.
		/// </summary>
		public void ConvertJsonData()
		{
			this.RewardList = new List<Reward>();
			int rewardCount = _jsonData["reward"].Count;

			for (int i = 0; i < rewardCount; i++)
			{
				this.RewardList.Add(new Reward(_jsonData["reward"][i]));
			}
		}
	}
}
