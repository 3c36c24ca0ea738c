/*
 * Controls the ranking header's labels and buttons. Awake fills the fixed texts from SystemText.
 * When Cute.Certification.IsBanshuOpen is true, it also hides the term label, the season select
 * button and the Sprite_Base child. Start hides the season award button and shows the share button
 * only when NgShareMgr.IsOpenShare() returns true. Because of this, a ShowSeasonAward(true) made
 * before Start runs is undone by Start. Setter methods simply write label text or button state.
 */
using Cute;
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class Header : MonoBehaviour 
	{
		[SerializeField] private UILabel _label_title;
		[SerializeField] private UILabel _label_notice;
		[SerializeField] private UILabel _label_aggregateTerm;
		[SerializeField] private GameObject _obj_seasonSelectBtn;
		[SerializeField] private UILabel _label_seasonSelectBtn;

		[SerializeField] private UIButton mBtnSeasonAward;
		[SerializeField] private UIGrid mGrid;

		[SerializeField] private UIButton mBtnMyRangking;
		[SerializeField] private UIButton mBtnShare;


		#region ビルトインメソッド
		private void Awake()
		{
			SystemText systemText = Data.SystemText;
			_label_notice.text = systemText.Get("Ranking_0201");
			_label_seasonSelectBtn.text = systemText.Get("Ranking_0303");

			if (Cute.Certification.IsBanshuOpen)
			{
				// 半修リリース版では任期を隠す
				_label_aggregateTerm.gameObject.SetActive(false);
				// 半修リリース版では任期変更ボタンを隠す
				_obj_seasonSelectBtn.SetActive(false);
				// 任期表記背景を隠す
				gameObject.transform.Find("Sprite_Base").gameObject.SetActive(false);
			}
		}
		#endregion // ビルトインメソッド


		public void SetTitleText(string text)
		{
			_label_title.text = text;
		}

		public void SetAggregateTermText(string text)
		{
			_label_aggregateTerm.text = text;
		}

		public void SetSeasonSelectBtn(bool isEnable, System.Action onClick)
		{
			// Greys the button out when it is not enabled. Assigning onClick with = replaces any
			// handler set by an earlier call, so only the latest callback fires.
			UIManager.SetObjectToGrey(_obj_seasonSelectBtn, !isEnable, true);

			// とりあえずコールバックを毎回設定
			UIEventListener.Get(_obj_seasonSelectBtn).onClick = (GameObject g) =>
			{
				onClick.Call();
			};
		}

		public void ShowSeasonAward(bool iSShow)
		{
			mBtnSeasonAward.gameObject.SetActive(iSShow);

			// Re-lays out the grid so the remaining active buttons close the gap left by a hidden
			// one.
			mGrid.Reposition();
		}
        #region UNITY_CALLBACK
        void Start()
        {
            IsNeedToShow();
        }
        #endregion
        #region PRIVATE_METHOD
        void IsNeedToShow()
        {
            mBtnSeasonAward.gameObject.SetActive(false);

            // シェア非対象時は非表示にする
            mBtnShare.gameObject.SetActive(NgShareMgr.IsOpenShare());

			mGrid.Reposition();
        }
        #endregion
    }
}
