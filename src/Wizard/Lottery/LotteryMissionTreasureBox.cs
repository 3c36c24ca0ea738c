/*
 * Shows one mission reward box on the lottery screen. Initialize sets the category label and
 * passes the reward to the base box through SetData with an empty status text. It then greys or
 * restores the box sprite from the reward state and the mission deadline. UpdateStatusText lets
 * the base write its status first, then replaces it for unachieved or time-over missions; the
 * time-over text wins when both apply.
 */
using Cute;
using UnityEngine;

namespace Wizard.Lottery
{
	/// <summary>
	/// 福引 宝箱 ミッション用.
	/// </summary>
	public class LotteryMissionTreasureBox : LotteryTreasureBox
	{
		/// <summary>
		/// カテゴリ用ラベル.
		/// </summary>
		[SerializeField]
		private UILabel _categoryLabel;

		/// <summary>
		/// 情報を設定して初期化する.
		/// </summary>
		/// <param name="data">報酬データ.</param>
		/// <param name="categoryText">カテゴリ名.</param>
		/// <param name="onClickEvent">クリック時のコールバック.</param>
		public void Initialize(LotteryRewardData data, string categoryText, System.Action onClickEvent)
		{
			_categoryLabel.text = categoryText;
			this.SetData(data, string.Empty, onClickEvent);

			// NotReceived leaves the sprite as SetData left it. States not listed here are
			// explicitly returned to colour.
			switch (data.state)
			{
				case LotteryRewardData.eLotteryRewardState.Applied:
				case LotteryRewardData.eLotteryRewardState.Received:
				case LotteryRewardData.eLotteryRewardState.NotAchieved:
					UIManager.SetObjectToGrey(_spriteTreasureImage.gameObject, true, true);
					break;
				case LotteryRewardData.eLotteryRewardState.NotReceived:
					break;
				default:
					UIManager.SetObjectToGrey(_spriteTreasureImage.gameObject, false, true);
					break;
			}

			// This runs after the switch, so an expired mission is greyed whatever its state,
			// NotReceived included.
			if (data.MissionData.IsTimeOver)
			{
				UIManager.SetObjectToGrey(_spriteTreasureImage.gameObject, true, true);
			}
		}

		/// <summary>
		/// ステータスのテキスト部分を更新.
		/// </summary>
		protected override void UpdateStatusText()
		{
			// The state is read before the base call. The base text stays for every state except
			// the two cases replaced below.
			LotteryRewardData.eLotteryRewardState state = this._lotteryRewardData.state;
			base.UpdateStatusText();

			// 未達成の場合の分岐
			if (state == LotteryRewardData.eLotteryRewardState.NotAchieved)
			{
				_labelStatus.text = Data.SystemText.Get("Mission_0059");
			}

			// 期間のテキストを参照して期間外テキスト.
			if (_lotteryRewardData.MissionData != null && _lotteryRewardData.MissionData.IsTimeOver)
			{
				_labelStatus.text = Data.SystemText.Get("Mission_0078");
			}
		}
	}
}
