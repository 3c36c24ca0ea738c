/*
 * Displays one purchasable entry of the shop list and relays its buy button. The plate keeps only
 * an index into Data.ItemPurchaseInfo.itemPurchaseList: SetData stores the index and draws that
 * entry, and UpdatePlate redraws from the same index after a refetch. UpdateDisplay fills the
 * thumbnail, name, cost and stock labels and picks the button's action from the remaining stock
 * and the user's holdings. A normal press plays a sound and passes the entry to _buyBtnCallBack,
 * which the page sets when it creates the plate.
 */
using System;
using Cute;
using Zenvalor;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.ItemPurchase;

namespace Wizard
{
	/// <summary>
	/// アイテム情報プレートのコンポーネント
	/// </summary>
	public class ItemPurchasePlate : MonoBehaviour
	{
		/// <summary>
		/// サムネイルテクスチャー
		/// </summary>
		[SerializeField] 
		private UITexture _textureThumbnail;
		
		/// <summary>
		/// アイテムの名前
		/// </summary>
		[SerializeField] 
		private UILabel _labelItemName;
		
		/// <summary>
		/// 購入に必要なアイテムの数
		/// </summary>
		[SerializeField] 
		private UILabel _labelCostName;
		
		/// <summary>
		/// 残り在庫
		/// </summary>
		[SerializeField] 
		private UILabel _labelStockNum;
		
		/// <summary>
		/// 購入ボタン
		/// </summary>
		[SerializeField] 
		private UIButton _btnBuyItem;
		
		/// <summary>
		/// 使用アイテムアイコン
		/// </summary>
		[SerializeField] 
		private UISprite _useItemIconSprite;
		
		/// <summary>
		/// 自身が受け取ったItemPurchaseData
		/// </summary>
		private ItemPurchaseData _itemData;
		
		/// <summary>
		/// プレートに登録された購入ボタンのコールバック
		/// </summary>
		public Action<ItemPurchaseData> _buyBtnCallBack;
		
		/// <summary>
		/// _itemPurchaseDataから自身のデータを探すためのIndex
		/// 商店から更新する時はリストを作り直している
		/// 購入など__itemPurchaseDataを更新しない場合のみ有効
		/// </summary>
		private int _dataIndex;

		/// <summary>
		/// サーバーから受け取ったデータでプレートを更新する
		/// </summary>
		public void SetData(int dataIndex)
		{
			// The stored index is valid only while the list keeps its order, which the page checks
			// before it calls UpdatePlate.
			_dataIndex = dataIndex;
			UpdateDisplay(Data.ItemPurchaseInfo.itemPurchaseList[dataIndex]);
		}
		
		/// <summary>
		/// データを再取得してプレート更新する
		/// </summary>
		public void UpdatePlate()
		{
			UpdateDisplay(Data.ItemPurchaseInfo.itemPurchaseList[_dataIndex]);
		}
		
		/// <summary>
		/// 表示を更新する
		/// </summary>
		/// <param name="data"></param>
		private void UpdateDisplay(ItemPurchaseData data)
		{
			_itemData = data;
			// A synchronous load; the page preloads these textures before it creates any plate.
			_textureThumbnail.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(data.textureName, Cute.ResourcesManager.AssetLoadPathType.Item, true)) as Texture;
			_labelItemName.text = data.purchase_name;

			var itemNum = "";
			var itemName = "";
			// The cost amount and goods name fill the two parameters of the Shop_0129 text.
			ShopCommonUtility.GetRewardNames((int)data.require_item_type, data.RequireUserGoodsId, data.require_item_num, out itemNum, out itemName);
			
			_labelCostName.text = Data.SystemText.Get("Shop_0129", new[] {itemNum, itemName});
			
			// 使用するアイテムのアイコンの表示・非表示・変更
			_useItemIconSprite.gameObject.SetActive(true);
			
			// Only red ether and goods id 1001 have a cost icon; any other cost hides it.
			if (data.require_item_type == UserGoods.Type.RedEther)
			{
				_useItemIconSprite.spriteName = "icon_liquid_s";
			}
			else if (data.require_item_type == UserGoods.Type.Item && data.RequireUserGoodsId == 1001)
			{
				_useItemIconSprite.spriteName = "icon_orb_piece_s";
			}
			else
			{
				_useItemIconSprite.gameObject.SetActive(false);
			}
			
			// Monthly-resetting stock and other stock use different texts, both filled with rest.
			if (data.isMonthryReset)
			{
				_labelStockNum.text = Data.SystemText.Get("Shop_0130", new []{data.rest.ToString()});
			}
			else
			{
				_labelStockNum.text = Data.SystemText.Get("Shop_0131", new []{data.rest.ToString()});
			}
			
			// 使用アイテムの所持数を見てボタン制御
			var nowUserItemCount = PlayerStaticData.GetHaveUserGoods(_itemData.require_item_type, _itemData.RequireUserGoodsId);
			
			// Out of stock greys out and disables the button. In stock, the button gets the buy
			// handler, which is replaced when the user holds too little; for example, holding 3 of
			// a cost of 5 gives a shortage action instead of the confirmation.
			if (_itemData.rest > 0)
			{
				UIManager.SetObjectToGrey(_btnBuyItem.gameObject, false);
				_btnBuyItem.isEnabled = true;
				EventDelegate.Set(_btnBuyItem.onClick, OnPushBuyButton);
				
				// アイテムの数が足りなければ足りないよ文言を入れる
				if (nowUserItemCount < _itemData.require_item_num)
				{
					// Clear removes the buy handler just set, so only the shortage action remains;
					// goods id 1001 shows a message dialog and any other goods opens a jump tip.
					_btnBuyItem.onClick.Clear();
					
					// 橙石だったら別の文言
					if (_itemData.RequireUserGoodsId != 1001)
					{
						EventDelegate.Set(_btnBuyItem.onClick, () =>
						{
							NtJumpTipsMgr.GetInstance().OpenJumpTips(NtJumpTipsMgr.JumpType.YiTai);
						});
					}
					else
					{
						EventDelegate.Set(_btnBuyItem.onClick, () =>
						{
							UIManager.GetInstance().CreateConfirmationDialog(
								Data.SystemText.Get("Nt_Shop_069"), "");
						});
					}
				}
			}
			else
			{
				UIManager.SetObjectToGrey(_btnBuyItem.gameObject, true);
				_btnBuyItem.isEnabled = false;
			}
		}

		/// <summary>
		/// 購入ボタンを押したの処理
		/// </summary>
		public void OnPushBuyButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);   // SE再生

			// 購入ボタンを押したときの処理を呼び出す
			_buyBtnCallBack.Call(_itemData);
		}
	}
}
