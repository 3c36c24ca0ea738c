/*
 * Shows the description of a won special lottery prize. On a button press it plays the decide
 * sound and opens the prize's LotteryUrl in a web view, but only when the data is flagged
 * IsSpecial.
 */
using UnityEngine;

namespace Wizard.Lottery
{
	/// <summary>
	/// 特別賞品告知ダイアログ
	/// </summary>
	public class LotterySpecialRewardDialog : MonoBehaviour
	{
		[SerializeField]
		private UILabel _labelDescription;

		//ユーザが当選した特別賞品データそのもの
		private LotteryRewardData _lotteryRewardData;

		/// <summary>
		/// 賞品データをセットして、ダイアログの初期化をする
		/// </summary>
		public void Init(LotteryRewardData lotteryRewardData)
		{
			//ダイアログの開き方がNormalではなくスクリプトのDialogOpenedを使用しているため、
			//初期化をここで行う
			this._lotteryRewardData = lotteryRewardData;

			//ダイアログ上の説明文を初期化
			this._labelDescription.text = this._lotteryRewardData.Description;
		}

		/// <summary>
		/// 特別賞品告知ダイアログのイベント
		/// 特別賞品url飛ぶ
		/// </summary>
		public void OnClickSpecialRewardSiteBtn()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// Init must run before this handler, because _lotteryRewardData is read here.
			if (this._lotteryRewardData.IsSpecial)
			{
				UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(_lotteryRewardData.LotteryUrl);
			}
		}
	}
}
