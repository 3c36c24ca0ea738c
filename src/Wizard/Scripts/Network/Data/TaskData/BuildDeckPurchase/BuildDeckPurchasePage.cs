/*
 * Runs the shop page that sells prebuilt decks grouped into series. On open it requests purchase
 * info from the server, loads ticket icons and series images, builds a drum-roll series selector
 * and selects a starting series. Selecting a series loads that series' product thumbnails through
 * a four-entry cache and fills a wrapped list of plates. A purchase goes from a choose-payment
 * dialog to a confirm dialog and then a buy request. A successful buy shows lottery, reward and
 * completion dialogs and can lead into deck editing; after a buy or a result-code error the info
 * is reloaded and the drum roll rebuilt if the series list changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExternalPlugins;
using System;
using Cute;
using CuteGirl;

namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
	using static Cute.Toolbox;
	public class BuildDeckPurchasePage : BaseShopPurchasePage
	{
		//初期ページのインデックス
		private const int DEFAULT_INDEX = 0;
		//キャラデータ選択ダイアログのレイヤー名
		private const string LAYER_DIALOG_PRODUCT_DETAIL = "MyPage";
		//キャラデータ選択ダイアログのソートオーダー
		private const int SORTODER_DIALOG_PRODUCT_DETAIL = 2;
		//キャラデータ選択ダイアログのデプス
		private const int DEPTH_DIALOG_PRODUCT_DETAIL = 122 + 18;
		//報酬受け取りダイアログのレイヤー名
		private const string LAYER_DIALOG_PURCHASE_REWARD = "MyPage";
		//報酬受け取りダイアログのソートオーダー
		private const int SORTODER_DIALOG_PURCHASE_REWARD = 2;
		//報酬受け取りダイアログのデプス
		private const int DEPTH_DIALOG_PURCHASE_REWARD = 122 + 18;

		//--------- ダイアログ系 ここから ---------
		[SerializeField]
		private GameObject _prefabDialogSelectBuyMeans;
		[SerializeField]
		private PurchaseConfirm _prefabDialogPurchaseConfirm;
		[SerializeField]
		private BuildDeckDetailWindow _prefabDialogBuildDeckDetail;
		//--------- ダイアログ系 ここまで ---------

		//--------- カード詳細表示系 ここから ---------
		[SerializeField]
		private CardDetailUI _cardDetailPrefab;
		/// <summary>
		/// Created once in onFirstStart and parented to this page; shared by the card list and the
		/// reward dialog, and checked by IsGetOutOfScene.
		/// </summary>
		private CardDetailUI _cardDetail;
		[SerializeField]
		private UICardList _cardListPrefab;
		/// <summary>
		/// Passed to each deck detail window so it can show the product's cards.
		/// </summary>
		private UICardList _uiCardListClass;
		//--------- カード詳細表示系 ここまで ---------

		//--------- ドラムロール関係 ここから ---------
		[SerializeField]
		private ShopDrumrollScrollManager _drumrollManager;
		//--------- ドラムロール関係 ここまで ---------

		[SerializeField]
		private UIButton _btnSeriesRewards;

		/// <summary>
		/// Series currently shown; OnInitializeItem reads its productList and does nothing while it
		/// is still null.
		/// </summary>
		private BuildDeckSeriesPurchaseInfo _selectSeriesInfo;
		/// <summary>
		/// Set when a payment method is chosen, read by the confirm and success handlers, and
		/// cleared at the end of each reload.
		/// </summary>
		private BuildDeckProductInfo _purchaseProductInfo;
		/// <summary>
		/// These three deck fields are copied from the bought product in the completion dialog and
		/// consumed by SetUpDeckDataAndChangeViewDeckEdit.
		/// </summary>
		private int _purchaseDeckClassId;
		private List<int> _purchaseDeckCardIds;
		private string _purchaseDeckName = string.Empty;
		/// <summary>
		/// Set only through a plate's buy button; the automatic post-navigation dialog leaves it
		/// null.
		/// </summary>
		private BuildDeckPlate _selectPlate;

		/// <summary>
		/// Asset paths owned by this page (ticket icons and lottery textures); DisposeResource
		/// releases them on close and before each info load.
		/// </summary>
		private List<string> _loadResource = new List<string>();

		/// <summary>
		/// Each dialog field is checked for null before that dialog is created, so a second copy is
		/// not opened while one is held.
		/// </summary>
		private DialogBase _dialogPurchaseConfirm;
		private DialogBase _dialogSelectBuyMeans;
		private DialogBase _dialogProductDetail;
		private DialogBase _dialogCrystalShortage;

		private BuildDeckBuyTask _buyTask;
		/// <summary>
		/// Blocks a second buy request while one is in flight; every success, failure and
		/// result-code handler clears it.
		/// </summary>
		private bool _isBuyConnect;

		/// <summary>
		/// Static, so the request set by BuildDeckConfirmDialogShow outlives this page instance
		/// until the next info load consumes it.
		/// </summary>
		private static int _autoShowBuildDeckProductId;
		private static bool _autoShowBuildDeckEnable;

		/// <summary>
		/// Format picked in the format dialog; used for the empty-deck check and the new deck.
		/// </summary>
		private Format _deckCreateFormat;

		/// <summary>
		/// Set by a reload when the series list changed, so the next onSelectSeries skips the cache
		/// once and reloads thumbnails.
		/// </summary>
		private bool isReCreateDrumroll = false;
		/// <summary>
		/// Sent with every info request; set to the current series after a ticket purchase.
		/// </summary>
		private int _addShowSeriesId = 0;

		public override void onFirstStart()
		{
			_cardDetail = Instantiate(_cardDetailPrefab);
			_cardDetail.transform.parent = this.transform;
			_cardDetail.transform.localPosition = Vector3.zero;
			_cardDetail.transform.localScale = Vector3.one;
			// Detail view starts hidden on the "Detail" layer; the card list below reads that
			// layer back by name.
			_cardDetail.Initialize(LayerMask.NameToLayer("Detail"), CardMaster.CardMasterId.Default, null);
			_cardDetail.gameObject.SetActive(false);

			_uiCardListClass = Instantiate(_cardListPrefab).GetComponent<UICardList>() as UICardList;
			_uiCardListClass.SetActive(false);
			_uiCardListClass.Init(this.gameObject, _cardDetail, null, null, LayerMask.LayerToName(_cardDetail.gameObject.layer), true, null);
			_uiCardListClass.SetFormat(Format.Max, null);

			// The top bar's back action returns to the card shop.
			CreateTopBar(SystemText.Get("Shop_0116"), () => {
				MyPageMenu.Instance.GoToShopCard();
			});

			// Base setup runs after the detail view and card list exist.
			base.onFirstStart();
		}

		protected override void onOpen()
		{
			base.onOpen();
			_loadedResourceList = new List<string>();
			// Starts the load chain; the page reports ready only at the end of
			// OnBuildDeckInfoRequestFinished.
			StartGetBuildDeckInfo(OnBuildDeckInfoRequestFinished);
			SignAppearManager.GetInstance().RemoveSign("100020202");
		}

		protected override void onClose()
		{
			base.onClose();
			// Releases icons and lottery textures loaded while the page was open.
			DisposeResource();
		}

		private void DisposeResource()
		{
			ResourcesManager.RemoveAssetGroup(_loadResource);
			_loadResource.Clear();
		}

		/// <summary>
		/// Callbacks read the refreshed data from Wizard.Data.BuildDeckPurchaseInfo after this task
		/// finishes.
		/// </summary>
		private void StartGetBuildDeckInfo(Action<Cute.NetworkTask.ResultCode> callbackOnSuccess)
		{
			var task = new BuildDeckPurchaseInfoTask();
			task.SetParameter(_addShowSeriesId);
			StartCoroutine(NetworkManager.Connect(task, callbackOnSuccess));
		}

		private void StartBuyBuildDeck(ShopCommonUtility.SalesType costType, int id)
		{
			// Ignores taps while a buy request is in flight.
			if (_isBuyConnect)
			{
				return;
			}
			_isBuyConnect = true;

			//ローディングの表示
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

			// Kept in a field because the lottery and reward dialogs read its LotteryData,
			// RewardList and series rewards after success.
			_buyTask = new BuildDeckBuyTask();
			_buyTask.SetParameter(id, costType);
			// The cost type is captured so the success handler knows whether a ticket was spent.
			StartCoroutine(NetworkManager.Connect(_buyTask,
												(Cute.NetworkTask.ResultCode error) => { onSuccessPurchase(error, costType); },
												_OnFailurePurchase,
												_OnResultCodeError));
		}

		/// <summary>
		/// Chooses the series to show first: an auto-show product's series, then a one-shot value
		/// left by a scene transition, then the last purchased series. When the newest series
		/// (index 0) differs from the stored one, both stored ids move to it, so a new series is
		/// shown first. Example: stored 5, server newest 6, no transition value → both become 6 and
		/// 6 is returned.
		/// </summary>
		private int GetViewSeriesId()
		{
			int latestSeriesId = Wizard.Data.BuildDeckPurchaseInfo.seriesList[0]._seriesId;
			int userLatestSeriesId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LATEST_DECK_SERIES_ID);

			if (latestSeriesId != userLatestSeriesId)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LATEST_DECK_SERIES_ID, latestSeriesId);
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_DECK_SERIES_ID, latestSeriesId);
			}

			if (_autoShowBuildDeckEnable)
			{
				return Wizard.Data.BuildDeckPurchaseInfo.GetSeriesId(_autoShowBuildDeckProductId);
			}
			int seriesId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.SCENE_TRANSITION_VIEW_DECK_SERIES_ID);
			// 遷移先でシリーズ変更している場合があるが、基本戻る時はなしでいいので、-1を入れる
			if (seriesId > -1)
			{
				// Resets the transition value to -1 so it applies to one return only.
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.SCENE_TRANSITION_VIEW_DECK_SERIES_ID, -1);
				return seriesId;
			}

			return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_PURCHASE_DECK_SERIES_ID);
		}

		private void OnBuildDeckInfoRequestFinished(Cute.NetworkTask.ResultCode error)
		{
			var seriesIdList = GetSeriesIdList();
			var seriesMasterDic = GetSeriesDataDictionary();
			var seriesList = Wizard.Data.BuildDeckPurchaseInfo.seriesList;

			// Frees icons from the previous load before building the new list.
			DisposeResource();

			foreach (var series in seriesList)
			{
				foreach (var product in series.productList)
				{
					// Only products priced in tickets need icons.
					if (product.saleInfo.costTicket == null)
					{
						continue;
					}

					if (product.saleInfo.costTicketItemId != null)
					{
						// Each ticket product adds two icon paths, a normal one and a lower-right
						// one.
						_loadResource.Add(ShopCommonUtility.GetTicketIconPath(product.saleInfo.costTicketItemId.Value.ToString()));
						_loadResource.Add(ShopCommonUtility.GetTicketIconRightDownPath(product.saleInfo.costTicketItemId.Value.ToString()));
					}
				}
			}

			// Loads in order: ticket icons, series images, drum roll, then the starting series;
			// the page is marked ready only at the end.
			StartCoroutine(ResourcesManager.LoadAssetGroupAsync(_loadResource, () =>
			{
				StartCoroutine(loadSeriesImages(ResourcesManager.AssetLoadPathType.ShopBuildDeck, seriesIdList, seriesMasterDic, () =>
				{
					// With no series images the page is marked ready with no drum roll or
					// selection.
					if (_drumrollSeriesImageList.Count <= 0)
					{
						UIManager.GetInstance().OnReadyViewScene(true);
						return;
					}

					int viewSeriesId = GetViewSeriesId();

					// Falls back to the first series when the chosen id is not in the current
					// list.
					int seriesIndex = seriesList.FindIndex(data => data._seriesId == viewSeriesId);
					if (seriesIndex < 0)
					{
						seriesIndex = DEFAULT_INDEX;
					}

					// Image i is paired with series i, carrying that series' new flag.
					var drumrollItems = _drumrollSeriesImageList
						.Select((tex, index) => new ShopDrumrollScrollManager.DrumrollItem(tex, seriesList[index]._isNew))
						.ToList();

					StartCoroutine(_drumrollManager.CreateDrumrollScroll_Coroutine(drumrollItems, seriesIndex, onSelectSeries, () =>
					{
						onSelectSeries(seriesIndex, () =>
						{
							UIManager.GetInstance().OnReadyViewScene(true);

							//購入直後の1度だけ通る
							if (_autoShowBuildDeckEnable)
							{
								// Cleared before use so the dialog opens only once per request.
								_autoShowBuildDeckEnable = false;
								BuildDeckProductInfo info = Wizard.Data.BuildDeckPurchaseInfo.GetProductInfo(_autoShowBuildDeckProductId);
								if (info != null)
								{
									createBuildDeckSelectBuyMeansDialog(info);
								}
							}
						});
					}));
				}));
			}));
		}

		private List<int> GetSeriesIdList()
		{
			return Wizard.Data.BuildDeckPurchaseInfo.seriesList
				.ConvertAll<int>((BuildDeckSeriesPurchaseInfo info) => { return info._seriesId; });
		}

		/// <summary>
		/// Copies the master series table into a dictionary typed for loadSeriesImages.
		/// </summary>
		private Dictionary<int, BaseSeriesData> GetSeriesDataDictionary()
		{
			var base_dic = new Dictionary<int, BaseSeriesData>();
			foreach (var series in Wizard.Data.Master.BuildDeckSeriesIdDic)
			{
				base_dic.Add(series.Key, series.Value);
			}
			return base_dic;
		}

		private void onSelectSeries(int seriesIndex)
		{
			onSelectSeries(seriesIndex, null);
		}

		/// <summary>
		/// Updates the title, description and rewards button, then fills the product list. A cached
		/// series only bumps its reference count and resets the scroll; otherwise its thumbnails
		/// load and it joins the cache. onFinish runs in both paths.
		/// </summary>
		private void onSelectSeries(int seriesIndex, Action onFinish)
		{
			BuildDeckSeriesPurchaseInfo seriesInfo = Wizard.Data.BuildDeckPurchaseInfo.seriesList[seriesIndex];
			_selectSeriesInfo = seriesInfo;

			_titleLogoTexture.mainTexture = _seriesTitleImageList[seriesIndex];
			_labelSeriesDescription.text = seriesInfo._introduction;

			if (seriesInfo.SeriesRewardList.Count > 0)
			{
				_btnSeriesRewards.gameObject.SetActive(true);
				_btnSeriesRewards.onClick.Clear();
				// Clears earlier handlers so one tap opens only this series' rewards.
				_btnSeriesRewards.onClick.Add(new EventDelegate(() => OnClickSeriesRewardButton(seriesIndex)));
			}
			else
			{
				_btnSeriesRewards.gameObject.SetActive(false);
			}

			var cacheIndex = _cacheSeriesIdList.IndexOf(seriesInfo._seriesId);
			if (cacheIndex != -1 && !isReCreateDrumroll)
			{
				_cacheRefCountList[cacheIndex]++;

				ResetProductListScroll(seriesInfo.productList.Count);

				if (onFinish != null)
				{
					onFinish();
				}
				return;
			}
			isReCreateDrumroll = false;

			// With four series cached, evicts the one with the lowest reference count, earliest on
			// ties. Example: counts [3,1,2,1] → index 1 is removed.
			if (_cacheSeriesIdList.Count >= 4)
			{
				int minRefCount = _cacheRefCountList[0];
				int cacheIndex_minRefCount = 0;
				for (int i = 1; i < _cacheRefCountList.Count; i++)
				{
					if (minRefCount > _cacheRefCountList[i])
					{
						minRefCount = _cacheRefCountList[i];
						cacheIndex_minRefCount = i;
					}
				}

				DeleteCacheSeriesByCashIndex(cacheIndex_minRefCount);
			}

			UIManager.GetInstance().LoadingViewManager.CreateInSceneCenter(false, false, true);
			StartCoroutine(loadBuildDecks(() =>
			{
				UIManager.GetInstance().LoadingViewManager.CloseInSceneCenter(true, false);

				// Resets the list only if the user has not switched series while loading.
				if (_selectSeriesInfo == seriesInfo)
				{
					ResetProductListScroll(seriesInfo.productList.Count);
				}

				// Recorded in the cache even if the user switched series meanwhile, since the
				// thumbnails are loaded.
				_cacheSeriesIdList.Add(seriesInfo._seriesId);
				_cacheRefCountList.Add(1);
				if (onFinish != null)
				{
					onFinish();
				}
			}));
		}

		/// <summary>
		/// Releases every thumbnail of the cached series at cacheIndex and drops its id, count and
		/// paths from the parallel cache lists.
		/// </summary>
		private void DeleteCacheSeriesByCashIndex(int cacheIndex)
		{
			var deleteFilePathList = new List<string>();
			BuildDeckSeriesPurchaseInfo info = Wizard.Data.BuildDeckPurchaseInfo.seriesList.Find(m => m._seriesId == _cacheSeriesIdList[cacheIndex]);
			if (info != null)
			{
				for (int i = 0; i < info.productList.Count; i++)
				{
					deleteFilePathList.Add(ResourcesManager.GetAssetTypePath(info.productList[i].saleInfo.path, ResourcesManager.AssetLoadPathType.ShopBuildDeckThumbnail));
				}
			}
			ResourcesManager.RemoveAssetGroup(deleteFilePathList);
			_cacheSeriesIdList.RemoveAt(cacheIndex);
			_cacheRefCountList.RemoveAt(cacheIndex);

			for (int i = 0; i < deleteFilePathList.Count; i++)
			{
				_cacheResourceList.Remove(deleteFilePathList[i]);
			}
		}

		/// <summary>
		/// Reads _selectSeriesInfo when it starts, loads every product thumbnail, records the paths
		/// in the cache list, then calls callBack.
		/// </summary>
		private IEnumerator loadBuildDecks(Action callBack = null)
		{
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
			var listResource = new List<string>();
			var productList = _selectSeriesInfo.productList;
			for (int i = 0; i < productList.Count; i++)
			{
				listResource.Add(ResourcesManager.GetAssetTypePath(productList[i].saleInfo.path, ResourcesManager.AssetLoadPathType.ShopBuildDeckThumbnail));

			}
			yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(listResource));
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			for (int i = 0; i < listResource.Count; i++)
			{
				_cacheResourceList.Add(listResource[i]);
			}

			if (callBack != null)
			{
				callBack();
			}
		}

		/// <summary>
		/// Binds a wrapped plate to product realIndex; out-of-range indexes, including -1 from a
		/// failed lookup, hide the plate.
		/// </summary>
		protected override void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
			if (_selectSeriesInfo == null)
			{
				return;
			}
			if (realIndex >= _selectSeriesInfo.productList.Count || realIndex < 0)
			{
				go.SetActive(false);
				return;
			}

			go.SetActive(true);
			BuildDeckPlate plate = go.GetComponent<BuildDeckPlate>();
			// NGUI binds this delegate by method name, so renaming onPushBuyButton breaks the buy
			// button.
			EventDelegate eventDelegate = new EventDelegate(this, "onPushBuyButton");
			eventDelegate.parameters[0].value = plate;
			plate.SetData(_selectSeriesInfo.productList[realIndex], eventDelegate, () => { _onTapBuildDeckImage(plate); });
		}

		/// <summary>
		/// Opens a detail dialog for the tapped plate's product unless one is already held.
		/// </summary>
		private void _onTapBuildDeckImage(BuildDeckPlate plate)
		{
			if (_dialogProductDetail != null)
			{
				return;
			}
			_dialogProductDetail = UIManager.GetInstance().CreateDialogClose();
			_dialogProductDetail.SetSize(DialogBase.Size.M);
			_dialogProductDetail.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_003_Title"));
			_dialogProductDetail.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			_dialogProductDetail.gameObject.layer = LayerMask.NameToLayer(LAYER_DIALOG_PRODUCT_DETAIL);
			_dialogProductDetail.SetBackViewLayer(LayerMask.NameToLayer(LAYER_DIALOG_PRODUCT_DETAIL));
			_dialogProductDetail.SetDepthAndSortingOrder(DEPTH_DIALOG_PRODUCT_DETAIL, SORTODER_DIALOG_PRODUCT_DETAIL);

			GameObject detailObj = Instantiate(_prefabDialogBuildDeckDetail).GetComponent<BuildDeckDetailWindow>().gameObject;
			_dialogProductDetail.SetObj(detailObj);
			BuildDeckDetailWindow detailWindow = detailObj.GetComponent<BuildDeckDetailWindow>();

			detailWindow.SetSingleData(_uiCardListClass, plate.ProductInfo);
			// Lets the detail window run its close handling when the dialog closes.
			_dialogProductDetail.OnClose = detailWindow.OnCloseWindow;
		}

		private void onPushBuyButton(BuildDeckPlate plate)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// Remembered so a reload can tell whether the bought product is the one on screen.
			_selectPlate = plate;
			createBuildDeckSelectBuyMeansDialog(plate.ProductInfo);
		}

		private void OnClickSeriesRewardButton(int seriesIndex)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
			DialogBase dialog = PurchaseRewardDialog.Create(
					Wizard.Data.BuildDeckPurchaseInfo.seriesList[seriesIndex].SeriesRewardList,
					_cardDetail);
			dialog.SetLayer(LAYER_DIALOG_PURCHASE_REWARD);
			dialog.SetDepthAndSortingOrder(DEPTH_DIALOG_PURCHASE_REWARD, SORTODER_DIALOG_PURCHASE_REWARD);
		}

		/// <summary>
		/// Builds the payment dialog: a free product gets one OK button that buys at once; a paid
		/// one gets crystal, rupy and ticket actions that each open the confirm dialog.
		/// </summary>
		private void createBuildDeckSelectBuyMeansDialog(BuildDeckProductInfo pInfo)
		{
			if (_dialogSelectBuyMeans != null)
			{
				return;
			}
			_dialogSelectBuyMeans = _createBaseDialogForSelectBuyMeans(pInfo.saleInfo);
			BuildDeckSelectBuyMeansDialog content = Instantiate(_prefabDialogSelectBuyMeans).GetComponent<BuildDeckSelectBuyMeansDialog>();
			_dialogSelectBuyMeans.SetObj(content.gameObject);

			Action buyThroughCrystal = null;
			Action buyThroughRupy = null;
			Action buyThroughTicket = null;

			if (pInfo.saleInfo.isFree)
			{
				_dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				_dialogSelectBuyMeans.SetButtonText(SystemText.Get("Shop_0082"));
				_dialogSelectBuyMeans.onPushButton1 = () =>
				{
					_purchaseProductInfo = pInfo;
					UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
					StartBuyBuildDeck(ShopCommonUtility.SalesType.free, pInfo.product_id);
				};
			}
			else
			{
				_dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.NONE);
				buyThroughCrystal = () =>
				{
					_purchaseProductInfo = pInfo;
					_createPurchaseConfirmDialog(pInfo.saleInfo, ShopCommonUtility.SalesType.crystal, () =>
					{
						StartBuyBuildDeck(ShopCommonUtility.SalesType.crystal, pInfo.product_id);
					});
				};

				buyThroughRupy = () =>
				{
					_purchaseProductInfo = pInfo;
					_createPurchaseConfirmDialog(pInfo.saleInfo, ShopCommonUtility.SalesType.rupy, () =>
					{
						StartBuyBuildDeck(ShopCommonUtility.SalesType.rupy, pInfo.product_id);
					});
				};

				buyThroughTicket = () =>
				{
					_purchaseProductInfo = pInfo;
					_createPurchaseConfirmDialog(pInfo.saleInfo, ShopCommonUtility.SalesType.ticket, () =>
					{
						StartBuyBuildDeck(ShopCommonUtility.SalesType.ticket, pInfo.product_id);
					});
				};
			}

			// For a free product all three actions are null.
			content.Init(pInfo, _dialogSelectBuyMeans, buyThroughCrystal, buyThroughRupy, buyThroughTicket);
		}

		private DialogBase _createBaseDialogForSelectBuyMeans(ShopCommonSaleInfo info)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_001_Title"));
			dialog.SetReturnMsg(null, "", "", "", "", "");
			return dialog;
		}

		private void _createPurchaseConfirmDialog(ShopCommonSaleInfo info, ShopCommonUtility.SalesType costType, Action buyApiFunc)
		{
			if (_dialogPurchaseConfirm != null)
			{
				return;
			}

			// The confirm dialog opens only when the user holds enough of the chosen cost.
			if (ShopCommonUtility.IsHaveEnoughCost(info, costType, () => { }))
			{
				// The extra text key is passed only when the product holds cards outside rotation;
				// otherwise it is null.
				string tokushoUrlKey = _purchaseProductInfo.ContainsOnlyRotationCards() ? null : "Shop_0139";

				_dialogPurchaseConfirm = ShopCommonUtility.CreatePurchaseConfirmPopup(info, costType, _prefabDialogPurchaseConfirm, buyApiFunc,  tokushoUrlKey);
				_dialogPurchaseConfirm.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_002_Title"));
			}
		}

		//------------- 購入API用の変数・関数 ここから -------------
		private void _OnFailurePurchase(Cute.NetworkTask.ResultCode code)
		{
			_isBuyConnect = false;

			//顔ぐるぐるの削除
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
		}

		/// <summary>
		/// Unlike network failure, a result-code error also reloads info and currency counts.
		/// </summary>
		private void _OnResultCodeError(int code)
		{
			_isBuyConnect = false;

			//顔ぐるぐるの削除
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);

			_ReloadBuildDeckInfo();
		}

		/// <summary>
		/// Shows rewards from the buy response, or runs onFinish at once when there are none.
		/// </summary>
		private void ShowRewardDialog(Action onFinish)
		{
			if (_buyTask.RewardList.Count == 0)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				return;
			}

			DialogBase rewardDialog = UIManager.GetInstance().CreateDialogClose();
			rewardDialog.SetSize(DialogBase.Size.M);
			rewardDialog.SetTitleLabel(SystemText.Get("Story_0029"));
			rewardDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

			RewardBase rewardBase = NGUITools.AddChild(rewardDialog.gameObject, UIManager.GetInstance().GetRewardDialogPrefab().gameObject).GetComponent<RewardBase>();
			foreach (ReceivedReward reward in _buyTask.RewardList)
			{
				rewardBase.AddReward(reward);
				// A non-empty message overrides the title; the last one wins.
				if (!string.IsNullOrEmpty(reward.reward_message))
				{
					rewardDialog.SetTitleLabel(reward.reward_message);
				}
			}
			rewardBase.EndCreate();

			rewardDialog.OnClose = () =>
			{
				if (onFinish != null)
				{
					onFinish();
				}
			};
		}

		/// <summary>
		/// When a lottery is enabled, loads its texture, shows the apply dialog, then the rewards;
		/// otherwise goes straight to the rewards.
		/// </summary>
		private void ShowLotteryApplyDialog(Action onFinish)
		{
			if (!_buyTask.LotteryData.IsEnable)
			{
				ShowRewardDialog(onFinish);
				return;
			}

			//ローディングの表示
			UIManager.GetInstance().LoadingViewManager.CreateInSceneCenter(false, false, true);

			string filePath = Wizard.Lottery.LotteryApplyDialog.GetLotteryTexturePath(_buyTask.LotteryData, false);
			// Added to the page's resource list so the texture is released with the page.
			_loadResource.Add(filePath);

			StartCoroutine(ResourcesManager.LoadAssetAsync(filePath, () => {
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);

				DialogBase dialog = Wizard.Lottery.LotteryApplyDialog.Create(_buyTask.LotteryData);
				dialog.OnClose = () => {
					ShowRewardDialog(() => {
						if (onFinish != null) onFinish();
					});
				};
			}));
		}

		private void onSuccessPurchase(Cute.NetworkTask.ResultCode error, ShopCommonUtility.SalesType salesType)
		{
			_isBuyConnect = false;

			// Snapshot, because _ReloadBuildDeckInfo clears _purchaseProductInfo before the dialog
			// chain finishes.
			var savePurchaseProductInfo = _purchaseProductInfo;

			if (_purchaseProductInfo != null)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_DECK_SERIES_ID, _selectSeriesInfo._seriesId);

				if (salesType == ShopCommonUtility.SalesType.ticket)
				{
					_addShowSeriesId = _selectSeriesInfo._seriesId;
				}

				ShowLotteryApplyDialog(() => {
					DialogBase purchasedDialog = UIManager.GetInstance().CreateDialogClose();
					string message = string.Empty;
					// A different completion message is used when the purchase granted series
					// rewards.
					if (_buyTask._seriesRewardList.Count > 0)
					{
						message = SystemText.Get("Shop_0144", savePurchaseProductInfo.saleInfo.name.Replace("\n", ""));
					}
					else
					{
						//購入完了を伝えるダイアログ
						message = SystemText.Get("Shop_0124", savePurchaseProductInfo.saleInfo.name.Replace("\n", ""));
					}
					purchasedDialog.SetText(message, false);
					purchasedDialog.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_004_Title"));
					purchasedDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					purchasedDialog.SetButtonText(SystemText.Get("Dia_BuyBuildDeck_001_Button"));

					//ここから[作成する]を押した時の処理
					_purchaseDeckName = savePurchaseProductInfo.saleInfo.name;
					_purchaseDeckClassId = savePurchaseProductInfo.leader_id;
					_purchaseDeckCardIds = savePurchaseProductInfo.CardIdList;
					// The blue button leads to format choice and then deck editing.
					purchasedDialog.onPushButton1 = OpenSelectFormatDialog;
				});
			}
			// The reload starts now, alongside the dialog chain, and also runs if no product was
			// recorded.
			_ReloadBuildDeckInfo();
		}

		private void OpenSelectFormatDialog()
		{
			DialogBase dialogSelectDeckType = UIManager.GetInstance().CreateDialogClose();
			dialogSelectDeckType.SetText(SystemText.Get("Shop_0138"), false);
			dialogSelectDeckType.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_004_Title"));
			dialogSelectDeckType.AddButton(DialogBase.ButtonType.Blue, true, SystemText.Get("Common_0155"));
			dialogSelectDeckType.AddButton(DialogBase.ButtonType.Blue, true, SystemText.Get("Common_0154"));

			// Shared by both buttons: stores the chosen format globally and in the deck list, then
			// asks the server for an empty deck slot.
			Action checkEmptyDeck = () =>
			{
				EmptyDeckInfoTask task = new EmptyDeckInfoTask();
				task.SetParameter(_deckCreateFormat);

				Wizard.Data.CurrentFormat = _deckCreateFormat;
				DeckListUI.ntSetFormat(_deckCreateFormat);

				StartCoroutine(NetworkManager.Connect(task, OnSuccessDeckListCheck));
			};
			dialogSelectDeckType.onPushButton1 = () =>
			{
				_deckCreateFormat = Format.Unlimited;
				checkEmptyDeck();
			};
			dialogSelectDeckType.onPushButton2 = () =>
			{
				_deckCreateFormat = Format.Rotation;
				checkEmptyDeck();
			};
		}

		/// <summary>
		/// Opens deck editing when a slot is free; otherwise offers to go to the deck page.
		/// </summary>
		private void OnSuccessDeckListCheck(Cute.NetworkTask.ResultCode errorcode)
		{
			if (Wizard.Data.EmptyDeckInfo.CanDeckCreate)
			{
				SetUpDeckDataAndChangeViewDeckEdit();
			}
			else
			{
				DialogBase reqLimitDecksDialog = UIManager.GetInstance().CreateDialogClose();
				reqLimitDecksDialog.SetText(SystemText.Get("Dia_BuyBuildDeck_005_Body"), false);
				reqLimitDecksDialog.SetTitleLabel(SystemText.Get("Dia_BuyBuildDeck_005_Title"));
				reqLimitDecksDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				reqLimitDecksDialog.SetButtonText(SystemText.Get("Dia_BuyBuildDeck_005_Button"));
				reqLimitDecksDialog.onPushButton1 = () =>
				{
					UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
					param.IsUpdateFooterMenuTexture = true;
					// Index 4 is the footer menu position used when switching to the deck page.
					param.MyPageMenuIndex = 4;
					param.IsCutCardMotion = true;
		 			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage, param);
				};
			}
		}

		/// <summary>
		/// backData holds the bought deck's leader, cards and sleeve; forwardData targets the empty
		/// slot in the chosen format.
		/// </summary>
		private void SetUpDeckDataAndChangeViewDeckEdit()
		{
			DeckData backData = new DeckData(Format.Max, DeckAttributeType.Invalid);
			backData.SetDeckClassID(_purchaseDeckClassId);
			backData.SetDeckSleeveID(3000011L); //おそでだけはデフォルトで進めるようにしてもらう
			backData.SetDeckIsComplete(true);
			backData.SetCardIdList(_purchaseDeckCardIds);

			DeckData forwardData = new DeckData(_deckCreateFormat, DeckAttributeType.CustomDeck);
			forwardData.SetDeckID(Wizard.Data.EmptyDeckInfo.EmptyDeckID);
			Wizard.DeckCardEdit.DeckCardEditUI.SetBuildDeckEditParameter(backData, _purchaseDeckName, forwardData);
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
		}

		/// <summary>
		/// Refreshes currency counts, then reloads purchase info and compares the new series list
		/// with a copy of the old one.
		/// </summary>
		private void _ReloadBuildDeckInfo()
		{
			if (MyPageMenu.Instance != null)
			{
				MyPageMenu.Instance.UpdateCrystalCount();
				MyPageMenu.Instance.UpdateRupyCount();
			}
			else
			{
				UIManager.GetInstance().UpDateCrystalNum();
			}

			List<BuildDeckSeriesPurchaseInfo> oldSeriesList = new List<BuildDeckSeriesPurchaseInfo>(Wizard.Data.BuildDeckPurchaseInfo.seriesList);
			StartGetBuildDeckInfo((error) =>
			{
				List<BuildDeckSeriesPurchaseInfo> newSeriesList = Wizard.Data.BuildDeckPurchaseInfo.seriesList;
				// Any change in count or order of series ids rebuilds the drum roll.
				if (oldSeriesList.Count != newSeriesList.Count)
				{
					isReCreateDrumroll = true;
				}
				else
				{
					for (int i = 0; i < newSeriesList.Count; i++)
					{
						if (oldSeriesList[i]._seriesId != newSeriesList[i]._seriesId)
						{
							isReCreateDrumroll = true;
						}
						// For the shown series: if the bought product is on the selected plate,
						// visible plates are rebound in place; otherwise the series is reselected.
						if (newSeriesList[i]._seriesId == _selectSeriesInfo._seriesId)
						{
							if (_selectPlate != null)
							{
								if (_selectPlate.ProductInfo.product_id == _purchaseProductInfo.product_id)
								{
									_selectSeriesInfo = newSeriesList[i];

									BuildDeckPlate[] bdPlateArray = this._wrapContent.gameObject.GetComponentsInChildren<BuildDeckPlate>();
									for (int j = 0; j < bdPlateArray.Length; j++)
									{
										BuildDeckPlate plate = bdPlateArray[j];
										int realIndex = _selectSeriesInfo.productList.FindIndex(p => p.product_id == plate.ProductInfo.product_id);
										// This override ignores wrapIndex; an id no longer listed
										// gives -1 and hides the plate.
										OnInitializeItem(plate.gameObject, 0, realIndex);
									}
								}
								else
								{
									onSelectSeries(i);
								}
							}
							else
							{
								onSelectSeries(i);
							}
						}
					}
				}

				// Cleared after comparison so the next purchase starts fresh.
				_purchaseProductInfo = null;
				_selectPlate = null;

				if (isReCreateDrumroll)
				{
					var seriesIdList = GetSeriesIdList();
					var seriesMasterDic = GetSeriesDataDictionary();
					StartCoroutine(loadSeriesImages(ResourcesManager.AssetLoadPathType.ShopBuildDeck, seriesIdList, seriesMasterDic, () =>
					{
						var drumrollItems = _drumrollSeriesImageList
												.ConvertAll<ShopDrumrollScrollManager.DrumrollItem>((Texture tex) => { return new ShopDrumrollScrollManager.DrumrollItem(tex, false); });
						StartCoroutine(_drumrollManager.CreateDrumrollScroll_Coroutine(drumrollItems, 0, onSelectSeries, () =>
						{
							onSelectSeries(DEFAULT_INDEX);
							UIManager.GetInstance().closeInSceneCenterLoading(true, false);
						}));
					}));
				}
				else
				{
					UIManager.GetInstance().closeInSceneCenterLoading(true, false);
				}
			});
		}
		//------------- 購入API用の変数・関数 ここまで -------------

		public override bool IsGetOutOfScene(Action backupExec)
		{
			// While card detail is open, back closes it and keeps the page.
			if (_cardDetail.isActiveAndEnabled)
			{
				_cardDetail.CloseDefault(false);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Makes the next info load open the payment dialog for productID in its series.
		/// </summary>
		public static void BuildDeckConfirmDialogShow(int productID)
		{
			_autoShowBuildDeckEnable = true;
			_autoShowBuildDeckProductId = productID;
		}
	}
}
