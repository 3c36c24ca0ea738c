/*
 * Shows purchase rewards in a paged dialog. Create instantiates one of four prefabs, chosen by
 * layout and by whether there are fewer than 10 rewards, and wraps it in a closable dialog.
 * Initialize picks the starting page and shows a loading indicator. It then runs a coroutine that
 * loads item, sleeve and emblem assets, then card objects, and only afterwards builds one item per
 * reward and shows the page. Pages turn through prev/next buttons or a horizontal drag, both wired
 * only when there is more than one page. OnDestroy destroys the card objects and releases the
 * asset paths this dialog loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class PurchaseRewardDialog : MonoBehaviour 
	{
		const float FLICK_MARGIN = 70f; // ドラッグ判定基準(70px以上)

		const int CARD_OBJECT_DEPTH = 23; // カードに設定されているdepthはポップアップが呼ばれるUIからの相対値
		/// <summary>
		/// Unlike the other widgets, which are offset by CARD_OBJECT_DEPTH, the card texture gets
		/// this as an absolute depth.
		/// </summary>
		const int CARD_TEXTURE_DEPTH = 21;

		/// <summary>
		/// This is the size of the BoxCollider added to each card object so it can receive clicks
		/// and drags.
		/// </summary>
		readonly Vector3 CARDOBJECT_COLLIDER_SIZE = new Vector3(175f, 230f, 1f);

		[SerializeField] UIGrid _itemGrid;
		[SerializeField] GameObject _purchaseRewardItemOriginal;
		/// <summary>
		/// This must be at least 1, since InitializePage divides by it and ShowPage multiplies by
		/// it.
		/// </summary>
		[SerializeField] int _rewardNumParPage;	// 1ページあたりの報酬表示件数
		[SerializeField] UIButton _btnPrevPage;	// １つ前ページ移動ボタン
		[SerializeField] UIButton _btnNextPage;	// 次ページ移動ボタン
		[SerializeField] BoxCollider _flickCollider;	// フリック操作受付
		[SerializeField] UIPageIndicator _indicator;
		[SerializeField] GameObject _centerLine;
		[SerializeField] GameObject _attachPointBottom; // 下側にオブジェクトを付けたい場合

		/// <summary>
		/// Page indices are 1-based; the page range is 1 to _lastPageIndex.
		/// </summary>
		int _currentPageIndex = 1;
		int _lastPageIndex = 1;

		/// <summary>
		/// These are reward item objects in reward order; page n shows indices
		/// (n-1)*_rewardNumParPage up to the next page's start.
		/// </summary>
		List<GameObject> _rewardObjectsList = new List<GameObject>();
		bool _flickStart = false;

		/// <summary>
		/// This stays null until SetCardObj runs, and it stays null when no reward is a card.
		/// </summary>
		List<UIBase_CardManager.CardObjData> _cardObjList = null;
		CardDetailUI _cardDetail = null;
		/// <summary>
		/// These are asset paths loaded by this dialog; OnDestroy removes them as a group.
		/// </summary>
		protected List<string> _loadedResourceList = new List<string>();
		string _detailDialogTitleOverride = null;

		const string PATH_NORMAL_LAYOUT = "UI/layoutParts/Dialog/PurchaseRewardDialog";
		const string PATH_LAYOUT_10 = "UI/layoutParts/Dialog/PurchaseRewardDialog10";
		
		const string PATH_NORMAL_LAYOUT_TITLE_BOTTOM = "UI/layoutParts/Dialog/PurchaseRewardDialogTitleBottom";
		const string PATH_LAYOUT_10_TITLE_BOTTOM = "UI/layoutParts/Dialog/PurchaseRewardDialog10TitleBottom";

		public enum Layout
		{
			NORMAL = 0,
			TITLE_BOTTOM = 1,
		}

		DialogBase _dialog;
	
		bool IsFirstPage
		{
			get
			{
				return _currentPageIndex <= 1;
			}
		}

		bool IsLastPage
		{
			get
			{
				return _currentPageIndex >= _lastPageIndex;
			}
		}

		static string GetPrefabPath(List<PurchaseRewardInfo> purchaseRewardsList , Layout layout)
		{
			// Fewer than 10 rewards use the normal prefab and 10 or more use the 10 variant;
			// TITLE_BOTTOM picks the title-bottom version of either.
			if (layout == Layout.TITLE_BOTTOM)
			{
				return purchaseRewardsList.Count < 10
					? PATH_NORMAL_LAYOUT_TITLE_BOTTOM
					: PATH_LAYOUT_10_TITLE_BOTTOM;
			}
			else
			{
				return purchaseRewardsList.Count < 10
					? PATH_NORMAL_LAYOUT
					: PATH_LAYOUT_10;
			}
		}
		
		/// <summary>
		/// 購入報酬ダイアログ作成
		/// </summary>
		/// <param name="purchaseRewardsList">購入報酬リスト</param>
		/// <param name="cardDetail">UIからカード詳細を開くので渡す</param>
		/// <param name="useLargeDetailDialog">新しいカード詳細を使いたい時はここはtrue</param>
		/// <param name="attachBottomObj">Dialogの下に追加するオブジェクト</param>
		public static DialogBase Create(List<PurchaseRewardInfo> purchaseRewardsList, CardDetailUI cardDetail, bool useLargeDetailDialog = false, Layout layout = Layout.NORMAL, GameObject attachBottomObj = null, string detailDialogTitleOverride = null)
		{
			var purchaseRewardDialog = ((GameObject)Instantiate(Resources.Load(GetPrefabPath(purchaseRewardsList, layout)))).GetComponent<PurchaseRewardDialog>();
			// CreateDialog runs first so that _dialog exists to be returned at once, while
			// Initialize's loading coroutine keeps running afterwards.
			purchaseRewardDialog.CreateDialog();
			purchaseRewardDialog.Initialize(purchaseRewardsList, cardDetail, useLargeDetailDialog, attachBottomObj, detailDialogTitleOverride);

			return purchaseRewardDialog._dialog;
		}

		void CreateDialog()
		{
			// The dialog is size M with a close button and a fixed title text, and it holds this
			// dialog's GameObject as its content.
			_dialog = UIManager.GetInstance().CreateDialogClose(false);
			_dialog.SetSize(DialogBase.Size.M);
			_dialog.SetTitleLabel(Data.SystemText.Get("Shop_0142"));
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			_dialog.SetObj(gameObject);
		}
		
		void Initialize(List<PurchaseRewardInfo> purchaseRewardsList, CardDetailUI cardDetail, bool useLargeDetailDialog, GameObject attachBottomObj, string detailDialogTitleOverride)
		{
			_detailDialogTitleOverride = detailDialogTitleOverride;
			
			if (attachBottomObj != null)
			{
				// The extra object is reparented under the bottom attach point, with position and
				// scale reset so it sits at that point.
				attachBottomObj.transform.parent = _attachPointBottom.transform;
				attachBottomObj.transform.localPosition = Vector3.zero;
				attachBottomObj.transform.localScale = Vector3.one;
			}

			_cardDetail = cardDetail;

			InitializePage(purchaseRewardsList);

			// This loading indicator is closed only in the completion callback, after all assets
			// and card objects have loaded.
			UIManager.GetInstance().createInSceneCenterLoading(false, false);

			StartCoroutine(LoadResources(purchaseRewardsList, () =>
			{
				SetRewards(purchaseRewardsList, useLargeDetailDialog);
				ShowPage(_currentPageIndex);
				UIManager.GetInstance().closeInSceneCenterLoading();
			}));
		}

		void SetRewards(List<PurchaseRewardInfo> purchaseRewardsList, bool useLargeDetailDialog)
		{
			int rewardNum = purchaseRewardsList.Count;
			for (int i = 0; i < rewardNum; i++)
			{
				GameObject itemObj = NGUITools.AddChild(_itemGrid.gameObject, _purchaseRewardItemOriginal.gameObject);
				PurchaseRewardInfo purchaseRewardInfo = purchaseRewardsList[i];
				// Only the first entry of each reward's RewardInfoList decides the item shown;
				// card rewards get the card object preloaded by LoadCardObject.
				ShopCommonRewardInfo rewardInfo = purchaseRewardInfo.RewardInfoList[0];
				PurchaseRewardItem rewardItem = itemObj.GetComponent<PurchaseRewardItem>();
				if ((UserGoods.Type)rewardInfo.Type == UserGoods.Type.Card)
				{
					GameObject cardObj = GetCardObj(rewardInfo.UserGoodsId);
					rewardItem.SetUserGoods(purchaseRewardInfo, useLargeDetailDialog, cardObj);
				}
				else
				{
					rewardItem.SetUserGoods(purchaseRewardInfo, useLargeDetailDialog);
				}
				rewardItem.DetailDialogTitleOverride = _detailDialogTitleOverride;
				_rewardObjectsList.Add(itemObj);
			}

			// One to three items scale by 1.5 and four items by 1.25. Grid cells grow by 1.5 for
			// one or two items and by 1.25 for three. With five or more items, nothing is scaled.
			if (rewardNum <= 4)
			{
				float scale = (rewardNum <= 3) ? 1.5f : 1.25f;
				foreach (var rewardObj in _rewardObjectsList)
				{
					rewardObj.GetComponent<PurchaseRewardItem>().SetScale(scale);
				}

				if (rewardNum <= 3)
				{
					float cellSizeScale = (rewardNum == 3) ? 1.25f : 1.5f;
					_itemGrid.cellWidth *= cellSizeScale;
					_itemGrid.cellHeight *= cellSizeScale;
				}
			}
		}

		void InitializePage(List<PurchaseRewardInfo> rewardsList)
		{
			// For example, 11 rewards at 5 per page gives (10/5)+1 = 3 pages; 0 rewards gives
			// (-1/5)+1 = 1, because integer division truncates toward zero.
			_lastPageIndex = ((rewardsList.Count - 1) / _rewardNumParPage) + 1;

			// The default is the last page. If any reward has IsGet false, the page of the first
			// such reward is used instead; for example, index 7 at 5 per page gives page 2.
			_currentPageIndex = _lastPageIndex;
			// 初めて受け取るアイテムを含むページを表示
			for (int i = 0; i < rewardsList.Count; i++)
			{
				if (!rewardsList[i].IsGet)
				{
					_currentPageIndex = (i / _rewardNumParPage) + 1;
					break;
				}
			}

			_indicator.Init(_lastPageIndex, 1);

			// Drag and button handlers are added only for multiple pages; ShowPage also hides the
			// buttons at either end.
			if (_lastPageIndex > 1)
			{
				_flickCollider.gameObject.SetActive(true);
				UIEventListener.Get(_flickCollider.gameObject).onDragStart += OnDragStart;
				UIEventListener.Get(_flickCollider.gameObject).onDrag += OnDrag;

				UIEventListener.Get(_btnPrevPage.gameObject).onClick += (GameObject g) =>
				{
					ShowPrevPage();
				};
				UIEventListener.Get(_btnNextPage.gameObject).onClick += (GameObject g) =>
				{
					ShowNextPage();
				};
			}
			// With four or fewer rewards the grid is centred on its origin and the centre line is
			// hidden.
			if (rewardsList.Count <= 4)
			{
				_itemGrid.transform.localPosition = Vector3.zero;
				_itemGrid.pivot = UIWidget.Pivot.Center;
				_centerLine.SetActive(false);
			}
		}

		void ShowPage(int pageIndex)
		{
			_currentPageIndex = pageIndex;

			for (int i = 0; i < _rewardObjectsList.Count; i++)
			{
				_rewardObjectsList[i].gameObject.SetActive(false);
			}
			// For example, page 3 at 5 per page over 11 items gives start 10 and end min(15, 11) =
			// 11, so one item is shown.
			int start = (_currentPageIndex - 1) * _rewardNumParPage; //配列番号は0から開始なので現在のページを-1。

			int end = Mathf.Min(start + _rewardNumParPage, _rewardObjectsList.Count);//境界外アクセスがないよう調整
			for (int i = start; i < end; i++)
			{//ページに表示するものをtrueに
				_rewardObjectsList[i].gameObject.SetActive(true);
			}
			_itemGrid.Reposition();

			// ページ送りボタンの表示、非表示
			_btnPrevPage.gameObject.SetActive(!IsFirstPage);
			_btnNextPage.gameObject.SetActive(!IsLastPage);

			// ページ数表示を更新
			_indicator.UpdateIndicator(_currentPageIndex);
		}

		void ShowPrevPage()
		{
			// At either end the call returns before the slide sound, so extra taps or flicks do
			// nothing.
			if (IsFirstPage)
			{
				return;
			}

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			ShowPage(_currentPageIndex - 1);
		}

		void ShowNextPage()
		{
			if (IsLastPage)
			{
				return;
			}

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			ShowPage(_currentPageIndex + 1);
		}

		void OnDragStart(GameObject obj)
		{
			_flickStart = true;
		}

		void OnDrag(GameObject obj, Vector2 dir)
		{
			if (!_flickStart)
			{
				return;
			}

			// Each drag event's x is checked on its own against the margin. A rightward drag goes
			// to the previous page and a leftward one to the next. Clearing _flickStart limits one
			// drag to one page turn until the next drag start.
			if (dir.x >= FLICK_MARGIN)
			{
				_flickStart = false;
				ShowPrevPage();
			}
			else if (dir.x <= -FLICK_MARGIN)
			{
				_flickStart = false;
				ShowNextPage();
			}
		}

		IEnumerator LoadResources(List<PurchaseRewardInfo> purchaseRewardsList, System.Action onFinish)
		{
			List<string> rewardPathList = new List<string>();
			// Asset paths are gathered for items, sleeves and emblems only; card rewards leave
			// path empty and are loaded separately. Paths already in this batch or already loaded
			// are skipped.
			for (int i = 0; i < purchaseRewardsList.Count; i++)
			{
				for (int j = 0; j < purchaseRewardsList[i].RewardInfoList.Count; j++)
				{
					ShopCommonRewardInfo rewardInfo = purchaseRewardsList[i].RewardInfoList[j];
					string path = string.Empty;

					switch ((UserGoods.Type) rewardInfo.Type)
					{
						case UserGoods.Type.Item:
							string itemImageName = UserGoods.GetUserGoodsImageName(UserGoods.Type.Item, rewardInfo.UserGoodsId);
							path = Toolbox.ResourcesManager.GetAssetTypePath(itemImageName, Cute.ResourcesManager.AssetLoadPathType.Item);
							break;
						case UserGoods.Type.Sleeve:
							long sleeveId = Toolbox.ResourcesManager.GetExistingSleeveId(rewardInfo.UserGoodsId);
							path = Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture);
							Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveId);
							if (sleeve.IsPremiumSleeve)
							{
								// Premium sleeves append extra paths straight into rewardPathList
								// through the card manager.
								UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath(ref rewardPathList, sleeve);
							}
							break;
						case UserGoods.Type.Emblem:
							path = Toolbox.ResourcesManager.GetAssetTypePath(rewardInfo.UserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
							break;
					}

					if (path != string.Empty && !rewardPathList.Contains(path) && !_loadedResourceList.Contains(path))
					{
						rewardPathList.Add(path);
					}
				}
			}

			// アイテム・スリーブ・エンブレムのリソースをロード
			yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(rewardPathList));

			// Recording the paths here lets OnDestroy release exactly what this dialog loaded.
			_loadedResourceList.AddRange(rewardPathList);
			
			// カードオブジェクトのロード
			yield return StartCoroutine(LoadCardObject(purchaseRewardsList));

			onFinish.Call();
		}

		IEnumerator LoadCardObject(List<PurchaseRewardInfo> purchaseRewardsList)
		{
			List<int> cardIdList = GetCardIdList(purchaseRewardsList);
			// With no card rewards, nothing is loaded and _cardObjList stays null; SetRewards
			// calls GetCardObj only for card rewards, so the list is not read.
			if (cardIdList.Count == 0)
			{
				yield break;
			}
			
			UIBase_CardManager uiCardMgr = UIManager.GetInstance().getUIBase_CardManager();
			int cardLayer = LayerMask.NameToLayer("MyPage");
            UIManager.GetInstance().CardLoadSelect(gameObject, cardIdList, cardLayer);
			// カードオブジェクトのロードが終わるまで
			while (!uiCardMgr.getCreateEndFlag() || !uiCardMgr.isAssetAllReady)
			{
				yield return null;
			}

			// 全てのカードオブジェクトの取得が完了
			SetCardObj();
		}
		
		/// <summary>
		/// This collects distinct card ids in order of first appearance across every reward's
		/// RewardInfoList.
		/// </summary>
		List<int> GetCardIdList(List<PurchaseRewardInfo> purchaseRewardsList)
		{
			List<int> cardIdList = new List<int>();
			for (int i = 0; i < purchaseRewardsList.Count; i++)
			{
				PurchaseRewardInfo info = purchaseRewardsList[i];
				for (int j = 0; j < info.RewardInfoList.Count; j++)
				{
					ShopCommonRewardInfo rewardInfo = info.RewardInfoList[j];
					if (rewardInfo.Type == (int) UserGoods.Type.Card && !cardIdList.Contains((int) rewardInfo.UserGoodsId))
					{
						cardIdList.Add((int) rewardInfo.UserGoodsId);
					}
				}
			}

			return cardIdList;
		}

		void SetCardObj()
		{
			// Each card object from the UI manager's list is prepared here. It is hidden, its
			// number and new label are turned off, and every texture and label depth is shifted by
			// CARD_OBJECT_DEPTH. It also gets a collider and a click that opens the card detail.
			_cardObjList = UIManager.GetInstance().getCardList2DObjs();
			if (_cardObjList == null)
			{
				return;
			}

			for (int i = 0; i < _cardObjList.Count; i++)
			{
				GameObject cardObj = _cardObjList[i].CardObj;
				if (null == cardObj)
				{
					continue;
				}
				cardObj.SetActive(false);
				CardListTemplate card = cardObj.GetComponent<CardListTemplate>();
				card.HideNum();
				card._newLabel.gameObject.SetActive(false);

				var textures = cardObj.GetComponentsInChildren<UITexture>(true);
				foreach  (var tex in textures)
				{
					tex.depth = tex.depth + CARD_OBJECT_DEPTH;
				}

				var labels = cardObj.GetComponentsInChildren<UILabel>(true);
				foreach (var la in labels)
				{
					la.depth = la.depth + CARD_OBJECT_DEPTH;
				}

				card._frameSprite.depth = CARD_OBJECT_DEPTH;
				card._cardTexture.depth = CARD_TEXTURE_DEPTH;

				cardObj.AddComponent<BoxCollider>().size = CARDOBJECT_COLLIDER_SIZE;
				UIEventListener.Get(cardObj).onClick = _cardDetail.OnPushCardDetailOn;
				// Cards also forward drags so that a flick starting on a card still turns the
				// page.
				if (_lastPageIndex > 1)
				{
					UIEventListener.Get(cardObj).onDragStart += OnDragStart;
					UIEventListener.Get(cardObj).onDrag += OnDrag;
				}
			}
		}

		GameObject GetCardObj(long userGoodsId)
		{
			GameObject cardObj = null;
			// This is a linear search matching the card's ids against the reward's UserGoodsId; it
			// returns null when no card object matches.
			for (int i = 0; i < _cardObjList.Count; i++)
			{
				if (_cardObjList[i] != null && userGoodsId == _cardObjList[i].ids)
				{
					cardObj = _cardObjList[i].CardObj;
					break;
				}
			}
			return cardObj;
		}

		void OnDestroy()
		{
			// The card objects came from the UI manager but are destroyed here, and the list is
			// cleared with them.
			if (_cardObjList != null)
			{
				for (int i = 0; i < _cardObjList.Count; i++)
				{
					Destroy(_cardObjList[i].CardObj.gameObject);
				}
				_cardObjList.Clear();
			}
			
			if (_loadedResourceList.Count > 0)
			{
				Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}
	}
}
