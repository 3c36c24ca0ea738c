/*
 * Fills an arena entry panel with the player's holdings and the entry cost for three payment
 * routes, wires the three entry buttons, and reports the chosen payment kind to a callback
 * supplied by the caller. Init must run before any click, because the click handlers read the
 * entry data, callback and parent dialog that it stores. The third button works in one of two
 * modes chosen by isUseCaiQuan. In crystal mode it checks only the crystal balance and offers a
 * shortage popup. In the other mode it adds the gacha crystal count, shows a daily remaining count
 * and opens jump tips when the player is short. The ticket and rupy buttons are only greyed when
 * the holding is below the cost, and their handlers pass the payment kind straight to the
 * callback.
 */
using System;
using Wizard.Challenge;
using Zenvalor;

namespace Wizard
{
	/// <summary>
	/// アリーナ入場ダイアログ
	/// </summary>
    public class ArenaCommonEntryDialog : UnityEngine.MonoBehaviour
    {
		#region Inspector Property

		/// <summary>情報ラベル</summary>
		[UnityEngine.SerializeField]
		private UILabel _infoLabel = null;
		/// <summary>説明ラベル</summary>
		[UnityEngine.SerializeField]
		private UILabel _instructionLabel = null;
		/// <summary>評価ボタン</summary>
		[UnityEngine.SerializeField]
		private WebViewButton _rateWebViewButton = null;
		/// <summary>チケット参加ボタン</summary>
		[UnityEngine.SerializeField]
		private UIButton _ticketEntryButton = null;
		/// <summary>チケット数</summary>
		[UnityEngine.SerializeField]
		private UILabel _possessionTicketNumLabel = null;
		/// <summary>消費チケット数</summary>
		[UnityEngine.SerializeField]
		private UILabel _consumptionTicketNumLabel = null;
		/// <summary>ルピー参加ボタン</summary>
		[UnityEngine.SerializeField]
		private UIButton _rupyEntryButton = null;
		/// <summary>ルピー数</summary>
		[UnityEngine.SerializeField]
		private UILabel _possessionRupyNumLabel = null;
		/// <summary>消費ルピー数</summary>
		[UnityEngine.SerializeField]
		private UILabel _consumptionRupyNumLabel = null;
		/// <summary>クリスタル参加ボタン</summary>
		[UnityEngine.SerializeField]
		private UIButton _crystalEntryButton = null;
		/// <summary>クリスタル数</summary>
		[UnityEngine.SerializeField]
		private UILabel _possessionCrystalNumLabel = null;
		/// <summary>消費クリスタル数</summary>
		[UnityEngine.SerializeField]
		private UILabel _consumptionCrystalNumLabel = null;
		/// <summary>クリスタルのアイコン（AssetBundleを参照）</summary>
		[UnityEngine.SerializeField]
		private UISprite _crystalIcon = null;
		/// <summary>クリスタルのタイトル</summary>
		[UnityEngine.SerializeField]
		private UILabel _possessionCrystalTitleLabel = null;
		/// <summary>クリスタルの単位（石or個）</summary>
		[UnityEngine.SerializeField]
		private UILabel _possessionCrystalUnitLabel = null;
		/// <summary>クリスタルとして消費する石の総数タイトル</summary>
		[UnityEngine.SerializeField]
		private UILabel _consumptionCrystalTitleLabel = null;
		/// <summary>クリスタルタイトル</summary>
		[UnityEngine.SerializeField]
		private UILabel _crystalEntryTitleLabel = null;
		/// <summary>入場回数</summary>
		[UnityEngine.SerializeField]
		private UILabel _leftNumLabel = null;

		/// <summary>
		/// Sprite names for the third button's icon: Nt_CaiQuan is used when Init gets isUseCaiQuan
		/// true, and crystalName is used otherwise.
		/// </summary>
		private const string Nt_CaiQuan = "icon_caiquan_s";
		private const string crystalName = "icon_crystal_s";
		#endregion

		#region  Private Property

		/// <summary>入場タイプ</summary>
		private ArenaData.eARENA_PAY payType;
		/// <summary>インフォメーションラベルのY座標</summary>
		private const float INFO_LABEL_POSY_NO_RATE_BUTTON = 102f;
		/// <summary>評価ボタンがあるときのインフォメーションラベルのY座標</summary>
		private const float INFO_LABEL_POSY_HAS_RATE_BUTTON = 132f;

		/// <summary>アリーナの入場データ</summary>
		private ArenaEntryDataBase _entryData = null;
		/// <summary>入場ボタンのコールバック</summary>
		private System.Action<ArenaData.eARENA_PAY> _entryButtonClickCallback = null;
		/// <summary>親ダイアログ</summary>
		private DialogBase _parentDialog = null;

