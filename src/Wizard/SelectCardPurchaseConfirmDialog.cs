/*
 * Shows the purchase confirmation for a gacha pack and lists the cards chosen for exchange. Create
 * builds a fresh DialogBase, instantiates the prefab and calls Initialize. Initialize then sets up
 * the buttons, the price and crystal display, the optional point gauge and the card-name list, and
 * only then resets the scroll view. The price is the pack cost times the pack count. The
 * crystal-exchange variant of PurchaseConfirm is used only when gacha crystals alone fall short
 * but gacha plus regular crystals cover the price. onDecide runs only when the first button is
 * pressed.
 */
using System.Collections.Generic;
using System.Text;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// スキンガチャ購入確認ダイアログ
	/// </summary>
	public class SelectCardPurchaseConfirmDialog : MonoBehaviour
	{
		[SerializeField]
		private UIScrollView _scrollView = null;

		[SerializeField]
		private PurchaseConfirm _objPurchaseConfirm = null;

		[SerializeField]
		private UILabel _labelSelectCardList = null;
		
		/// <summary>
		/// Host dialog, assigned first in Initialize; InitDialog and SetPurchaseConfirm both call
		/// into it, so they must run after that assignment.
		/// </summary>
		private DialogBase _dialog = null;
		
		/// <summary>
		/// スキンガチャ購入確認ダイアログを生成
		/// </summary>
		/// <param name="packConfig">パック設定</param>
		/// <param name="gachaInfo">ガチャ情報</param>
		/// <param name="buyPackNum">購入数</param>
		/// <param name="selectCardIdList">交換対象のカードIDリスト</param>
		/// <param name="onDecide">購入確定時の処理</param>
		public static void Create(
			PackConfig packConfig,
			PackChildGachaInfo gachaInfo,
			int buyPackNum,
			List<int> selectCardIdList,
			System.Action onDecide)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			GameObject dialogObj = Instantiate(Resources.Load("UI/layoutParts/Dialog/SelectCardPurchaseConfirmDialog")) as GameObject;
			dialogObj.GetComponent<SelectCardPurchaseConfirmDialog>()
				.Initialize(dialog, packConfig, gachaInfo, buyPackNum, selectCardIdList, onDecide);
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="dialog">このオブジェクトを表示するダイアログ</param>
		/// <param name="packConfig">パック設定</param>
		/// <param name="gachaInfo">ガチャ情報</param>
		/// <param name="buyPackNum">購入数</param>
		/// <param name="selectCardIdList">交換対象のカードIDリスト</param>
		/// <param name="onDecide">購入確定時の処理</param>
		private void Initialize(DialogBase dialog,
			PackConfig packConfig,
			PackChildGachaInfo gachaInfo,
			int buyPackNum,
			List<int> selectCardIdList,
			System.Action onDecide)
		{
			_dialog = dialog;
			
			// The order matters: buttons first, then title and price, then the card list text. The
			// scroll view is reset last so it measures the finished content.
			InitDialog(onDecide);
			SetPurchaseConfirm(packConfig, gachaInfo, buyPackNum);
			SetSelectCardList(selectCardIdList);
			_scrollView.ResetPosition();
		}
		
		/// <summary>
		/// ダイアログを初期化
		/// </summary>
		/// <param name="onDecide">購入確定時の処理</param>
		private void InitDialog(System.Action onDecide)
		{
			_dialog.SetSize(DialogBase.Size.M);
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			_dialog.SetButtonText(Data.SystemText.Get("Shop_0082"), null, null, null);
			
			// 決定ボタンのSE変更
			_dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS; 
			
			// onDecide is invoked directly when the button is pressed, so a null delegate would
			// throw at that point.
			_dialog.SetButtonDelegate(
				method_btn1:() => { onDecide(); });

			_dialog.SetPanelDepth(100);
			_dialog.SetObj(gameObject);
		}
		
		/// <summary>
		/// 購入確認を設定
		/// </summary>
		/// <param name="packConfig">表示するパックの設定</param>
		/// <param name="gachaInfo">表示するパックのガチャ情報</param>
		/// <param name="buyPackNum">購入数</param>
		private void SetPurchaseConfirm(PackConfig packConfig, PackChildGachaInfo gachaInfo, int buyPackNum)
		{
			_dialog.SetTitleLabel(packConfig.Title);

			// For example, a cost of 300 with buyPackNum 10 gives a price of 3000.
			int price = gachaInfo.Cost * buyPackNum;
			string message = Data.SystemText.Get("Shop_0101", new string[] { packConfig.Title });

			// クリスタル不足してるなら交換ダイアログ
			if(PlayerStaticData.UserGachaCrystalCount < price && PlayerStaticData.UserGachaCrystalCount + PlayerStaticData.UserCrystalCount >= price)
			{
				// Worked case: price 3000, 1000 gacha crystals and 2500 crystals. 1000 < 3000 and
				// 3500 >= 3000, so the exchange branch runs with an exchange amount of 2000. If
				// gacha crystals alone cover the price, or both together still fall short, the
				// plain confirmation is shown instead.
				int exchangeAmount = price - PlayerStaticData.UserGachaCrystalCount;
				_objPurchaseConfirm.ExchangeGachaCrystalDialog(
					exchangeAmount,
					message,
					PlayerStaticData.UserCrystalCount);
			}
			else
			{
				_objPurchaseConfirm.SetGachaClystalConfirmDialog(price, message, PlayerStaticData.UserGachaCrystalCount);
			}

			// ガチャ交換ポイントの表示
			if (packConfig.GachaPointData != null)
			{
				GachaPointData gachaPointData = packConfig.GachaPointData;
				// SpecialCardは購入数での加算もとい加算しない。
				int increacePoint = packConfig.IsSpecialCardPack ? gachaPointData.IncreaseGachaPoint : gachaPointData.IncreaseGachaPoint * buyPackNum; 
				// SetCardPackPoint is run as a coroutine and receives the current points and the
				// expected points after purchase.
				StartCoroutine(_objPurchaseConfirm.SetCardPackPoint(gachaPointData.GachaPoint, gachaPointData.GachaPoint + increacePoint));
			}
		}

		/// <summary>
		/// 購入確認のテキストを設定[交換対象のカード]
		/// </summary>
		/// <param name="selectCardIdList"></param>
		private void SetSelectCardList(List<int> selectCardIdList)
		{
			// An empty list hides the label entirely instead of showing blank text.
			if (selectCardIdList.Count == 0)
			{
				_labelSelectCardList.gameObject.SetActive(false);
				return;
			}
			_labelSelectCardList.gameObject.SetActive(true);
			
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < selectCardIdList.Count; i++)
			{
				// Adds a newline between names only, so the text has no trailing newline.
				if (i > 0) builder.Append("\n");
				
				builder.Append(UserGoods.getUserGoodsName(UserGoods.Type.Card, selectCardIdList[i]));
			}

			_labelSelectCardList.text = builder.ToString();
		}
	}
}
