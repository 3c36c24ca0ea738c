/*
 * Fills the skin purchase-method dialog from either a skin series or a single skin product. Both
 * Init overloads pass the sale info and the three button callbacks to the base _Init, then hand
 * the product to the SkinProductDetail template. They may also load a ticket icon texture. Last,
 * they shift every UIPanel under the parent dialog by the dialog's panel depth. The shift is added
 * on each call, so it assumes the panels still hold their prefab depths.
 */
using System;
using UnityEngine;
using Cute;

namespace Wizard
{
	using static Cute.Toolbox;
	/// <summary>
	/// 職業スキン購入方法選択
	/// </summary>
	public class ClassSkinSelectBuyMeansDialog : BaseSelectBuyMeansDialog
	{
		/// <summary>
		/// 購入商品表示テンプレートクラス
		/// </summary>
		[SerializeField]
		private SkinProductDetail _skinProductDetail;
		/// <summary>
		/// 長老精神スキンチケットアイコン上のテクスチャ。
		/// </summary>
		[SerializeField]
		private UITexture _leaderSkinTicketIcon;

		/// <summary>
		/// 商品群の情報を元に情報をセットする
		/// </summary>
		/// <param name="sInfo">モデルパラメータ</param>
		/// <param name="dialog">親ダイアログ</param>
		/// <param name="onPushBuyCrystalBtnCallBack">クリスタル購入ボタンを押した際のコールバック</param>
		/// <param name="onPushBuyRupyBtnCallBack">ルピー購入ボタンを押した際のコールバック</param>
		/// <param name="onPushBuyTicketButtonCallBack">チケット購入ボタンを押した際のコールバック</param>
		public void Init(Scripts.Network.Data.TaskData.SkinPurchase.SkinSeriesPurchaseInfo sInfo, DialogBase dialog, Action onPushBuyCrystalBtnCallBack, Action onPushBuyRupyBtnCallBack, Action onPushBuyTicketButtonCallBack)
		{
			// ダイアログ初期化
			_Init(sInfo.saleInfo, dialog, onPushBuyCrystalBtnCallBack, onPushBuyRupyBtnCallBack, onPushBuyTicketButtonCallBack);

			// 商品詳細を設定
			_skinProductDetail.SetMultiProductDetail(sInfo);

			// 長老精神スキンチケットのアイコンにテクスチャが紐づく場合
			if (sInfo.saleInfo.costTicketItemId.HasValue == true)
			{
				// The icon path is built from the ticket item id as text. The texture is replaced
				// only when an id is present; without one, the icon keeps its prefab texture.
				_leaderSkinTicketIcon.mainTexture = ResourcesManager.LoadObject<Texture>(ShopCommonUtility.GetTicketIconPath(sInfo.saleInfo.costTicketItemId.Value.ToString(), true));
			}

			// ダイアログに含まれる全てのUIPanel関連を親のパネル深度をベースにして設定しなおす
			foreach (UIPanel pChild in dialog.GetComponentsInChildren<UIPanel>())
			{
				// Child panel depths are relative in the prefab. Adding the dialog's depth keeps
				// them above the dialog: a child at 2 under a dialog at 15 becomes 17.
				pChild.depth += dialog.GetPanelDepth();
			}
		}

		/// <summary>
		/// 単体商品の情報を元に情報をセットする
		/// </summary>
		/// <param name="pInfo">モデルパラメータ</param>
		/// <param name="dialog">親ダイアログ</param>
		/// <param name="onPushBuyCrystalBtnCallBack">クリスタル購入ボタンを押した際のコールバック</param>
		/// <param name="onPushBuyRupyBtnCallBack">ルピー購入ボタンを押した際のコールバック</param>
		/// <param name="onPushBuyTicketButtonCallBack">チケット購入ボタンを押した際のコールバック</param>
		public void Init(Scripts.Network.Data.TaskData.SkinPurchase.SkinProductInfo pInfo, DialogBase dialog, Action onPushBuyCrystalBtnCallBack, Action onPushBuyRupyBtnCallBack, Action onPushBuyTicketButtonCallBack)
		{
			// ダイアログ初期化
			_Init(pInfo.saleInfo, dialog, onPushBuyCrystalBtnCallBack, onPushBuyRupyBtnCallBack, onPushBuyTicketButtonCallBack);

			// 商品詳細を設定
			_skinProductDetail.SetSingleProductDetail(pInfo, null);

			// 長老精神スキンチケットのアイコンにテクスチャが紐づく場合
			if (pInfo.IsEnableBuyTicket == true)
			{
				// Here the single product's IsEnableBuyTicket decides whether the icon is loaded,
				// while the id is still read from saleInfo.
				_leaderSkinTicketIcon.mainTexture = ResourcesManager.LoadObject<Texture>(ShopCommonUtility.GetTicketIconPath(pInfo.saleInfo.costTicketItemId.Value.ToString(), true));
			}

			// ダイアログに含まれる全てのUIPanel関連を親のパネル深度をベースにして設定しなおす
			foreach (UIPanel pChild in dialog.GetComponentsInChildren<UIPanel>())
			{
				// Same additive depth shift as the series overload.
				pChild.depth += dialog.GetPanelDepth();
			}
		}
	}
}
