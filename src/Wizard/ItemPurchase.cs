/*
 * Drives a shop page where goods are exchanged for other goods. Init fetches the purchase list
 * from the server, then CreateItemView preloads the needed textures and builds a recycled scroll
 * view of plates. Each plate reports a press of its buy button through OnPushBuyButton, which
 * opens a confirmation dialog whose accept action sends the purchase request. After a successful
 * purchase the list is fetched again and compared with a snapshot by purchase_id, to choose
 * between rebuilding the view and refreshing the existing plates in place. _itemDataList,
 * _plateList and _loadedResourceList are shared by these steps, and the loaded textures are
 * released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Zenvalor;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.ItemPurchase;

namespace Wizard
{
	/// <summary>
	/// 御用達ショップのページコンポーネント
	/// </summary>
	public class ItemPurchase : MonoBehaviour
	{
		/// <summary>
		/// 一覧用にいくつのオブジェクトを生成するか
		/// </summary>
		private const int PRODUCT_SCROLL_OBJECT_NUM = 5;
		
		/// <summary>
		/// 購入に成功した時のダイアログの深度
		/// </summary>
		private const int DEPTH_PURCHASE_SUCCESS_DIALOG = 100;
		
		/// <summary>
		/// Shows the user's red ether count from PlayerStaticData, refreshed by UserItemCountUpdate
		/// on init and after each purchase.
		/// </summary>
		[SerializeField] private UILabel _redEtherLabel;

		/// <summary>
		/// Shows the held count of goods id 1001, refreshed together with the red ether label.
		/// </summary>
		[SerializeField] private UILabel _premierOrbOrbPieceLabel;
		
		/// <summary>
		/// スクロールビュー
		/// </summary>
		[SerializeField] private UIScrollView _scrollView;

		/// <summary>
		/// 個別アイテムプレートを格納
		/// </summary>
		[SerializeField] private UIWrapContent _wrapContent;

		/// <summary>
		/// スクロールバーのWrapContent
		/// </summary>
		[SerializeField] private UIScrollBarWrapContent _scrollBarWrapContent;
		
		/// <summary>
		/// ScrollViewのサイズを更新する
		/// </summary>
		[SerializeField] private WrapContentsScrollBarSize _wrapContentScrollBarSize;
		
		/// <summary>
		/// 個別アイテムプレートの原本
		/// </summary>
		[SerializeField] private GameObject _itemPlateOriginal;

        /// <summary>
        /// 購入時に確認を促すダイアログのプレハブ（引継ぎなし用）
        /// </summary>
        [SerializeField] private PurchaseConfirm _prefabConfirmDialog;

		/// <summary>
		/// アイテムが一つもない時の表示
		/// </summary>
		[SerializeField] private UILabel _labelNoItem;
		
		/// <summary>
		/// アイテムデータのリスト
		/// </summary>
		private List<ItemPurchaseData> _itemDataList;
		
		/// <summary>
		///個別アイテムプレートを格納 
		/// </summary>
		private List<ItemPurchasePlate> _plateList = new List<ItemPurchasePlate>();

		/// <summary>
		/// ロードしたリソース
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		/// <summary>
		/// 購入時にタップしたデータ
		/// </summary>
		private ItemPurchaseData _purchaseItemData;
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(Action onInitFinCallBack)
		{
			_labelNoItem.gameObject.SetActive(false);
			
			// The template stays hidden; copies made from it in CreateScrollView are activated
			// only after a frame has passed.
			_itemPlateOriginal.gameObject.SetActive(false);
			// Links the scroll bar to the same wrap content, so it follows the recycled list.
			_scrollBarWrapContent.m_WrapContents = _wrapContent;
			
			// The success callback reads the list from Data.ItemPurchaseInfo rather than from the
			// result code, so the view is built only after the request finishes, and
			// onInitFinCallBack runs once the view is done.
			StartConnectItemPurchaseInfo(code =>
			{
				_itemDataList = Data.ItemPurchaseInfo.itemPurchaseList;
				CreateItemView(onInitFinCallBack);
			});
			
			// Runs at once without waiting for the request, so the counts appear before the list
			// does.
			UserItemCountUpdate();
		}

		/// <summary>
		/// 表示アイテムの更新処理
		/// </summary>
		private void CreateItemView(Action onFinCallBack = null)
		{
			// With an empty list, the scroll view and scroll bar are hidden, the empty label is
			// shown, and the callback fires at once with nothing loaded.
			if (_itemDataList.Count <= 0)
			{
				_labelNoItem.gameObject.SetActive(true);
				_scrollView.gameObject.SetActive(false);
				_scrollBarWrapContent.gameObject.SetActive(false);
				
				onFinCallBack.Call();
				return;
			}
			
			_labelNoItem.gameObject.SetActive(false);
			_scrollView.gameObject.SetActive(true);
			_scrollBarWrapContent.gameObject.SetActive(true);

			// Textures are loaded before any plate is built, because each plate fetches its
			// thumbnail with a synchronous LoadObject in UpdateDisplay.
			StartCoroutine(LoadImages(() =>
			{
				StartCoroutine(CreateScrollView(onFinCallBack));
			}));
		}
		
		/// <summary>
		/// お得情報の情報取得を開始する
		/// </summary>
		private void StartConnectItemPurchaseInfo(Action<NetworkTask.ResultCode> callbackOnSuccess)
		{
			ItemPurchaseInfoTask ItemPurchaseInfoTask = new ItemPurchaseInfoTask();
			StartCoroutine(Toolbox.NetworkManager.Connect(ItemPurchaseInfoTask, callbackOnSuccess, (Action<NetworkTask.ResultCode>)null,
				(Action<int>)null, true, false, true, true));
		}
		
		/// <summary>
		/// 画像を読み込む
		/// </summary>
		/// <returns></returns>
		private IEnumerator LoadImages(Action callBack = null)
		{
            var resManager = Cute.Toolbox.ResourcesManager;
			var assetList = new List<string>();
			// Collects each distinct path not loaded before; for example, three items sharing one
			// texture add a single path, and a later rebuild adds only paths that are new.
			for (var i = 0; i < _itemDataList.Count; ++i)
			{
				var data = _itemDataList[i];
				var path = resManager.GetAssetTypePath(data.textureName, Cute.ResourcesManager.AssetLoadPathType.Item);
				if (!assetList.Contains(path) && !_loadedResourceList.Contains(path))
				{
					assetList.Add(path);
				}
                
                // A card pack ticket cost also needs its pack icon, which OnPushBuyButton later
                // loads under the same asset name.
                if (IsCardPackTicket(data.require_item_type, data.RequireUserGoodsId))
                {
                    var assetName = $"card_pack_{data.RequireUserGoodsId}_icon";
                    var ticketPath = resManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack);
                    
                    if (!assetList.Contains(ticketPath) && !_loadedResourceList.Contains(ticketPath))
    				{
    					assetList.Add(ticketPath);
    				}
                }
			}

			// Paths are recorded as loaded only after the group load has completed, and the load
			// is skipped entirely when nothing new is needed.
			if (assetList.Count > 0)
			{
				yield return StartCoroutine(resManager.LoadAssetGroupAsync(assetList));
				_loadedResourceList.AddRange(assetList);
			}

			callBack.Call();
		}

		/// <summary>
		/// 画像を破棄
		/// </summary>
		private void UnloadImages()
		{
			if (null != _loadedResourceList)
			{
				// Setting the list to null makes a second call do nothing.
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList = null;
			}
		}
		
		/// <summary>
		/// スクロールビューの作成
		/// </summary>
		/// <param name="onFinishCallback"></param>
		/// <returns></returns>
		private IEnumerator CreateScrollView(Action onFinishCallback = null)
		{
			// The wrap content is hidden while plates are replaced and is shown again only after
			// the new plates and index range are set.
			_wrapContent.gameObject.SetActive(false);
			
			// Plates from an earlier build are destroyed, since CreateItemView runs again when the
			// lineup changes after a purchase.
			if (_plateList.Count > 0)
			{
				for (var i = 0; i < _plateList.Count; ++i)
				{
					Destroy(_plateList[i].gameObject);
				}
				_plateList.Clear();
			}

			// A single item gets one plate directly under the scroll view with wrapping disabled,
			// so its data is set here rather than through OnInitializeItem.
			if (_itemDataList.Count == 1)
			{
				_wrapContent.enabled = false;
				var scrollPlate = NGUITools.AddChild(_scrollView.gameObject, _itemPlateOriginal)
					.GetComponent<ItemPurchasePlate>();
				scrollPlate._buyBtnCallBack = OnPushBuyButton;
				scrollPlate.SetData(0);
				_plateList.Add(scrollPlate);
			}
			else
			{
				_wrapContent.enabled = true;
				for (var i = 0; i < _itemDataList.Count; ++i)
				{
					// At most PRODUCT_SCROLL_OBJECT_NUM (5) plates are created; with 8 items,
					// those five are reused as the list scrolls.
					if (i >= PRODUCT_SCROLL_OBJECT_NUM)
					{
						break;
					}
					var scrollPlate = NGUITools.AddChild(_wrapContent.gameObject, _itemPlateOriginal)
						.GetComponent<ItemPurchasePlate>();
					scrollPlate._buyBtnCallBack = OnPushBuyButton;
					_plateList.Add(scrollPlate);
				}
			}
			
			// Waits one frame, so the plates passed to Destroy, which Unity removes at frame end,
			// are gone before the new ones are shown.
			yield return null;

			for (var i = 0; i < _plateList.Count; ++i)
			{
				_plateList[i].gameObject.SetActive(true);
			}
			
			// Indices run from 0 downward, so realIndex 0 is the first item; with 4 items the
			// range is -3 to 0.
			_wrapContent.minIndex = -(_itemDataList.Count - 1);
			_wrapContent.maxIndex = 0;
			_wrapContent.onInitializeItem = OnInitializeItem;
			_wrapContent.gameObject.SetActive(true);

			ResetScrollView();
			onFinishCallback.Call();
		}
		
		/// <summary>
		/// スクロールビューの初期化
		/// </summary>
		private void ResetScrollView()
		{
			// Resizes the scroll bar first, then sorts the plates, returns the view to its start,
			// and lets WrapContent assign data to each plate through OnInitializeItem.
			_wrapContentScrollBarSize.ContentUpdate();
			_wrapContent.SortBasedOnScrollMovement();
			_scrollView.ResetPosition();
			_wrapContent.WrapContent();
		}
		
		/// <summary>
		/// インデックス初期化
		/// </summary>
		private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
			// realIndex is negated to get the list index; for example, realIndex -2 shows item 2,
			// while a positive or past-the-end value hides the plate.
			var tempIndex = -realIndex;
			if (tempIndex >= _itemDataList.Count || tempIndex < 0)
			{
				go.SetActive(false);
				return;
			}
			
			go.SetActive(true);
			go.GetComponent<ItemPurchasePlate>().SetData(tempIndex);
		}
		
		/// <summary>
		/// 破棄時の処理
		/// </summary>
		private void OnDestroy()
		{
			UnloadImages();
		}

		/// <summary>
		/// 購入ボタンを押したときの処理
		/// </summary>
		private void OnPushBuyButton(ItemPurchaseData itemData)
		{
			// 念のためnullcheck
			if (itemData is null)
			{
				return;
			}
			
			var event1 = new EventDelegate(new EventDelegate.Callback(() =>
			{
				// Stored only on confirmation, so OnSuccessItemPurchaseBuy can name the purchased
				// item.
				_purchaseItemData = itemData;
				var itemPurchaseTask = new ItemPurchaseBuyTask();
				itemPurchaseTask.SetParameter(itemData.purchase_id, itemData.rest);
				StartCoroutine(Toolbox.NetworkManager.Connect(itemPurchaseTask,
					OnSuccessItemPurchaseBuy, null, null, true, false, true, true));
			}));

			DialogBase dialog = ShopCommonUtility.CreateBasePopupPurchaseConfirm(event1);

			//引継ぎ無しで課金立て替えの  購入しますか？  ダイアログ
			PurchaseConfirm obj = Instantiate<PurchaseConfirm>(_prefabConfirmDialog);
			dialog.SetObj(obj.gameObject);
			dialog.SetTitleLabel(Data.SystemText.Get("Shop_0135"));
			string messageText = Data.SystemText.Get("Shop_0101", new string[] { itemData.purchase_name });
			// The user's current holding of the cost goods is passed to the dialog together with
			// the required amount.
			int haveItemCount = PlayerStaticData.GetHaveUserGoods(itemData.require_item_type, itemData.RequireUserGoodsId);
			
			if (IsCardPackTicket(itemData.require_item_type, itemData.RequireUserGoodsId))
			{
                var assetName = $"card_pack_{itemData.RequireUserGoodsId}_icon";
                // The icon was preloaded by LoadImages under the same asset name, so it can be
                // loaded synchronously here.
                var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, true);
                var texture = Cute.Toolbox.ResourcesManager.LoadObject(path) as Texture;
				
				obj.SetConfirmDialog(itemData.require_item_num, messageText, haveItemCount, itemData.require_item_type, itemData.RequireUserGoodsId, texture);
			}
			else
			{
				obj.SetConfirmDialog(itemData.require_item_num, messageText, haveItemCount, itemData.require_item_type, itemData.RequireUserGoodsId);
			}
		}
		
		/// <summary>
		/// カードパック引換券かどうか
		/// </summary>
		private bool IsCardPackTicket(UserGoods.Type itemType, long userGoodsId)
		{
			// Only Item-type goods can be card pack tickets; for those, the goods id is cast to
			// int to look up the item type.
			if (itemType != UserGoods.Type.Item)
			{
				return false;
			}
			
			var itemId = (int)userGoodsId;
			
			if (Item.GetItemType(itemType, itemId) != Wizard.Item.Type.CardPackTicket)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// 購入処理の成功通信時処理
		/// </summary>
		/// <param name="e"></param>
		private void OnSuccessItemPurchaseBuy(NetworkTask.ResultCode e)
		{
			MyPageMenu.Instance.UpdateCrystalCount();
			MyPageMenu.Instance.UpdateRupyCount();
			
			// The success dialog is given panel depth DEPTH_PURCHASE_SUCCESS_DIALOG (100).
			ShopCommonUtility.CreatePurchaseSuccess(_purchaseItemData.purchase_name).
				SetPanelDepth(DEPTH_PURCHASE_SUCCESS_DIALOG);
			
			// 購入が完了したので情報を更新
			var oldItemDataList = new List<ItemPurchaseData>(_itemDataList);
			StartConnectItemPurchaseInfo((code) =>
			{
				// 表示アイテムの整合性チェック
				var errorCheck = false;
				// A different item count, or a different purchase_id at any position, counts as a
				// lineup change.
				if (oldItemDataList.Count != _itemDataList.Count)
				{
					errorCheck = true;
				}
				else
				{
					for (var i = 0; i < _itemDataList.Count; i++)
					{
						var beforeData = oldItemDataList[i];
						var afterData = _itemDataList[i];
						
						// ラインナップ変更があったらアイテムを再描画
						if (beforeData.purchase_id != afterData.purchase_id)
						{
							errorCheck = true;
							break;
						}
					}
				}

				// A lineup change rebuilds the whole view; otherwise each plate rereads its entry
				// from Data.ItemPurchaseInfo by its stored index, for example to show a lower
				// rest.
				if (errorCheck)
				{
					CreateItemView();
				}
				else
				{
					for (var i = 0; i < _plateList.Count; i++)
					{
						_plateList[i].UpdatePlate();
					}
				}

				UserItemCountUpdate();
			});
		}
		
		/// <summary>
		/// ユーザーアイテムの数に変更があったら更新する
		/// </summary>
		private void UserItemCountUpdate()
        {
            // Both counts come from PlayerStaticData, so they show what the latest response stored
            // there.
            _redEtherLabel.text = PlayerStaticData.UserRedEtherCount.ToString();
			_premierOrbOrbPieceLabel.text = PlayerStaticData.GetItemNum(1001).ToString();
		}
	}
}