		#endregion

		#region Private Function

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="infoText"></param>
		/// <param name="instructionText"></param>
		/// <param name="rateWebViewType"></param>
		/// <param name="entryData"></param>
		/// <param name="entryButtonClickCallback"></param>
		/// <param name="parentDialog"></param>
		public void Init(string infoText, string instructionText, WebViewHelper.WebViewType rateWebViewType, ArenaEntryDataBase entryData, System.Action<ArenaData.eARENA_PAY> entryButtonClickCallback, DialogBase parentDialog , bool isUseCaiQuan = false)
		{
			// 情報を保存
			this._entryData = entryData;
			// The callback and the parent dialog are kept only for the click handlers, which run
			// after Init returns.
			this._entryButtonClickCallback = entryButtonClickCallback;
			this._parentDialog = parentDialog;

			this._infoLabel.text = infoText;
			
			 // WebView用ボタン設定
			bool useWebView = (rateWebViewType != WebViewHelper.WebViewType.Unknown);
			// The rate button is shown only when a WebView type other than Unknown is given.
			this._rateWebViewButton.gameObject.SetActive(useWebView);
			this._rateWebViewButton.WebViewType = rateWebViewType;
			
			// ちゃんとみんな表示されるの表記を調整
			var infoLabelPosition = this._infoLabel.transform.localPosition;
			// localPosition returns a copy of the position struct, so only y is changed and the
			// copy is written back, which keeps x and z. For example, with a rate button the label
			// sits at y 132, and without one it sits at y 102.
			infoLabelPosition.y = (useWebView) ? INFO_LABEL_POSY_HAS_RATE_BUTTON : INFO_LABEL_POSY_NO_RATE_BUTTON;
			this._infoLabel.transform.localPosition = infoLabelPosition;
			
			// 説明文
			this._instructionLabel.text = instructionText;

			// 所持数と消費数を設定
			this._possessionTicketNumLabel.text = PlayerStaticData.UserTwoPickTicketNum.ToString();
			this._consumptionTicketNumLabel.text = entryData.ticketCost.ToString();
			this._possessionRupyNumLabel.text = PlayerStaticData.UserRupyCount.ToString();
			this._consumptionRupyNumLabel.text = entryData.rupyCost.ToString();
			// The crystal cost label is set the same way in both modes; the possession label is
			// filled per mode below.
			this._consumptionCrystalNumLabel.text = entryData.crystalCost.ToString();

			// コールバック追加
			UIEventListener.Get(this._ticketEntryButton.gameObject).onClick = this.OnClickTicketEntryButton;
			UIEventListener.Get(this._rupyEntryButton.gameObject).onClick = this.OnClickRupyEntryButton;
			// A button is greyed only when the holding is strictly below the cost. For example, 1
			// ticket against a cost of 2 greys the ticket button, while 2 against 2 leaves it
			// active.
			UIManager.SetObjectToGrey(this._ticketEntryButton.gameObject, (PlayerStaticData.UserTwoPickTicketNum < entryData.ticketCost), true);
			UIManager.SetObjectToGrey(this._rupyEntryButton.gameObject, (PlayerStaticData.UserRupyCount < entryData.rupyCost), true);	

			if( isUseCaiQuan )
			{
				// Assigning onClick replaces whatever handler was there, so the third button calls
				// exactly one of the two crystal handlers.
				UIEventListener.Get(this._crystalEntryButton.gameObject).onClick = this.OnClickCaiQuanButton;
				this._possessionCrystalNumLabel.text = PlayerStaticData.UserGachaCrystalCount.ToString();
				this._crystalIcon.spriteName = Nt_CaiQuan;
				this._possessionCrystalTitleLabel.text = Data.SystemText.Get("Nt_Shop_011");
				this._possessionCrystalUnitLabel.text = Data.SystemText.Get("Common_0117");
				this._consumptionCrystalTitleLabel.text = Data.SystemText.Get("Nt_Shop_012");
				this._crystalEntryTitleLabel.text = Data.SystemText.Get("Nt_Shop_012");			

				// A DailyLimit of 0 or less skips the remaining-count display entirely and leaves
				// the label's active state as it was.
				if(entryData.DailyLimit > 0)
				{
					this._leftNumLabel.gameObject.SetActive(true);
					// With a limit of 3 and a count of 1 the label shows 2. A count of 3 gives 0
					// and greys the button. A count of 4 gives -1, which is clamped to 0 so no
					// negative number is shown.
					int leftNum = entryData.DailyLimit - entryData.DailyCount;
					if(leftNum > 0)
					{
						this._leftNumLabel.text = Data.SystemText.Get("Nt_Shop_032",new string[] {leftNum.ToString()});
					}
					else
					{
						if(leftNum < 0)
						{
							leftNum = 0;
						}
						this._leftNumLabel.text = Data.SystemText.Get("Nt_Shop_032",new string[] {leftNum.ToString()});
						// Only the exhausted case greys the third button; no branch of Init sets
						// it back to the normal state.
						UIManager.SetObjectToGrey(this._crystalEntryButton.gameObject, true, true);
					}
				}
			}
			else
			{
				UIEventListener.Get(this._crystalEntryButton.gameObject).onClick = this.OnClickCrystalEntryButton;
				this._possessionCrystalNumLabel.text = PlayerStaticData.UserCrystalCount.ToString();
				this._crystalIcon.spriteName = crystalName;
				this._possessionCrystalTitleLabel.text = Data.SystemText.Get("Shop_0064");
				this._possessionCrystalUnitLabel.text = Data.SystemText.Get("Common_0116");
				this._consumptionCrystalTitleLabel.text = Data.SystemText.Get("Shop_0061");
				this._crystalEntryTitleLabel.text = Data.SystemText.Get("Arena_0023");
			}

		}
		
