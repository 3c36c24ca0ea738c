/*
 * Runs a shop page that sells card sleeves grouped into series. On open it fetches sleeve purchase
 * info from the server, loads an image for each series, builds a drumroll scroll of the series and
 * selects a starting series chosen from saved player prefs. Selecting a series loads the reward
 * images of its products into a reference-counted cache of at most four series, then resets the
 * product list, whose items are filled by OnInitializeItem. Tapping a product opens either a
 * detail dialog or a buy-means dialog, which can lead through a confirm dialog to a SleeveBuyTask.
 * After a purchase or a result-code error, the info is fetched again and the view is rebuilt only
 * as far as the series list changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Cute;
using System.Linq;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

public class CardSleevePurchasePage : BaseShopPurchasePage
{
	[SerializeField] private GameObject SleevePurchaseDialog;
	[SerializeField] private PurchaseConfirm _PrefabDialogPurchaseConfirm;
	[SerializeField] private CardSleeveDetailWindow _PrefabDialogSleeveDetail;
	[SerializeField] private ShopDrumrollScrollManager m_drumrollManager;
	
	/// <summary>
	/// Series index shown when the preferred series id is not in the list, and after a reload that
	/// changed the series list.
	/// </summary>
	private readonly int DEFAULT_INDEX = 0;
	/// <summary>
	/// Set by onSelectSeries; OnInitializeItem and StartBuySleeve read it, and the purchase request
	/// takes its series id from it.
	/// </summary>
	private SleeveSeriesPurchaseInfo _selectSeriesInfo = null;
	/// <summary>
	/// Set when a buy button is pushed. The reload callback uses it together with
	/// _purchaseProductInfo and then sets both back to null.
	/// </summary>
	private CardSleevePlate _selectPlate = null;
	private SleeveProductInfo _purchaseProductInfo = null;

	/// <summary>
	/// While one of these is non-null, the matching create method returns early, so a second dialog
	/// of that kind is not opened.
	/// </summary>
	private DialogBase _dialogPurchaseConfirm = null;
	private DialogBase _dialogSelectBuyMeans = null;
	private DialogBase _dialogProductDetail = null;
	private DialogBase _dialogCrystalShortage = null;

	/// <summary>
	/// Set when a buy request starts and cleared in the success, failure and result-code-error
	/// callbacks, so StartBuySleeve does nothing while a request is in flight.
	/// </summary>
	private bool _isBuyConnect = false;
	
	public override void onFirstStart()
	{
		CreateTopBar(Data.SystemText.Get("Shop_0002"), () => { MyPageMenu.Instance.GoToShopSupply(); });
		base.onFirstStart();
	}

	/// <summary>
	/// Builds a SleevePurchaseInfoTask and runs it as a coroutine; the callback then reads the
	/// refreshed Data.SleevePurchaseInfo.
	/// </summary>
	private void StartGetSleeveInfo(System.Action<NetworkTask.ResultCode> callbackOnSuccess)
	{
		var task = new SleevePurchaseInfoTask();
		task.SetParameter();
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, callbackOnSuccess));
	}

	/// <summary>
	/// Treats the first series in the list as the latest and needs the list to be non-empty. When
	/// it differs from the stored latest id, both the latest and last-purchase prefs are set to it.
	/// A scene-transition id above -1 wins, and it is reset to -1 so it is used only once. Example:
	/// first id 12, stored latest 10, transition id -1 gives 12.
	/// </summary>
	private int GetViewSeriesId()
	{
		var latestSeriesId = Data.SleevePurchaseInfo.seriesList[0].series_id;
		var userLatestSeriesId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LATEST_SLEEVE_SERIES_ID);
		if (latestSeriesId != userLatestSeriesId)
		{
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LATEST_SLEEVE_SERIES_ID, latestSeriesId);
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_SLEEVE_SERIES_ID, latestSeriesId);
		}
		
		var seriesIdForSceneTransition = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.SCENE_TRANSITION_VIEW_SLEEVE_SERIES_ID);
		if (seriesIdForSceneTransition > -1)
		{
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.SCENE_TRANSITION_VIEW_SLEEVE_SERIES_ID, -1);
			return seriesIdForSceneTransition;
		}
		
		return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_PURCHASE_SLEEVE_SERIES_ID);
	}
	
	private void OnSleeveInfoRequestFinished(NetworkTask.ResultCode error)
	{
		var seriesIdList = GetSeriesIdList();
		var seriesDataDictionary = GetSeriesDataDictionary();
		StartCoroutine(loadSeriesImages(Cute.ResourcesManager.AssetLoadPathType.ShopSleeve, seriesIdList, seriesDataDictionary, () =>
		{
			// With no series images, the page is marked ready without building a scroll.
			if (_drumrollSeriesImageList.Count <= 0)
			{
				UIManager.GetInstance().OnReadyViewScene();
				return;
			}
			var viewSeriesId = GetViewSeriesId();
			var seriesIndex = Data.SleevePurchaseInfo.seriesList.FindIndex(data => data.series_id == viewSeriesId);
			// A saved id that is missing from the current list falls back to DEFAULT_INDEX.
			if (seriesIndex < 0)
			{
				seriesIndex = DEFAULT_INDEX;
			}
			
			var seriesInfoList = Data.SleevePurchaseInfo.seriesList;
			// Pairs each image with the IsNew flag of the series at the same index, so the image
			// list must follow seriesList order and be no longer than it.
			var drumrollItems = _drumrollSeriesImageList
				.Select((tex, index) => new ShopDrumrollScrollManager.DrumrollItem(tex, seriesInfoList[index].IsNew))
				.ToList();
				
			// User selections go to onSelectSeries. The completion callback selects the starting
			// series and marks the scene ready only after that series' rewards are loaded.
			StartCoroutine(m_drumrollManager.CreateDrumrollScroll_Coroutine(
				drumrollItems,
				seriesIndex,
				onSelectSeries,
				() => onSelectSeries(seriesIndex, () => UIManager.GetInstance().OnReadyViewScene())));
			}));
	}
	
	private List<int> GetSeriesIdList()
	{
		return Data.SleevePurchaseInfo.seriesList.ConvertAll(info => info.series_id);
	}
	
	/// <summary>
	/// Copies the master sleeve series entries into a dictionary typed by BaseSeriesData for
	/// loadSeriesImages. The source is a dictionary, so Add meets no duplicate keys.
	/// </summary>
	private Dictionary<int, BaseSeriesData> GetSeriesDataDictionary()
	{
		var seriesDataDictionary = new Dictionary<int, BaseSeriesData>();

		foreach (var pair in Data.Master.SleeveSeriesIdDic)
		{
			seriesDataDictionary.Add(pair.Key, pair.Value);
		}

		return seriesDataDictionary;
	}

	private void BackToMyPage()
	{
		// NotWait makes the switch to MyPage happen without waiting.
		UIManager.ChangeViewSceneParam uiManagerParam = new UIManager.ChangeViewSceneParam();
		uiManagerParam.NotWait();
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, uiManagerParam);
	}

	protected override void onOpen()
	{
		base.onOpen();
		// The loaded-resource list is reset before the info request begins.
		_loadedResourceList = new List<string>();
		StartGetSleeveInfo(OnSleeveInfoRequestFinished);
		SignAppearManager.GetInstance().RemoveSign("100020101");
	}

	public override void assetBundleEnd()
	{
		StartCoroutine(WaitForSetup());
		base.assetBundleEnd();
	}

	private IEnumerator WaitForSetup()
	{
		// Yields once per frame until Global.IS_LOAD_ALLDONE is set.
		while (!Global.IS_LOAD_ALLDONE)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Single-argument form matching the drumroll selection callback, with no finish action.
	/// </summary>
	private void onSelectSeries(int seriesIndex)
	{
		onSelectSeries(seriesIndex, null);
	}
	
	private void onSelectSeries(int seriesIndex, System.Action onFinish)
	{
		SleeveSeriesPurchaseInfo seriesInfo = Data.SleevePurchaseInfo.seriesList[seriesIndex];
		_selectSeriesInfo = seriesInfo;
		_titleLogoTexture.mainTexture = _seriesTitleImageList[seriesIndex];
		// The title and description update at once, before any reward loading.
		_labelSeriesDescription.text = Data.Master.SleeveSeriesIdDic[seriesInfo.series_id].Introduction;

		// Cache hit: the reference count goes up, the list is reset and onFinish runs right away,
		// without loading.
		int index = _cacheSeriesIdList.IndexOf(seriesInfo.series_id);
		if (index != -1)
		{
			_cacheRefCountList[index]++;
			ResetProductListScroll(seriesInfo.productList.Count);
			onFinish.Call();
			return;
		}

		// With four series cached, the entry with the lowest count is evicted, the first one on
		// ties because the comparison is strict. Example: counts [3,1,1,2] evict index 1.
		if (_cacheSeriesIdList.Count >= 4)
		{
			int minCount = _cacheRefCountList[0];
			int cacheIndex = 0;
			for (int i = 1; i < _cacheRefCountList.Count; i++)
			{
				if (minCount > _cacheRefCountList[i])
				{
					minCount = _cacheRefCountList[i];
					cacheIndex = i;
				}
			}
			DeleteCacheSeriesByCashIndex(cacheIndex);
		}
		
		var listRewardInfo = new List<ShopCommonRewardInfo>();
		seriesInfo.productList.ForEach(s => listRewardInfo.AddRange(s.rewardInfoList));
		StartCoroutine(loadRewards(listRewardInfo, () =>
		{
			// If another series was selected while loading, the list is not reset for this stale
			// one, but it is still cached with a count of 1.
			if (_selectSeriesInfo == seriesInfo)
			{
				ResetProductListScroll(seriesInfo.productList.Count);
			}
			_cacheSeriesIdList.Add(seriesInfo.series_id);
			_cacheRefCountList.Add(1);
			onFinish.Call();
		}));
	}

	/// <summary>
	/// Rebuilds the reward image paths from the current seriesList entry with the cached id. If
	/// that series is gone, no assets are removed, but the cache entry is still dropped.
	/// </summary>
	private void DeleteCacheSeriesByCashIndex(int cacheIndex)
	{
		var listResource = new List<string>();
		var series = Data.SleevePurchaseInfo.seriesList.Find(m => m.series_id == _cacheSeriesIdList[cacheIndex]);
		
		if (series != null)
		{
			series.productList.ForEach(product =>
			{
				for (int r = 0; r < product.rewardInfoList.Count; r++)
				{
					listResource.Add(ShopCommonUtility.GetRewardImagePath(product.rewardInfoList[r]));
				}
			});
		}
		
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(listResource);
		_cacheSeriesIdList.RemoveAt(cacheIndex);
		_cacheRefCountList.RemoveAt(cacheIndex);

		for (int i = 0; i < listResource.Count; i++)
		{
			_cacheResourceList.Remove(listResource[i]);
		}
	}

	/// <summary>
	/// Shows a loading overlay, gathers one image path per reward plus any premium sleeve paths,
	/// loads them as one group, then records every path in _cacheResourceList before calling back.
	/// </summary>
	private IEnumerator loadRewards(List<ShopCommonRewardInfo> listRewardInfo, System.Action callBack = null)
	{
		UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
		var listResource = new List<string>();
		for (int i = 0; i < listRewardInfo.Count; i++)
		{
			listResource.Add(ShopCommonUtility.GetRewardImagePath(listRewardInfo[i]));

			// The sleeve master is found through the existing sleeve id that matches the reward's
			// UserGoodsId.
			long existingSleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId(listRewardInfo[i].UserGoodsId);
			var sleeveMaster = Data.Master.SleeveMgr.Get(existingSleeveId);
			if (sleeveMaster.IsPremiumSleeve)
			{
				UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath(ref listResource, sleeveMaster);
			}
		}
		
		yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(listResource, null, true));
		UIManager.GetInstance().closeInSceneCenterLoading(true);
		
		for (int i = 0; i < listResource.Count; i++)
		{
			_cacheResourceList.Add(listResource[i]);
		}
		
		callBack.Call();
	}

	protected override void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		// Items stay untouched until a series has been selected; indices outside the product list
		// are hidden.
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
		var plate = go.GetComponent<CardSleevePlate>();
		// Binds by method name with the plate as the first parameter, so renaming onPushBuyButton
		// breaks the binding at runtime.
		var onTapButton = new EventDelegate(this, "onPushBuyButton");
		onTapButton.parameters[0].value = plate;

		plate.SetData(_selectSeriesInfo.productList[realIndex], onTapButton, () =>
		{
			_onTapSleeveImage(plate);
		});
	}

	private void _onTapSleeveImage(CardSleevePlate sleevePlate)
	{
		// Only one detail dialog at a time; extra taps are ignored while it exists.
		if (_dialogProductDetail != null)
		{
			return;
		}

		_dialogProductDetail = UIManager.GetInstance().CreateDialogClose(false);
		_dialogProductDetail.SetSize(DialogBase.Size.M);
		_dialogProductDetail.SetTitleLabel(Data.SystemText.Get("Dia_BuySleeve_003_Title"));
		_dialogProductDetail.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
		CardSleeveDetailWindow cardSleeveDetailWindow = Instantiate(_PrefabDialogSleeveDetail).GetComponent<CardSleeveDetailWindow>();
		_dialogProductDetail.SetObj(cardSleeveDetailWindow.gameObject);
		cardSleeveDetailWindow.SetData(sleevePlate.ProductInfo);
	}
	
	private void onPushBuyButton(CardSleevePlate sleevePlate)
	{
		_selectPlate = sleevePlate;
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		createSleeveSelectBuyMeansDialog(sleevePlate.ProductInfo);
	}

	private void createSleeveSelectBuyMeansDialog(SleeveProductInfo productInfo)
	{
		if (_dialogSelectBuyMeans != null)
		{
			return;
		}

		_dialogSelectBuyMeans = UIManager.GetInstance().CreateDialogClose(false);
		_dialogSelectBuyMeans.SetSize(DialogBase.Size.M);
		_dialogSelectBuyMeans.SetTitleLabel(Data.SystemText.Get("Dia_BuySleeve_001_Title"));
		_dialogSelectBuyMeans.SetReturnMsg(null, "", "", "", "", "");

		System.Action onPushButton2 = null;
		System.Action onPushButton3 = null;
		// A free product gets a single OK button that buys at once with SalesType.free, skipping
		// the confirm dialog.
		if (productInfo.saleInfo.isFree)
		{
			_dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			_dialogSelectBuyMeans.SetButtonText(Data.SystemText.Get("Shop_0082"));
			_dialogSelectBuyMeans.onPushButton1 = () => StartBuySleeve(ShopCommonUtility.SalesType.free, productInfo);
		}
		else
		{
			// A paid product gets no dialog buttons. The instantiated select dialog receives the
			// crystal and rupy actions, each of which opens the confirm dialog.
			_dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.NONE);
			onPushButton2 = () => createPurchaseConfirmDialog(productInfo, ShopCommonUtility.SalesType.crystal);
			onPushButton3 = () => createPurchaseConfirmDialog(productInfo, ShopCommonUtility.SalesType.rupy);
		}
		
		var purchaseSelectClass = Instantiate(SleevePurchaseDialog).GetComponent<CardSleeveSelectBuyMeansDialog>();
		_dialogSelectBuyMeans.SetObj(purchaseSelectClass.gameObject);
		purchaseSelectClass.Init(productInfo, _dialogSelectBuyMeans, onPushButton2, onPushButton3);
	}

	private void createPurchaseConfirmDialog(SleeveProductInfo productInfo, ShopCommonUtility.SalesType costType)
	{
		if (_dialogPurchaseConfirm != null)
		{
			return;
		}

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		// The confirm popup is created only when IsHaveEnoughCost returns true; confirming starts
		// the buy with the chosen cost type.
		if (ShopCommonUtility.IsHaveEnoughCost(productInfo.saleInfo, costType, () => { }, null, null))
		{
			_dialogPurchaseConfirm = ShopCommonUtility.CreatePurchaseConfirmPopup(productInfo.saleInfo, costType, _PrefabDialogPurchaseConfirm, () =>
			{
				StartBuySleeve(costType, productInfo);
			});
			_dialogPurchaseConfirm.SetTitleLabel(Data.SystemText.Get("Dia_BuySleeve_001_Title"));
		}
	}

	private void StartBuySleeve(ShopCommonUtility.SalesType costType, SleeveProductInfo productInfo)
	{
		if (_isBuyConnect)
		{
			return;
		}
		_isBuyConnect = true;
		_purchaseProductInfo = productInfo;
		// The overlay shown here is closed by the failure or error callback, or at the end of the
		// reload.
		UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
		var task = new SleeveBuyTask();
		task.SetParameter(_selectSeriesInfo.series_id, productInfo.product_id, costType);
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, onSuccessPurchase, _OnFailurePurchase, _OnResultCodeError));
	}

	/// <summary>
	/// A transport failure clears the flag and overlay without reloading.
	/// </summary>
	private void _OnFailurePurchase(NetworkTask.ResultCode code)
	{
		_isBuyConnect = false;
		UIManager.GetInstance().closeInSceneCenterLoading(true);
	}

	/// <summary>
	/// A result-code error reloads the info so the page reflects the server state.
	/// </summary>
	private void _OnResultCodeError(int code)
	{
		_isBuyConnect = false;
		UIManager.GetInstance().closeInSceneCenterLoading(true);
		_ReloadSleeveInfo();
	}

	private void onSuccessPurchase(NetworkTask.ResultCode code)
	{
		_isBuyConnect = false;
		MyPageMenu.Instance.UpdateCrystalCount();
		MyPageMenu.Instance.UpdateRupyCount();
		// Storing the series as the last purchase makes GetViewSeriesId show it next time, unless
		// a newer series or a transition id takes precedence.
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_SLEEVE_SERIES_ID, _selectSeriesInfo.series_id);
		if (_purchaseProductInfo.saleInfo.name != null)
		{
			// The product name is shown with line breaks removed.
			ShopCommonUtility.CreatePurchaseSuccess(_purchaseProductInfo.saleInfo.name.Replace("\n", ""));
		}
		_ReloadSleeveInfo();
	}

	private void _ReloadSleeveInfo()
	{
		// Copies the current list before the request so old and new series can be compared by
		// position afterwards.
		var oldSeriesList = new List<SleeveSeriesPurchaseInfo>(Data.SleevePurchaseInfo.seriesList);
		StartGetSleeveInfo((error) =>
		{
			bool isChangedSeriesList = false;
			var newSeriesList = Data.SleevePurchaseInfo.seriesList;
			// The list counts as changed when the new list is longer, when ids differ at the same
			// index, or when the counts differ. Example: old [5,4,3] and new [6,5,4,3] differ at
			// index 0.
			for (int i = 0; i < newSeriesList.Count; i++)
			{
				if (i >= oldSeriesList.Count)
				{
					isChangedSeriesList = true;
				}
				else if (oldSeriesList[i].series_id != newSeriesList[i].series_id)
				{
					isChangedSeriesList = true;
				}

				if (newSeriesList[i].series_id == _selectSeriesInfo.series_id)
				{
					// If the selected plate holds the purchased product, only that plate is
					// refilled with the updated product info; otherwise the whole series is
					// selected again.
					if (_selectPlate.ProductInfo.product_id == _purchaseProductInfo.product_id)
					{
						_selectSeriesInfo = newSeriesList[i];
						int index = _selectSeriesInfo.productList.FindIndex(p => p.product_id == _selectPlate.ProductInfo.product_id);
						// wrapIndex is not read by OnInitializeItem. If the product is gone,
						// FindIndex gives -1, which hides the plate.
						OnInitializeItem(_selectPlate.gameObject, 0, index);
					}
					else
					{
						onSelectSeries(i);
					}
				}
			}

			if (oldSeriesList.Count != newSeriesList.Count)
			{
				isChangedSeriesList = true;
			}
			
			_purchaseProductInfo = null;
			_selectPlate = null;

			// A changed list reloads every series image and rebuilds the scroll at DEFAULT_INDEX,
			// closing the overlay once that series is selected; an unchanged list just closes the
			// overlay.
			if (isChangedSeriesList)
			{
				var seriesIdList = GetSeriesIdList();
				var seriesDataDictionary = GetSeriesDataDictionary();
				StartCoroutine(loadSeriesImages(Cute.ResourcesManager.AssetLoadPathType.ShopSleeve, seriesIdList, seriesDataDictionary, () =>
				{
					var seriesInfoList = Data.SleevePurchaseInfo.seriesList;
					var drumrollItems = _drumrollSeriesImageList
						.Select((tex, index) => new ShopDrumrollScrollManager.DrumrollItem(tex, seriesInfoList[index].IsNew))
						.ToList();
						
					StartCoroutine(m_drumrollManager.CreateDrumrollScroll_Coroutine(
						drumrollItems,
						DEFAULT_INDEX,
						onSelectSeries,
						() =>
						{
							onSelectSeries(DEFAULT_INDEX);
							UIManager.GetInstance().closeInSceneCenterLoading(true);
						}));
				}));
			}
			else
			{
				UIManager.GetInstance().closeInSceneCenterLoading(true);
			}
		});
	}
}
