/*
 * Runs the exchange page. On open it requests exchange info, loads every series logo plus the
 * title background, picks a starting series and builds a logo drumroll through
 * ShopDrumrollScrollManager. Each confirmed drumroll position goes to onSelectSeries, which
 * refreshes the labels and the top bar currency, then loads that series' product textures unless
 * they are already cached; once four series are cached, the least-referenced one is evicted. A
 * wrap-content scroll recycles a fixed set of plate clones and fills each from
 * currentExchangeProducts in _OnInitializeItem. Plate buttons lead to a direct purchase, a
 * quantity dialog, a card-exchange dialog, or a jump tip when currency is short, and a purchase
 * refreshes the stored amounts and the UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenvalor;
using Wizard;
using static Cute.Toolbox;
using Cute;

public class TradePage : UIBase
{
	private const int PRODUCT_SCROLL_OBJECT_NUM = 4;    // アイテムスクロールオブジェクトの最大生成数
	private const int MAX_SERIES_CACHE_NUM = 4;         // シリーズのロゴテクスチャをキャッシュする最大数

	private const int DEFAULT_INDEX = 0;                //最終更新日が最新、最新日に同じのものない場合のシリーズのインデックス

	[SerializeField]
    private UITexture BGTexture;     //背景
	[SerializeField]
	private UITexture TitleLogoTexture;     
    [SerializeField]
    private UILabel _labelSeriesDescription; // シリーズの説明文

    [SerializeField]
    private UIScrollView _scrollView;   // ドラムロールのScroll View コンポーネント
    [SerializeField]
    private UIWrapContent _wrapContent; // ドラムロールのWrap Content コンポーネント
    [SerializeField]
    private GameObject _productPlateOriginal; // アイテムのオリジナル親オブジェクト

    [SerializeField]
    private GameObject _PrefabDialogSelectBuyMeans; // 「添加所持期間」ダイアログオブジェクト

    //ドラムロールのScrollManager
    [SerializeField]
    private ShopDrumrollScrollManager _drumrollManager;

    //タイトルテキスト
    [SerializeField]
    private UILabel _lblTitle;

    [SerializeField]
    private GameObject MailReceive;

    [SerializeField]
    private NtCardExchange _ntCardExchange;

    // 読み込まれてるリソースのリスト（ページ遷移時に破棄するため）
    private List<string> _loadedResourceList = null;

    // 現在のシリーズ
    private List<UnityEngine.Texture> _seriesImageList = new List<UnityEngine.Texture>();
    /// <summary>
    /// Exchange ids of the loaded series, in the order of _exchangeSeries. A list position from the
    /// drumroll indexes into this list to get the exchange id, so it must be rebuilt before any
    /// selection is handled.
    /// </summary>
    private List<int> _exchangeId = new List<int>();
	/// <summary>
	/// Master data and server entry for the series on show. _OnInitializeItem does nothing while
	/// _selectSeriesInfo is still null.
	/// </summary>
	private ZenvalorExchangeData _selectSeriesInfo=null;
	private ExchangeInfoTask.ExchangeSeries _selectSeries;

    /// <summary>
    /// A value of -1 means no series was requested. A caller may set an exchange id before the page
    /// opens, and the next exchange-info response uses it once and resets it to -1.
    /// </summary>
    private int _openExchangeId = -1;
    public int OpenExchangeId
    {
        get { return _openExchangeId; }
        set { _openExchangeId = value; }
    }

    // キャッシュ1. Series
	private List<int> _cacheSeriesIdList = null;
	/// <summary>
	/// Parallel to _cacheSeriesIdList, whose values are list positions, not exchange ids. Entry i
	/// counts how often the cached series at cache slot i was selected, so both lists must always
	/// be added to and removed from at the same slot.
	/// </summary>
	private List<int> _cacheRefCountList = null;
	/// <summary>
	/// Paths of product assets loaded for cached series. A path is appended once per load, so a
	/// path shared by two series can appear twice.
	/// </summary>
	private List<string> _cacheResourceList;

    //　繰り返しボタンを押さないように，伝承されたダイアログを記録して
    private DialogBase _dialogExchangeBuy = null;

    /// <summary>
    /// Products of the selected series. Its Count sets the scroll range, and the wrap content's
    /// realIndex indexes into it.
    /// </summary>
    private List<ExchangeInfoTask.ExchangeProduct> currentExchangeProducts;

    /// <summary>
    /// Created in onFirstStart and used by onOpen, onClose and every selection, so onFirstStart
    /// must run before those.
    /// </summary>
    private TopBar tradeTopBar;

    /// <summary>
    /// Passed to ReceiveReward when purchased rewards are shown.
    /// </summary>
    private ResourceHandler _resourceHandler;

    /**
     * 起動時処理
     */
    public override void onFirstStart()
    {
        UIManager.GetInstance().AttachAtlas(this.gameObject, true);

        // The cache lists are created only while still null, so a second call keeps the existing
        // entries.
        if (_cacheSeriesIdList == null)
        {
            _cacheSeriesIdList = new List<int>(TradePage.MAX_SERIES_CACHE_NUM);
        }
        if (_cacheRefCountList == null)
        {
            _cacheRefCountList = new List<int>(TradePage.MAX_SERIES_CACHE_NUM);
        }
        if (_cacheResourceList == null)
        {
            _cacheResourceList = new List<string>();
        }

        // Clones the plate template under the wrap content. UIWrapContent recycles these children
        // and calls _OnInitializeItem whenever one is placed at a new real index.
        for (int i = 0; i < TradePage.PRODUCT_SCROLL_OBJECT_NUM; i++)
        {
            NGUITools.AddChild(_wrapContent.gameObject, _productPlateOriginal);
        }
        // The template is hidden so that only the clones appear in the scroll.
        _productPlateOriginal.gameObject.SetActive(false);

        _wrapContent.onInitializeItem = _OnInitializeItem;
        // A minIndex of 0, together with the maxIndex set for each series, bounds the scroll to
        // product indices.
        _wrapContent.minIndex = 0;

        IsShowFooterMenu = true;

        BGTexture.gameObject.layer = LayerMask.NameToLayer("FrontUI");


		// Back navigation from the top bar returns to MyPage with menu index 5 and skips the card
		// motion. Once the view change finishes, it opens the shop supply screen.
		UIManager.ChangeViewSceneParam changeViewParam = new UIManager.ChangeViewSceneParam();
		changeViewParam.MyPageMenuIndex = 5;
		changeViewParam.IsCutCardMotion = true;

		changeViewParam.OnFinishChangeView = () => {
			MyPageMenu.Instance.GoToShopSupply();
		};


		GameObject topbar = UIManager.GetInstance ().CreateTopBar (gameObject, SystemText.Get("Nt_Trade_001"), UIManager.ViewScene.MyPage, true, changeViewParam).gameObject;
		topbar.layer = LayerMask.NameToLayer ("MyPage");
		tradeTopBar = topbar.GetComponent<TopBar>();

        base.onFirstStart();

        // AddMissingComponent reuses an existing ResourceHandler instead of adding a second one.
        _resourceHandler = gameObject.AddMissingComponent<ResourceHandler>();
        if (UIManager.IsIphoneX)
        {
            // Only x and y are enlarged to 1.6; z keeps its current value.
            BGTexture.transform.localScale = new Vector3(1.6f, 1.6f, BGTexture.transform.localScale.z);
        }
    }

    /**
     * CreateViewScene実施後の処理
     */
    protected override void onOpen()
    {
        // A fresh list on each open. loadSeriesImages appends every path it loads to this list, so
        // the list must exist before that coroutine starts.
        _loadedResourceList = new List<string>();
		// The currency stays hidden until a series is selected and ShowExchangeCurrency runs.
		tradeTopBar.HideExchangeCurrency ();
        StartGetExchangeInfo(OnExchangeRequestFinished);

        base.onOpen();
    }

    protected override void onClose()
    { 
		tradeTopBar.HideExchangeCurrency();

        base.onClose();
    }

    void StartGetExchangeInfo(System.Action<NetworkTask.ResultCode> callbackOnSuccess)
    {
        var task = new ExchangeInfoTask();
        // Connect runs as a coroutine on this page and passes the result code to the callback. The
        // callback then reads the series and products from Wizard.Data.Load.data.
        StartCoroutine(Toolbox.NetworkManager.Connect(task, callbackOnSuccess));
    }

    void OnExchangeRequestFinished(NetworkTask.ResultCode resultCode)
    {
        // With no series loaded, no drumroll is built and OnReadyViewScene is not called from this
        // path.
        if (Wizard.Data.Load.data._exchangeSeries != null && Wizard.Data.Load.data._exchangeSeries.Count > 0)
        {
            StartCoroutine(loadSeriesImages(() =>
            {
                // Rebuilt in the same order as _exchangeSeries, so drumroll positions map straight
                // to exchange ids.
                _exchangeId = new List<int>();
                foreach (var item in Wizard.Data.Load.data._exchangeSeries)
                {
                    _exchangeId.Add(item.exchange_id);
                }

                // 最終更新日が最新のシリーズを選択
                // 最新日に同じのものない場合は，IDの一番小さいのシリーズを選択
                // API呼び出しがシリーズのインデックスを指定していない場合は，デフォルトでデフォルトシリーズを選択
                // API呼び出しがシリーズのインデックスを指定したら，指定されるシリーズを選択
                int seriesIndex = DEFAULT_INDEX;
                if (OpenExchangeId != -1)
                {
                    // Example: if OpenExchangeId is 7 and 7 is a loaded id, series 7 is chosen.
                    // Otherwise the id of the first loaded series is used. The request is cleared
                    // here, so a later refresh falls back to sort order.
                    seriesIndex = OpenExchangeId;
                    OpenExchangeId = -1;
                    if (!_exchangeId.Contains(seriesIndex))
                    {
                        seriesIndex = _exchangeId[0];
                    }
                }
                else
                {
                    // Without a request, only series sharing the highest sort_id stay as
                    // candidates. With sort_ids {3, 5, 5}, two candidates remain and FindMin on
                    // exchange_id decides; a single top sort_id is used directly.
                    int maxId = Wizard.Data.Load.data._exchangeSeries.Max(w => w.sort_id);
                    var maxSeriesList = Wizard.Data.Load.data._exchangeSeries.FindAll(s => s.sort_id == maxId);
                    
                    if (maxSeriesList.Count > 1)
                    {
                        var minItem = maxSeriesList.FindMin(s => s.exchange_id);
                        seriesIndex = minItem.exchange_id;
                    }
                    else
                    {
                        seriesIndex = maxSeriesList[0].exchange_id;
                    }
                }
                
                // At this point seriesIndex holds an exchange id, not a list position, and it keys
                // the product and master dictionaries directly.
                this.currentExchangeProducts = Wizard.Data.Load.data._exchangeProducts[seriesIndex];
                _selectSeriesInfo = Wizard.Data.Master.ZenvalorExchangeData[seriesIndex];
                _selectSeries = Wizard.Data.Load.data._exchangeSeries.Find(item => item.exchange_id == seriesIndex);

                // Turns the chosen exchange id back into its position in the series list, which is
                // what the drumroll and onSelectSeries expect. If the id is not found (-1), the
                // position falls back to 0.
                int selectIndex = Wizard.Data.Load.data._exchangeSeries.IndexOf(_selectSeries);

                if (selectIndex < 0)
                {
                    selectIndex = 0;
                }

                // シリーズのロゴをページの上に並ばせるためのScrollManagerメソッドを実行
                var items = _seriesImageList.ConvertAll(tex => new ShopDrumrollScrollManager.DrumrollItem(tex));
                StartCoroutine(
                    _drumrollManager.CreateDrumrollScroll_Coroutine(
                        items,
                        selectIndex,
                        onSelectSeries,
                        () =>
                        {
                            // This completion callback selects the starting position. It signals
                            // the view scene ready only after that series' products are in place,
                            // which may be after an asset load.
                            onSelectSeries(selectIndex
                                , () => {
                                    UIManager.GetInstance().OnReadyViewScene(true);
                                });
                        })
                );
            }));
        }
    }

    /// <summary>
    /// Loads all series logos and the shared title background as one asynchronous group. It then
    /// reads each logo as a Texture in series order and sets the title texture before invoking the
    /// callback.
    /// </summary>
    IEnumerator loadSeriesImages(System.Action callBack = null)
    {
        List<string> assetList = new List<string>();

        foreach (var item in Wizard.Data.Load.data._exchangeSeries)
        {
            ZenvalorExchangeData series = Wizard.Data.Master.ZenvalorExchangeData[item.exchange_id];
            assetList.Add(
                Toolbox.ResourcesManager.GetAssetTypePath(
                    series.logo_image,
                    Cute.ResourcesManager.AssetLoadPathType.Exchange,
                    false));
        }
        assetList.Add(
            Toolbox.ResourcesManager.GetAssetTypePath(
                "nt_exchange_title_bg"
                , Cute.ResourcesManager.AssetLoadPathType.Exchange
                , false));
        // The textures are read only after this group load has completed.
        yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(assetList, null, true));
        _loadedResourceList.AddRange(assetList);
        // Cleared before refilling, so the positions in this list match the series list on every
        // reload.
        _seriesImageList.Clear();

        foreach (var item in Wizard.Data.Load.data._exchangeSeries)
        {
            ZenvalorExchangeData series = Wizard.Data.Master.ZenvalorExchangeData[item.exchange_id];
		    UnityEngine.Texture texture = Toolbox.ResourcesManager
			    .LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(series.logo_image,
			        Cute.ResourcesManager.AssetLoadPathType.Exchange, true), true) as UnityEngine.Texture;
            _seriesImageList.Add(texture);
        }
        Texture tex = Toolbox.ResourcesManager
				.LoadObject (Toolbox.ResourcesManager.GetAssetTypePath ("nt_exchange_title_bg", Cute.ResourcesManager.AssetLoadPathType.Exchange, true), true) as Texture;
		TitleLogoTexture.mainTexture = tex;
        callBack.Call(); 
    }


    // ドラムロールの表示が確定した時に実行されるメソッド
    // ドラムロールのScrollManagerから直接呼ばれる
    private void onSelectSeries(int seriesIndex)
    {
        onSelectSeries(seriesIndex, null);
    }

    /// <summary>
    /// Called with a list position. The drumroll uses the overload without onFinish, while the
    /// first selection passes a callback that readies the view.
    /// </summary>
    private void onSelectSeries(int seriesIndex, System.Action onFinish)
    {
        if (seriesIndex < 0)
        {
            // A negative position is treated as the first series.
            seriesIndex = 0;
        }

        // Maps the position to an exchange id. The products, the master entry and the server entry
        // are all looked up by that id.
        int exchangeId = _exchangeId[seriesIndex];
        this.currentExchangeProducts = Wizard.Data.Load.data._exchangeProducts[exchangeId];
        _selectSeriesInfo = Wizard.Data.Master.ZenvalorExchangeData[exchangeId];
        _selectSeries = Wizard.Data.Load.data._exchangeSeries.Find(item => item.exchange_id == exchangeId);

        //タイトルテキスト更新
        _wrapContent.maxIndex = this.currentExchangeProducts.Count + 1;
        _lblTitle.text = SystemText.Get(_selectSeriesInfo.name);
        _labelSeriesDescription.text = SystemText.Get(_selectSeriesInfo.description);
		// The currency is shown at once for the new series and set again after a fresh asset load
		// finishes.
		tradeTopBar.ShowExchangeCurrency (_selectSeries.currency_type, _selectSeries.currency_id);

        // キャッシュ済みかをチェック
        int index = _cacheSeriesIdList.IndexOf(seriesIndex);
        if (index != -1)
        {
            //キャッシュ済み
            _cacheRefCountList[index]++;
            // Cache hit: the reference count goes up and the scroll is redrawn without loading
            // anything.
            ResetExchangeItemScroll(currentExchangeProducts.Count);
            onFinish.Call();
            return;
        }

        //キャッシュされていない場合新たにキャッシュする
        //キャッシュMAXの場合、最も参照回数が少ないキャッシュを破棄　16/01/25修正マージ
        if (_cacheSeriesIdList.Count >= TradePage.MAX_SERIES_CACHE_NUM)
        {
            int minCacheIndex = 0;
            int minCacheValue = _cacheRefCountList[0];
            for (int i = 1; i < _cacheRefCountList.Count; i++)
            {
                if (minCacheValue > _cacheRefCountList[i])
                {
                    minCacheValue = _cacheRefCountList[i];
                    minCacheIndex = i;
                }
            }
            DeleteCacheSeriesByCashIndex(minCacheIndex);
        }

        //商品モデル　アイコンロード
        StartCoroutine(loadExchangeItem( () => 
        {  
            tradeTopBar.ShowExchangeCurrency (_selectSeries.currency_type, _selectSeries.currency_id);
            ResetExchangeItemScroll(currentExchangeProducts.Count);
            _cacheSeriesIdList.Add(seriesIndex);
            _cacheRefCountList.Add(1);
            onFinish.Call();
        }));
    }

    private void ResetExchangeItemScroll(int itemCount)
    {
        // For 5 products maxIndex becomes 4, so real indices 0 through 4 are valid. The wrap
        // content is re-sorted, the view is scrolled back to its start, and WrapContent is run so
        // the plates pick up the new series.
        _wrapContent.maxIndex = itemCount - 1;
        _wrapContent.SortBasedOnScrollMovement();
        _scrollView.ResetPosition();
        _wrapContent.WrapContent();;
    }

    /// <summary>
    /// Receives the plate, its child slot and the real product index from the wrap content.
    /// </summary>
    private void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (_selectSeriesInfo == null)
        {
            return;
        }
        // Indices outside the product list hide the plate instead of leaving old data visible.
        if (realIndex >= currentExchangeProducts.Count || realIndex < 0)
        {
            //add for 16/01/15
            go.SetActive(false);
            return;
        }
        //リストに返次と活動化
        go.SetActive(true);

        TradeScrollItem item = go.GetComponent<TradeScrollItem>();
        EventDelegate eventDelegate;
        // button_type chooses the handler: card series open the card-exchange dialog, and every
        // other series uses the buy flow. The handler is bound by method name, so renaming
        // OnPushChooseBtn or OnPushBuyButton breaks it at runtime.
        if ((ItemButtonType)_selectSeries.button_type == ItemButtonType.Card)
        { 
            eventDelegate = new EventDelegate(this, "OnPushChooseBtn");
        }
        else
        {
            eventDelegate = new EventDelegate(this, "OnPushBuyButton");
        }

        // The plate's own TradeScrollItem becomes the handler's single argument.
        eventDelegate.parameters[0].value = item;
        item.SetData(_selectSeries, this.currentExchangeProducts[realIndex], eventDelegate, () => { });

    }

    /// <summary>
    /// Gathers a list of distinct paths for the selected series: the currency and ticket textures,
    /// the discount label, and for each product its item image (emotion or normal path type), its
    /// icon and its reward image. It then loads them as one group behind a non-blocking loading
    /// indicator.
    /// </summary>
    IEnumerator loadExchangeItem(System.Action callBack = null)
    {
        UIManager.GetInstance().createInSceneCenterLoading(centerIcon: false, block: false);

        List<string> listResource = new List<string>();
        string assetCurrencyPath = Toolbox.ResourcesManager.GetAssetTypePath(ShopCommonUtility.GetExchangeTexName(_selectSeries.currency_type, _selectSeries.currency_id, ShopCommonUtility.TexType.currency), Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, false);
        if (!listResource.Contains(assetCurrencyPath))
        {
            listResource.Add(assetCurrencyPath);
        }

        string assetTicketPath = Toolbox.ResourcesManager.GetAssetTypePath(ShopCommonUtility.GetExchangeTexName(_selectSeries.currency_type, _selectSeries.currency_id, ShopCommonUtility.TexType.thumbnail), Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, false);
        if (!listResource.Contains(assetTicketPath))
        {
            listResource.Add(assetTicketPath);
        }

        // ディスカウントの文字
        string assetDiscountPath = Toolbox.ResourcesManager.GetAssetTypePath ("nt_title_discount", Cute.ResourcesManager.AssetLoadPathType.Exchange, false);
        if (!listResource.Contains(assetDiscountPath))
        {
            listResource.Add(assetDiscountPath);
        }

        currentExchangeProducts.ForEach(s =>
        {
            // Item
            var tmpItemImage = s.item_image;
            var itemPath = string.Empty;
            if (s.IsEmotionProduct())
            {
                itemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem, false);
            }
            else
            {
                itemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, false);
            }
            if (!listResource.Contains(itemPath))
            {
                listResource.Add(itemPath);
            }

            // IconのImage
            var tmpItemIcon = s.item_icon;
            var iconPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpItemIcon, Cute.ResourcesManager.AssetLoadPathType.ExchangeIcon, true);
            if (!listResource.Contains(iconPath))
            {
                listResource.Add(iconPath);
            }

            // Reward
            var tmpRewardItemImage = s.item_image;
            // Built from the same item_image with the ExchangeItem type, so for non-emotion
            // products this path equals itemPath and the Contains check skips it.
            var rewardItemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpRewardItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, false);

            if (!listResource.Contains(rewardItemPath))
            {
                listResource.Add(rewardItemPath);
            }
        });
        yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(listResource, null, true));
        UIManager.GetInstance().closeInSceneCenterLoading();

        for (int i = 0; i < listResource.Count; i++)
        {
            // Every loaded path is appended, even one that another cached series has already
            // added.
            _cacheResourceList.Add(listResource[i]);
        }
        callBack.Call();
    }

    private void DeleteCacheSeriesByCashIndex(int cacheIndex)
    {
        List<string> listResource = new List<string>();
        // cacheIndex is a cache slot. The value stored there is a list position, which _exchangeId
        // maps to the exchange id.
        int exchangeId = _exchangeId[_cacheSeriesIdList[cacheIndex]];
        ExchangeInfoTask.ExchangeSeries series = Wizard.Data.Load.data._exchangeSeries.Find(item => item.exchange_id == exchangeId);

        // Rebuilds the currency, ticket, item and reward paths the same way loadExchangeItem did,
        // and removes them as a group; the discount label and the icons are not in this list.
        string assetCurrencyPath = Toolbox.ResourcesManager.GetAssetTypePath(ShopCommonUtility.GetExchangeTexName(series.currency_type, series.currency_id, ShopCommonUtility.TexType.currency), Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, false);
        if (!listResource.Contains(assetCurrencyPath))
        {
            listResource.Add(assetCurrencyPath);
        }

        string assetTicketPath = Toolbox.ResourcesManager.GetAssetTypePath(ShopCommonUtility.GetExchangeTexName(series.currency_type, series.currency_id, ShopCommonUtility.TexType.thumbnail), Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, false);
        if (!listResource.Contains(assetTicketPath))
        {
            listResource.Add(assetTicketPath);
        }

        Wizard.Data.Load.data._exchangeProducts[exchangeId].ForEach(s =>
        {
            // Item
            var tmpItemImage = s.item_image;
            var itemPath = string.Empty;
            if (s.IsEmotionProduct())
            {
                itemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem, false);
            }
            else
            {
                itemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, false);
            }
            if (!listResource.Contains(itemPath))
            {
                listResource.Add(itemPath);
            }


            var tmpRewardItemImage = s.item_image;
            var rewardItemPath = Toolbox.ResourcesManager.GetAssetTypePath(tmpRewardItemImage, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, false);

            if (!listResource.Contains(rewardItemPath))
            {
                listResource.Add(rewardItemPath);
            }
        });
        Toolbox.ResourcesManager.RemoveAssetGroup(listResource);

        // Both cache lists drop the same slot so they stay parallel.
        _cacheSeriesIdList.RemoveAt(cacheIndex);
        _cacheRefCountList.RemoveAt(cacheIndex);

        // Reward Image もここで削除するように変更　已マージ
        for (int i = 0; i < listResource.Count; i++)
        {
            // List.Remove drops only the first occurrence of each path.
            _cacheResourceList.Remove(listResource[i]);
        }
    }

    public void DirectPurchase(ExchangeInfoTask.ExchangeProduct ProductInfo)
    {
        // Buys one unit with no dialog. The callback then sets, or adds, the owned amount for the
        // product to the value stored from the response, and runs the success flow.
        var task = new ExchangeBuyTask();
        task.SetParameter(ProductInfo.product_id, 1);
        StartCoroutine(Toolbox.NetworkManager.Connect(task, resultCode =>
        {
            var loadDetail = Wizard.Data.Load.data;
            if (loadDetail._exchangeOwnReward.ContainsKey(ProductInfo.product_id))
            {
                loadDetail._exchangeOwnReward[ProductInfo.product_id] = loadDetail._exchangeProductAmountAfterBuy;
            }
			else
			{
				loadDetail._exchangeOwnReward.Add (ProductInfo.product_id, loadDetail._exchangeProductAmountAfterBuy);
			}
            OnBuyProductSuccess(ProductInfo);
        }));
    }

    /**
	 * 購入するボタンを押すと、購入できるのとできないのの判断分岐。
	 * 購入できるのなら1メソッドで購入。足りなかったら足りないお知らせの画面。
	 * @param item　選んだシリーズ
	 */
    private void OnPushBuyButton(TradeScrollItem item)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        if (item.HaveEnoughCurrency())
        {
            // Products priced at 0 or less skip the quantity dialog.
            if (item.ProductInfo.price <= 0)
            { // 購入のダイアログなしに直接購入
                DirectPurchase(item.ProductInfo);
            }
			else
			{ //ダイアログで購入
				CreateClassExchangeDialog (item.ProductInfo);
			}
        }
		else
		{
			// When currency is short, the jump tip type follows currency_type. Types 1, 2 or 3,
			// and 9 use fixed jump types; any other type passes the series' currency type and id.
			switch (item.ExchangeSeries.currency_type) 
			{
            case 1:
				NtJumpTipsMgr.GetInstance ().OpenJumpTips (UIManager.GetInstance ().NtJumpTipsObj, NtJumpTipsMgr.JumpType.YiTai, -1, -1, null, null);
				break;
			case 2:
			case 3:
				NtJumpTipsMgr.GetInstance ().OpenJumpTips (UIManager.GetInstance ().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Crystal, -1, -1, null, null);
				break;
			case 9:
				NtJumpTipsMgr.GetInstance ().OpenJumpTips (UIManager.GetInstance ().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Coin, -1, -1, null, null);
				break;
			default:
				NtJumpTipsMgr.GetInstance ().OpenJumpTips (UIManager.GetInstance ().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Exchange, item.ExchangeSeries.currency_type, item.ExchangeSeries.currency_id, null, null);
				break;
			}
		}
    }

    private void CreateClassExchangeDialog(ExchangeInfoTask.ExchangeProduct product)
    {
        // While _dialogExchangeBuy is set, no new dialog is created.
        if(_dialogExchangeBuy != null) return;

        _dialogExchangeBuy = CreateBaseDialogForExchangeBuy(product);

        var popup =
            GameObject
                .Instantiate(_PrefabDialogSelectBuyMeans)
                .GetComponent<TradeSelectBuyNumPopup>();
        _dialogExchangeBuy.SetObj(popup.gameObject);
        _dialogExchangeBuy.SetButtonLayout(DialogBase.ButtonLayout.NONE);
        // The popup reports purchases through OnBuyProductSuccess, the same handler DirectPurchase
        // uses.
        popup.OnProductBySuccess = OnBuyProductSuccess;
        popup.Init(_dialogExchangeBuy, _selectSeries, product);
        _dialogExchangeBuy.SetPanelDepth(200);
    }

    private DialogBase CreateBaseDialogForExchangeBuy(ExchangeInfoTask.ExchangeProduct product)
    {
        var dialogBase = UIManager.GetInstance().CreateDialogClose(false);
        dialogBase.SetSize(DialogBase.Size.M);
       
		string title = string.Empty;
		if (product.IsEmotionProduct())
		{
			// Emotion products take their title from the emotion master entry of the first reward,
			// so they need at least one reward.
			var exchangeEmotionData = Wizard.Data.Master.ZenvalorEmotionData[product.rewards[0].reward_detail_id];
            title = SystemText.Get("Nt_Trade_005") + Data.Master.ZenvalorEmotionConfigTextDic[exchangeEmotionData.stamp_description];
		}
		else
		{
            title = SystemText.Get("Nt_Trade_005") + SystemText.Get(product.product_name);
		}			
        dialogBase.SetTitleLabel(title);
        dialogBase.SetReturnMsg(null, "", "", "", "", "");       

        return dialogBase;
    }

    private void OnBuyProductSuccess(ExchangeInfoTask.ExchangeProduct product)
    {
        // A product without rewards shows a plain OK dialog with its dialog_info text. Otherwise,
        // the rewards stored by the last buy response are shown through ReceiveReward.
        if (product.rewards == null || product.rewards.Count <= 0)
        {
			DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
			dialogBase.SetSize (DialogBase.Size.M);

			dialogBase.SetTitleLabel (SystemText.Get("Mail_0021"));

	        dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

			dialogBase.SetText (SystemText.Get (product.dialog_info));
		}
        else
        {
            NGUITools.AddMissingComponent<ReceiveReward>(this.gameObject).ShowReadDialog(ConvertFromExchangeReward(), MailReceive, gameObject, _resourceHandler);
        }
		//如果是月卡的话需要更新一次月卡数据
		if (product.is_month_card) 
		{
			UIManager.GetInstance().StartCoroutine(
				Toolbox.NetworkManager.Connect(new Wizard.MonthCardInfoTask()));
		}
		int currencyAmount = Wizard.Data.Load.data._exchangeCurrencyAmountAfterBuy;
        // Only a currency id already in the dictionary is updated; an unknown id is not added.
        if (Wizard.Data.Load.data._exchangeCurrency.Keys.Contains(_selectSeries.currency_id))
        {
            Wizard.Data.Load.data._exchangeCurrency[_selectSeries.currency_id] = currencyAmount;
        }

		tradeTopBar.UpdateExchangeCurrency ();

		// Re-wrapping the scroll and calling UpdateTradeItemUI refresh every plate after the
		// purchase.
		_scrollView.ResetPosition();
        _wrapContent.WrapContent();
        UpdateTradeItemUI();
        UIManager.GetInstance().UpDateRupyNum();
        UIManager.GetInstance().UpDateCrystalNum();
    }

    private void UpdateTradeItemUI()
    {
        // Walks all children of the wrap content, hidden ones included, and each child must carry
        // a TradeScrollItem.
        for (int i = 0; i < _wrapContent.transform.childCount; i++)
        {
            _wrapContent.transform.GetChild(i).GetComponent<TradeScrollItem>().UpdateUI();
        }
    }

    private List<ReceivedReward> ConvertFromExchangeReward()
    {
        List<ReceivedReward> list = new List<ReceivedReward>();

        // Copies each reward from the last exchange response into a new list through
        // CloneReceiveReward.
        for (int i = 0; i < Wizard.Data.Load.data._exchangeRewards.Count; i++)
        {
            ReceivedReward r = new ReceivedReward();
            r = ReceivedReward.CloneReceiveReward(Wizard.Data.Load.data._exchangeRewards[i]);
            list.Add(r);
        }

        return list;
    }

    private void OnPushChooseBtn(TradeScrollItem item)
    {
        // Opens an XL dialog holding a copy of the card-exchange prefab for the selected series,
        // titled with the long name of its target card set.
        DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
        NtCardExchange exchangeClone = GameObject.Instantiate(_ntCardExchange);
        dialogBase.SetObj(exchangeClone.gameObject);
        dialogBase.SetSize(DialogBase.Size.XL);
        string title = SystemText.Get("Nt_tokuten_card_kit_001", new string[] { Data.Master.CardSetNameMgr.Get(_selectSeries.target_card_set.ToString()).LongName });
        dialogBase.SetLayer("MyPage");
        dialogBase.SetTitleLabel(title);
        dialogBase.SetPanelDepth(3000);

        // The top bar currency is refreshed when this dialog closes, since an exchange inside it
        // may have spent currency.
        dialogBase.OnClose = () => tradeTopBar.UpdateExchangeCurrency();

        exchangeClone.Init(_selectSeries);
    }
}