		/// <summary>
		/// チケットボタンクリック
		/// </summary>
		/// <param name="clickedObject"></param>
		private void OnClickTicketEntryButton(UnityEngine.GameObject clickedObject)
		{
			// The ticket and rupy handlers play the decide sound and report their payment kind
			// with no further check.
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			this._entryButtonClickCallback.Invoke(ArenaData.eARENA_PAY.Ticket);
		}
		
		/// <summary>
		/// ルピーボタンクリック
		/// </summary>
		/// <param name="clickedObject"></param>
		private void OnClickRupyEntryButton(UnityEngine.GameObject clickedObject)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			this._entryButtonClickCallback.Invoke(ArenaData.eARENA_PAY.Rupy);
		}
		
		/// <summary>
		/// クリスタルボタンクリック
		/// </summary>
		/// <param name="clickedObject"></param>
		private void OnClickCrystalEntryButton(UnityEngine.GameObject clickedObject)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			// The loot box regulation check comes before the balance check, and a regulated type
			// returns without invoking the entry callback.
			if(PlayerStaticData.IsLootBoxRegulation(this._entryData.LootBoxType))
			{
				//規制中ガチャダイアログを出して、入場しません
				LootBoxDialogUtility.CreateLootBoxRegulationDialog(this._entryData.LootBoxType);
				return;
			}	
			// クリスタルが足りているか
			bool isNotCrystalCost = PlayerStaticData.UserCrystalCount < this._entryData.crystalCost;
			// Only UserCrystalCount is compared here. When it is short, the callback is not
			// invoked; the popup's first button closes the parent dialog, and the null-conditional
			// call lets the parent be null.
			if(isNotCrystalCost)
			{
				// 足りていないのでショートしましたダイアログを作成
				var dialog = ShopCommonUtility.CreateCrystalShortagePopup();

				// OKボタンコールバック追加
				dialog.onPushButton1 += () => {
					//チケットダイアログとか開いている場合、閉じる
					this._parentDialog?.Close();
				};
			}
			else
			{
				this._entryButtonClickCallback.Invoke(ArenaData.eARENA_PAY.Crystal);
			}
		}

		/// <summary>
		/// Handler used in CaiQuan mode; it applies the same regulation gate as the crystal
		/// handler.
		/// </summary>
		private void OnClickCaiQuanButton(UnityEngine.GameObject go)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			if(PlayerStaticData.IsLootBoxRegulation(this._entryData.LootBoxType))
			{
				//規制中ガチャダイアログを出して、入場しません
				LootBoxDialogUtility.CreateLootBoxRegulationDialog(this._entryData.LootBoxType);
				return;
			}	
			// クリスタルが足りているか
			bool isNotCrystalCost = PlayerStaticData.UserCrystalCount+PlayerStaticData.UserGachaCrystalCount < this._entryData.crystalCost;
			// Both crystal counts are summed against the cost. For example, 100 plus 50 is 150, so
			// a cost of 200 opens jump tips, while a cost of 150 counts as enough and reports
			// CaiQuan.
			if(isNotCrystalCost)
			{
				Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, Zenvalor.NtJumpTipsMgr.JumpType.Crystal,-1,-1);
			}
			else
			{
				this._entryButtonClickCallback.Invoke(ArenaData.eARENA_PAY.CaiQuan);
			}
		}
		#endregion
	}
}
