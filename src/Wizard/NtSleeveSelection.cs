/*
 * Drives a two-tab sleeve screen: the first tab pages through the player's acquired sleeves,
 * previews one and commits it through a callback, and the second pages through purchasable sleeve
 * products and runs the buy flow. Init builds the owned-series and sleeve-id lists from master
 * data, wires the UI events, opens the first tab and then requests the shop data over the network.
 * After any filter, tab switch, purchase or glow exchange, updateSeries, initPage and updateUI run
 * again in that order. Both tabs share one page counter and draw three grids each (previous,
 * current and next page), so a position tween can slide a neighbour into view before updateUI
 * redraws around the new page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Cute;
using Cute.CollectionsExtension;

using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

namespace Wizard
{
    /// <summary>
    /// A MonoBehaviour whose inspector references must all be assigned, because Init and
    /// initEventListener dereference them without null checks.
    /// </summary>
    public class NtSleeveSelection : MonoBehaviour
    {
        //カテゴリタブのUI
        public UISprite btnTab1;
        public UISprite btnTab2;

        public GameObject btnFilter;  //フィルターボタン
        public UILabel txtFilter;     //シリーズ名

        public GameObject BtnScale;   //拡大ボタン
        /// <summary>
        /// updateUI puts the previewed sleeve's texture on TexContain1 in the first tab and
        /// deactivates TexContain2 on both tabs.
        /// </summary>
        public GameObject TexContain1;
        public GameObject TexContain2;
        public UITexture TexContain2Item;

        //カード選択のUI
        public GameObject RightContain1;    //一覧と選択ができるパーツ
        /// <summary>
        /// The three grids hold the previous, current and next page of owned sleeves; items are
        /// cloned from itemPage1..3 only when a grid has fewer children than a page needs.
        /// </summary>
        public UIGrid gridPage1;
        public UIGrid gridPage2;
        public UIGrid gridPage3;
        /// <summary>
        /// The tweened container of the three owned-sleeve grids; the page buttons slide it
        /// sideways and reset it to zero when the tween ends.
        /// </summary>
        public GameObject pageParent1;
        public NtSelectSleeveItem itemPage1;
        public NtSelectSleeveItem itemPage2;
        public NtSelectSleeveItem itemPage3;

        //カードショップのUI
        public GameObject RightContain2;    //一覧と選択ができるパーツ
        /// <summary>
        /// Shop counterparts of gridPage1..3, with the same previous/current/next roles, holding
        /// NtPurchaseSleeveItem entries.
        /// </summary>
        public UIGrid gridPage4;
        public UIGrid gridPage5;
        public UIGrid gridPage6;
        public GameObject pageParent2;
        public NtPurchaseSleeveItem itemPage4;
        public NtPurchaseSleeveItem itemPage5;
        public NtPurchaseSleeveItem itemPage6;

        //共通
        public UILabel CurPage1;
        /// <summary>
        /// Two pager sets share the same handlers and one page counter; initPage shows or hides
        /// both sets together.
        /// </summary>
        public GameObject BtnPrePage1;
        public GameObject BtnNextPage1;
        /// <summary>
        /// Drag areas turn one page per drag gesture, through onDragPage and onDragPageEnd.
        /// </summary>
        public GameObject BtnDragPage1;

        public UILabel CurPage2;
        public GameObject BtnPrePage2;
        public GameObject BtnNextPage2;
        public GameObject BtnDragPage2;

        /// <summary>
        /// Shown only in the shop tab, and only when the current product is found and not yet
        /// purchased.
        /// </summary>
        public GameObject ContainerBuy;
        public UILabel TxtMoney;    //ルピー
        public UILabel TxtDiamond;  //クリスタル
        public UILabel TxtFree;     //配布

        /// <summary>
        /// Holds the button that commits the previewed sleeve; updateUI shows it only in the
        /// owned-sleeve tab.
        /// </summary>
        public GameObject ContainerChange;
        public GameObject BtnBuy;
        public GameObject BtnSwitch;

        public CardSleeveSelectBuyMeansDialog _prefabDialogSelectBuyMeans;
        public PurchaseConfirm _prefabDialogPurchaseConfirm;

        /// <summary>
        /// The committed sleeve. It changes only in Init and onClickSwitch and is passed to every
        /// list item alongside the previewed curSleeveID.
        /// </summary>
        [NonSerialized]
        public Int64 nowSelectSleeveId;

        /// <summary>
        /// The sleeve being previewed; clicking an item changes it without committing it.
        /// </summary>
        private Int64 curSleeveID = 0;

        /// <summary>
        /// Items per page: 10 in the owned list and 3 in the shop list. All page arithmetic divides
        /// by these, so neither may be zero.
        /// </summary>
        private int MAX_ITEM_PAGE1 = 10;  //一覧
        private int MAX_ITEM_PAGE2 = 3;   //店

        /// <summary>
        /// 0 for the owned-sleeve tab, 1 for the shop tab; set only through setTab.
        /// </summary>
        private int curTab;
        /// <summary>
        /// A 1-based page index that wraps around in the pager handlers. totalPageNo is the page
        /// count of whichever list the current tab shows.
        /// </summary>
        private int curPageNo = 0;
        private int totalPageNo = 0;
        /// <summary>
        /// True while a page-slide tween runs; a second page turn during that time redraws at once
        /// instead of waiting for the first tween to finish.
        /// </summary>
        private bool switchingPage = false;
        /// <summary>
        /// Latches after the first onDrag of a gesture so that one drag turns only one page;
        /// cleared on drag end.
        /// </summary>
        private bool dragingPage = false;
        private System.Action sleeveChangeCallback;

        /// <summary>
        /// Ids of acquired sleeves that pass the current series filter, in master acquired-list
        /// order.
        /// </summary>
        private List<Int64> sleeveIDList = new List<Int64>();

        /// <summary>
        /// Shop products that pass the series filter and carry at least one non-sleeve reward.
        /// </summary>
        private List<Wizard.Scripts.Network.Data.TaskData.SleevePurchase.SleeveProductInfo> productList = new List<SleeveProductInfo>();
        private int curProductID;

        /// <summary>
        /// -1 means no series filter ("all"); otherwise a series id, or the premium pseudo-series
        /// id.
        /// </summary>
        private int curOwnedSeriesID = -1;
        private int curPurchaseSeriesID = -1;
        /// <summary>
        /// Distinct series among acquired sleeves, plus the premium pseudo-series when any premium
        /// sleeve is owned; onClickFilter sorts both lists in place.
        /// </summary>
        private List<int> _ownedSeries = new List<int>();
        private List<int> _purchaseSeries = new List<int>();

        /// <summary>
        /// A non-null value blocks createPurchaseConfirmDialog from opening another confirmation.
        /// </summary>
        private DialogBase _dialogPurchaseConfirm;
        private DialogBase _dialogSelectBuyMeans;
        private DialogBase _dialogCrystalShortage;
        private bool _isBuyConnect = false;

        private const float OPEN_TIME = 0.3f;

        public UIGrid btnGrid;
        public GameObject glowBtn;
        public NtGlowDialogParts glowDialogParts;
        /// <summary>
        /// Filled by UpdateSelectButton with the exchange target and its glow cost, then read when
        /// the glow button is clicked.
        /// </summary>
        private Int64 glow_sleeve_id;
        private int cost;

        /// <summary>
        /// Index into the filter drumroll, where 0 is "all" and n maps to the (n-1)th sorted
        /// series; the drumroll callback keeps it current.
        /// </summary>
        private int _categoryDialogSelection;

        /// <summary>
        /// Reward image paths loaded for the shop, released as a group in OnDestroy.
        /// </summary>
        private List<string> _loadedResourceList = new List<string>();

        /// <summary>
        /// Releases the sleeve textures held by the card manager and the shop reward images; later
        /// uses of those assets must load them again.
        /// </summary>
        private void OnDestroy()
        {
            //今はアトリエ画面しかないので、ここでスリーブのテクスチャを落とす
            ToolboxGame.UIManager.getUIBase_CardManager().UnloadSleeveTexture();
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
            _loadedResourceList.Clear();
        }

        /// <summary>
        /// Textures already loaded by GetTexture, keyed by resource path, so each path loads only
        /// once.
        /// </summary>
        private Dictionary<string, Texture> loadTexsDic
            = new Dictionary<string, Texture>();

        /// <summary>
        /// Returns a cached texture, loading it on the first request for that path; a failed load
        /// returns null.
        /// </summary>
        public Texture GetTexture(string path)
        {
            if (!loadTexsDic.ContainsKey(path))
            {
                var go = Toolbox.ResourcesManager.LoadObject(path);
                // A failed load is not cached, so a later call for the same path tries again.
                if (go == null) { return null; }
                loadTexsDic.Add(path, go as Texture);
            }

            return loadTexsDic[path];
        }

        /// <summary>
        /// Sets both the previewed and committed sleeve to sleeveId and keeps the callback that
        /// onClickSwitch fires; the sleeve id must exist in master data because its category is
        /// read straight away.
        /// </summary>
        public void Init(Int64 sleeveId, System.Action callback)
        {
            nowSelectSleeveId = sleeveId;
            curSleeveID = sleeveId;
            sleeveChangeCallback = callback;

            Sleeve sleeveMaster = Data.Master.SleeveMgr.Get(this.curSleeveID);
            // The initial owned-list filter is the series of the starting sleeve, not "all".
            curOwnedSeriesID = sleeveMaster._categoryId;

            //シリーズ一覧取得
            List<Sleeve> sleeveList = Data.Master.SleeveMgr.GetAcquiredList();
            // Skips acquired entries missing from master data, so neither the series list nor the
            // id list holds an unknown sleeve.
            for (int i = 0; i < sleeveList.Count; i++)
            {
                long sleeveID = sleeveList[i].sleeve_id;
                if (Data.Master.SleeveMgr.IsContainsInMaster(sleeveID))
                {
                    Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveID);
                    if (!_ownedSeries.Contains(sleeve._categoryId))
                    {
                        _ownedSeries.Add(sleeve._categoryId);
                    }
                    // Premium sleeves keep their own category as well, so they appear both under
                    // their series and under the premium pseudo-series.
                    if (sleeve.IsPremiumSleeve && !_ownedSeries.Contains((int)Define.SLEEVE_GROUP_EX.PREMIUM_SLEEVES))
                    {
                        _ownedSeries.Add((int)Define.SLEEVE_GROUP_EX.PREMIUM_SLEEVES);
                    }
                    if (sleeve._categoryId == sleeveMaster._categoryId)
                    {
                        this.sleeveIDList.Add(sleeveID);
                    }
                }
            }

            //イベントリスナー
            initEventListener();

            // Opens the first tab without a click sound; this calls updateSeries and initPage,
            // which rebuild sleeveIDList from curOwnedSeriesID.
            OnSwitchTab(btnTab1.gameObject);

            //カード商品一覧の取得
            SleevePurchaseInfoTask task = new SleevePurchaseInfoTask();
            task.SetParameter();

            // The shop data arrives asynchronously, so until this callback runs the shop tab works
            // from whatever Data.SleevePurchaseInfo held before.
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
                result =>
                {
                    var imagePathList = new List<string>();
                    //各シリーズのイメージ取得

                    foreach (var sleeveSeriesPurchaseInfo in Data.SleevePurchaseInfo.seriesList)
                    {
                        // _purchaseSeries is filled only here and is never cleared, so the shop
                        // filter offers every series that the server returned.
                        if (!_purchaseSeries.Contains(sleeveSeriesPurchaseInfo.series_id))
                        {
                            _purchaseSeries.Add(sleeveSeriesPurchaseInfo.series_id);
                        }

                        foreach (var productInfo in sleeveSeriesPurchaseInfo.productList)
                        {

                            // Counts non-sleeve rewards; a product whose rewards are all sleeves
                            // (count 0) is left out of the shop list and gets no images loaded.
                            var count = 0;
                            var rewardLength = productInfo.rewardInfoList.Count;
                            for (var i = 0; i < rewardLength; i++)
                            {
                                if (productInfo.rewardInfoList[i].Type != (int)Define.BonusItemType.TYPE_SLEEVE)
                                {
                                    count++;
                                }
                            }
                            //100217:全リワードがスリーブの場合は追加しない
                            if (count > 0) {
                                productList.Add(productInfo);

                                // Gathers one image path per reward of each kept product, so that
                                // their icons load as a single group.
                                for (var i = 0; i < rewardLength; i++)
                                {
                                    var imagePath = ShopCommonUtility.GetRewardImagePath(productInfo.rewardInfoList[i], false);
                                    imagePathList.Add(imagePath);
                                }
                            }
                        }
                    }

                    // Recorded before loading starts, so that OnDestroy can release the group even
                    // if loading has not finished.
                    this._loadedResourceList.AddRange(imagePathList);
                    // The loading overlay stays up until the whole image group has loaded; then
                    // the list is redrawn with icons, and the overlay is closed.
                    UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
                    Toolbox.ResourcesManager.StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(imagePathList, () =>
                    {
                        updateUI();
                        UIManager.GetInstance().closeInSceneCenterLoading();
                    }));

                    // The first kept product becomes the default shop selection; with no products,
                    // curProductID keeps its previous value.
                    if (productList.Count > 0)
                    {
                        curProductID = productList[0].product_id;
                    }
                    // Redraws at once with the new product list, without waiting for the images.
                    updateUI();
                }));

            // The glow-exchange button is evaluated only when the glow feature flag is on;
            // otherwise it keeps its scene state.
            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.GLOW_FLAG))
            {
                UpdateSelectButton(curSleeveID);
            }
        }

        /// <summary>
        /// 所持シリーズ、所持スリーブ一覧、商品一覧を更新する
        /// </summary>
        private void updateSeries()
        {
            // Rebuilds the filtered lists from current data. _purchaseSeries is left alone, and
            // the first pass lists every owned series whatever the filter.
            sleeveIDList.Clear();
            productList.Clear();
            _ownedSeries.Clear();
            //シリーズ一覧取得
            List<Sleeve> sleeveList = Data.Master.SleeveMgr.GetAcquiredList();
            for (int i = 0; i < sleeveList.Count; i++)
            {
                long sleeveID = sleeveList[i].sleeve_id;
                if (Data.Master.SleeveMgr.IsContainsInMaster(sleeveID))
                {
                    Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveID);
                    if (!_ownedSeries.Contains(sleeve._categoryId))
                    {
                        _ownedSeries.Add(sleeve._categoryId);
                    }
                    if (sleeve.IsPremiumSleeve && !_ownedSeries.Contains((int)Define.SLEEVE_GROUP_EX.PREMIUM_SLEEVES))
                    {
                        _ownedSeries.Add((int)Define.SLEEVE_GROUP_EX.PREMIUM_SLEEVES);
                    }
                }
            }

            // With curOwnedSeriesID at -1 every acquired sleeve is kept; otherwise only sleeves
            // whose category matches.
            for (int i = 0; i < sleeveList.Count; i++)
            {
                long sleeveID = sleeveList[i].sleeve_id;
                if (Data.Master.SleeveMgr.IsContainsInMaster(sleeveID))
                {
                    Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveID);
                    if (curOwnedSeriesID == -1 || sleeve._categoryId == curOwnedSeriesID)
                    {
                        sleeveIDList.Add(sleeveID);
                    }
                    //プレミアムスリーブ(EX)の場合、フィルタ対象のシリーズIDから外れてるので別扱いで登録
                    if (curOwnedSeriesID == (int)Define.SLEEVE_GROUP_EX.PREMIUM_SLEEVES)
                    {
                        // Premium sleeves carry a real category id, so under the premium
                        // pseudo-series they are added here, with a duplicate check.
                        if (sleeve.IsPremiumSleeve && !sleeveIDList.Contains(sleeveID))
                        {
                            sleeveIDList.Add(sleeveID);
                        }
                    }
                }
            }

            foreach (var sleeveSeriesPurchaseInfo in Data.SleevePurchaseInfo.seriesList)
            {

                // The same filter for shop products, using curPurchaseSeriesID, where -1 means
                // every series.
                if (curPurchaseSeriesID == -1 || sleeveSeriesPurchaseInfo.series_id == curPurchaseSeriesID)
                {
                    List<SleeveProductInfo> purchaseProductList = sleeveSeriesPurchaseInfo.productList;
                    for (int i = 0; i < purchaseProductList.Count; i++)
                    {
                        var count = 0;
                        var rewardLength = purchaseProductList[i].rewardInfoList.Count;
                        for (var j = 0; j < rewardLength; j++)
                        {
                            if (purchaseProductList[i].rewardInfoList[j].Type != (int)Define.BonusItemType.TYPE_SLEEVE)
                            {
                                count++;
                            }
                        }

                        //100217:全リワードがスリーブの場合は追加しない
                        if (count > 0) {
                            productList.Add(purchaseProductList[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DialogBase生成時におけるdepth再計算の対象の追加
        /// ダイアログ表示中にdepth変更が整合を保って解決するような座標をカード拡大・縮小で使うのは無理なので暫定対応
        /// </summary>
        /// <param name="parent"></param>
        public void ResortDepth(DialogBase parent)
        {
            // Adds the parent dialog's panel depth to the three panels of this screen, so they
            // stack above that dialog; each call adds again, so it is cumulative.
            int parent_depth = parent.GetPanelDepth();
            pageParent1.transform.parent.GetComponent<UIPanel>().depth += parent_depth;
            pageParent2.transform.parent.GetComponent<UIPanel>().depth += parent_depth;
            _panelBig.depth += parent_depth;
        }

        public UIPanel _panelBig;
        public UITexture _textureBig;

        /// <summary>
        /// Wires clicks, drags and the zoom handlers; Init calls it once before the first tab is
        /// shown.
        /// </summary>
        private void initEventListener()
        {
            //カテゴリタブ
            UIEventListener.Get(btnTab1.gameObject).onClick = OnClickSwitchTab;
            UIEventListener.Get(btnTab2.gameObject).onClick = OnClickSwitchTab;

            //シリーズフィルターボタン
            UIEventListener.Get(btnFilter).onClick = onClickFilter;

            //右下ボタン
            UIEventListener.Get(BtnPrePage1).onClick = onClickPrevPage;
            UIEventListener.Get(BtnNextPage1).onClick = onClickNextPage;
            // Both drag areas share the same handlers, so either one pages whichever tab is
            // active.
            UIEventListener.Get(BtnDragPage1).onDrag = onDragPage;
            UIEventListener.Get(BtnDragPage1).onDragEnd = onDragPageEnd;

            //左下ボタン
            UIEventListener.Get(BtnPrePage2).onClick = onClickPrevPage;
            UIEventListener.Get(BtnNextPage2).onClick = onClickNextPage;
            UIEventListener.Get(BtnDragPage2).onDrag = onDragPage;
            UIEventListener.Get(BtnDragPage2).onDragEnd = onDragPageEnd;

            //購入ボタン
            UIEventListener.Get(BtnBuy).onClick = onClickBuy;

            //切替ボタン
            UIEventListener.Get(BtnSwitch).onClick = onClickSwitch;

            //拡大ボタン
            UIEventListener.Get(BtnScale).onClick = onClickCardScale;
            // Tapping the enlarged sleeve closes it.
            UIEventListener.Get(_textureBig.gameObject).onClick = onClickCardScaleCancel;
        }

        /// <summary>
        /// Redraws the active tab from the current state: the page label, which containers are
        /// visible, the page grids and the filter label. It reads state only and changes no list or
        /// page number.
        /// </summary>
        private void updateUI()
        {
            // With an empty list, totalPageNo is 0 while curPageNo is 1, so the label reads "1/0".
            CurPage1.text = curPageNo + "/" + totalPageNo;
            CurPage2.text = curPageNo + "/" + totalPageNo;

            if (curTab == 0)
            {
                RightContain1.SetActive(true);
                RightContain2.SetActive(false);
                TexContain1.SetActive(true);
                TexContain2.SetActive(false);

                // Previews curSleeveID, the highlighted sleeve, which is not necessarily the
                // committed one.
                UITexture tmp = TexContain1.GetComponent<UITexture>();
                ToolboxGame.UIManager.getUIBase_CardManager().SetSleeveTexture(tmp, curSleeveID);

                pageParent1.SetActive(true);
                pageParent2.SetActive(false);

                updateSleevePage();

                ContainerChange.SetActive(true);
                ContainerBuy.SetActive(false);

                // -1 shows the "all" label; any other id must be a key in SleeveSeriesIdDic, which
                // holds for the premium pseudo-series only if the master data contains it.
                if (curOwnedSeriesID == -1)
                {
                    txtFilter.text = Data.SystemText.Get("Card_0186");
                }
                else
                {
                    txtFilter.text = Data.Master.SleeveSeriesIdDic[curOwnedSeriesID].Name;
                }
            }
            else
            {
                RightContain1.SetActive(false);
                RightContain2.SetActive(true);
                TexContain1.SetActive(false);
                // Neither preview texture is shown in the shop tab.
                TexContain2.SetActive(false);

                ContainerBuy.SetActive(true);
                ContainerChange.SetActive(false);

                //正直嫌だけど、利用頻度が低いので1個ずつ引きに行こう
                SleeveProductInfo curProduct = null;
                // Linear search for the selected product by id; the product list is short, so a
                // scan is used here and in the buy code.
                for (int i = 0; i < productList.Count; i++)
                {
                    if (productList[i].product_id == curProductID)
                    {
                        curProduct = productList[i];
                        break;
                    }
                }

                // Purchased products keep their list item, but the price and buy area is hidden.
                if (curProduct != null && !curProduct.is_purchased)
                {
                    ContainerBuy.SetActive(true);

                    SystemText systemText = Data.SystemText;
                    var product = curProduct.saleInfo;  //←ShopCommonSaleInfo
                    // A free product shows only the free label; otherwise the crystal and rupee
                    // labels appear independently, each only when that price is set.
                    if (product.isFree)
                    {
                        TxtFree.gameObject.SetActive(true);
                        TxtFree.text = systemText.Get("Shop_0103");
                        TxtDiamond.gameObject.SetActive(false);
                        TxtMoney.gameObject.SetActive(false);
                    }
                    else
                    {
                        TxtFree.gameObject.SetActive(false);

                        if (product.costCrystal != null)
                        {
                            TxtDiamond.gameObject.SetActive(true);
                            TxtDiamond.text = systemText.Get("Shop_0112", new string[] { product.costCrystal.Value.ToString() });
                        }
                        else
                        {
                            TxtDiamond.gameObject.SetActive(false);
                        }

                        if (product.costRupy != null)
                        {
                            TxtMoney.gameObject.SetActive(true);
                            TxtMoney.text = systemText.Get("Shop_0113", new string[] { product.costRupy.Value.ToString() });
                        }
                        else
                        {
                            TxtMoney.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    ContainerBuy.SetActive(false);
                }

                // Shows the shop pages and fills them only after the buy area is set up.
                pageParent1.SetActive(false);
                pageParent2.SetActive(true);

                updateSleevePurchasePage();

                if (curPurchaseSeriesID == -1)
                {
                    txtFilter.text = Data.SystemText.Get("Card_0186");
                }
                else
                {
                    txtFilter.text = Data.Master.SleeveSeriesIdDic[curPurchaseSeriesID].Name;
                }
            }
        }

        #region カード選択
        /// <summary>
        /// 所持リスト画面を更新する
        /// </summary>
        private void updateSleevePage()
        {
            //1ページ目
            int gridChildCount = gridPage1.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage1.transform.GetChild(i).gameObject.SetActive(false); }

            // The left grid shows the previous page, counted 0-based as page curPageNo - 2. On
            // page 1 it wraps to the last page: with 23 sleeves, 23 % 10 = 3, so the start is 23 -
            // 3 = 20 and items 20-22 are shown.
            int nextIndex = (curPageNo - 2) * MAX_ITEM_PAGE1;
            if (nextIndex < 0)
            {
                nextIndex = sleeveIDList.Count
                    - ((sleeveIDList.Count % MAX_ITEM_PAGE1) == 0 ? MAX_ITEM_PAGE1 : sleeveIDList.Count % MAX_ITEM_PAGE1);
            }

            // With an empty list the wrapped start is -10, so the >= 0 bound keeps this grid
            // empty.
            for (int i = 0; i < MAX_ITEM_PAGE1 && nextIndex < sleeveIDList.Count && nextIndex >= 0; i++, nextIndex++)
            {
                NtSelectSleeveItem item;
                // Existing children are reused in order, and a new instance is cloned from the
                // template only past the current child count, so grids grow but never shrink.
                if (i < gridChildCount)
                {
                    item = gridPage1.transform.GetChild(i).GetComponent<NtSelectSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage1.gameObject, itemPage1.gameObject).GetComponent<NtSelectSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);
                item.UpdateUI(sleeveIDList[nextIndex], curSleeveID, nowSelectSleeveId, ChangeCurSleeve, onDragPage, onDragPageEnd);
            }
            // Reposition lays out the active children again after the refill.
            gridPage1.Reposition();

            //2ぺージ目
            gridChildCount = gridPage2.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage2.transform.GetChild(i).gameObject.SetActive(false); }

            // The centre grid is the current page: with curPageNo 2 it shows items 10-19.
            nextIndex = (curPageNo - 1) * MAX_ITEM_PAGE1;
            for (int i = 0; i < MAX_ITEM_PAGE1 && nextIndex < sleeveIDList.Count; i++, nextIndex++)
            {
                NtSelectSleeveItem item;
                if (i < gridChildCount)
                {
                    item = gridPage2.transform.GetChild(i).GetComponent<NtSelectSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage2.gameObject, itemPage2.gameObject).GetComponent<NtSelectSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);
                item.UpdateUI(sleeveIDList[nextIndex], curSleeveID, nowSelectSleeveId, ChangeCurSleeve, onDragPage, onDragPageEnd);
            }
            gridPage2.Reposition();

            //3ぺージ目
            gridChildCount = gridPage3.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage3.transform.GetChild(i).gameObject.SetActive(false); }

            nextIndex = curPageNo * MAX_ITEM_PAGE1;
            // On the last page the right grid wraps to page 1: with 23 sleeves on page 3 the start
            // is 30, which is at least 23, so it resets to 0 and shows items 0-9.
            if (nextIndex >= sleeveIDList.Count) { nextIndex = 0; }
            for (int i = 0; i < MAX_ITEM_PAGE1 && nextIndex < sleeveIDList.Count; i++, nextIndex++)
            {
                NtSelectSleeveItem item;
                if (i < gridChildCount)
                {
                    item = gridPage3.transform.GetChild(i).GetComponent<NtSelectSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage3.gameObject, itemPage3.gameObject).GetComponent<NtSelectSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);
                item.UpdateUI(sleeveIDList[nextIndex], curSleeveID, nowSelectSleeveId, ChangeCurSleeve, onDragPage, onDragPageEnd);
            }
            gridPage3.Reposition();
        }
        #endregion

        #region スリーブ購入
        /// <summary>
        /// スリーブ商品リスト画面を更新する
        /// </summary>
        private void updateSleevePurchasePage()
        {
            //1ページ目
            int gridChildCount = gridPage4.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage4.transform.GetChild(i).gameObject.SetActive(false); }

            // The same three-grid layout as the owned list, with 3 products per page.
            int nextIndex = (curPageNo - 2) * MAX_ITEM_PAGE2;
            if (nextIndex < 0)
            {
                // Wrap to the last page: with 7 products, 7 % 3 = 1, so the start is 7 - 1 = 6 and
                // only product 6 is shown; with 6 products the start is 6 - 3 = 3.
                nextIndex = productList.Count - ((productList.Count % MAX_ITEM_PAGE2) == 0 ? MAX_ITEM_PAGE2 : productList.Count % MAX_ITEM_PAGE2);
            }

            for (int i = 0; i < MAX_ITEM_PAGE2 && nextIndex < productList.Count && nextIndex >= 0; i++, nextIndex++)
            {
                NtPurchaseSleeveItem item;
                if (i < gridChildCount)
                {
                    item = gridPage4.transform.GetChild(i).GetComponent<NtPurchaseSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage4.gameObject, itemPage4.gameObject).GetComponent<NtPurchaseSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);

                item.UpdateUI(productList[nextIndex], curProductID, ChangeCurProduct, onDragPage, onDragPageEnd);
            }
            gridPage4.Reposition();

            //2ぺージ目
            gridChildCount = gridPage5.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage5.transform.GetChild(i).gameObject.SetActive(false); }

            nextIndex = (curPageNo - 1) * MAX_ITEM_PAGE2;
            for (int i = 0; i < MAX_ITEM_PAGE2 && nextIndex < productList.Count; i++, nextIndex++)
            {
                NtPurchaseSleeveItem item;
                if (i < gridChildCount)
                {
                    item = gridPage5.transform.GetChild(i).GetComponent<NtPurchaseSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage5.gameObject, itemPage5.gameObject).GetComponent<NtPurchaseSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);
                item.UpdateUI(productList[nextIndex], curProductID, ChangeCurProduct, onDragPage, onDragPageEnd);
            }
            gridPage5.Reposition();

            //3ぺージ目
            gridChildCount = gridPage6.transform.childCount;
            for (int i = 0; i < gridChildCount; ++i) { gridPage6.transform.GetChild(i).gameObject.SetActive(false); }

            // With 7 products on page 3 the start is 9, which is at least 7, so it resets to 0.
            nextIndex = curPageNo * MAX_ITEM_PAGE2;
            if (nextIndex >= productList.Count) { nextIndex = 0; }
            for (int i = 0; i < MAX_ITEM_PAGE2 && nextIndex < productList.Count; i++, nextIndex++)
            {
                NtPurchaseSleeveItem item;
                if (i < gridChildCount)
                {
                    item = gridPage6.transform.GetChild(i).GetComponent<NtPurchaseSleeveItem>();
                }
                else
                {
                    item = NGUITools.AddChild(gridPage6.gameObject, itemPage6.gameObject).GetComponent<NtPurchaseSleeveItem>();
                }

                item.gameObject.SetActive(true);
                item.Init(this);
                item.UpdateUI(productList[nextIndex], curProductID, ChangeCurProduct, onDragPage, onDragPageEnd);
            }
            gridPage6.Reposition();
        }
        #endregion

        /// <summary>
        /// Only records the tab index; callers must rebuild the lists and redraw afterwards.
        /// </summary>
        private void setTab(int index)
        {
            curTab = index;
        }

        /// <summary>
        /// Opens on the page that holds the current selection (page 1 if the selection is absent
        /// from the list), then counts the pages and toggles the pager buttons. It must run after
        /// updateSeries, because it reads the rebuilt lists.
        /// </summary>
        private void initPage()
        {
            curPageNo = 1;

            List<long> _idList = new List<long>();
            long id = 0;
            int item_max = 0;

            //カード一覧 リストの取得
            if (curTab == 0)
            {
                id = curSleeveID;
                // Uses the same list object as sleeveIDList; it is only read here.
                _idList = sleeveIDList;
                item_max = MAX_ITEM_PAGE1;
            }
            else
            {
                id = curProductID;
                for (int i = 0; i < productList.Count; i++)
                {
                    _idList.Add(productList[i].product_id);
                }
                item_max = MAX_ITEM_PAGE2;
            }

            for (int i = 0; i < _idList.Count; i++)
            {
                if (id == _idList[i])
                {
                    // 0-based index over page size, plus 1: sleeve index 14 with 10 per page is
                    // page 2; product index 7 with 3 per page is page 3.
                    curPageNo = (i / item_max) + 1;
                    break;
                }
            }

            // Rounds up: 23 items at 10 per page gives 2 + min(1, 3) = 3 pages; 20 items gives 2 +
            // 0 = 2; an empty list gives 0.
            totalPageNo = (_idList.Count / item_max) + Math.Min(1, _idList.Count % item_max);

            // The arrows are hidden when there is no second page to move to; the click handlers
            // also return early in that case.
            if (totalPageNo > 1)
            {
                BtnPrePage1.SetActive(true);
                BtnNextPage1.SetActive(true);

                BtnPrePage2.SetActive(true);
                BtnNextPage2.SetActive(true);
            }
            else
            {
                BtnPrePage1.SetActive(false);
                BtnNextPage1.SetActive(false);

                BtnPrePage2.SetActive(false);
                BtnNextPage2.SetActive(false);
            }
        }


        /// <summary>
        /// カードを選択した際に呼び出し
        /// </summary>
        /// <param name="id"></param>
        public void ChangeCurSleeve(Int64 id)
        {
            // Item callback: moves the preview to the clicked sleeve and redraws, without
            // committing it; the glow button is re-evaluated for the new sleeve.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
            curSleeveID = id;
            updateUI();
            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.GLOW_FLAG)) {
                UpdateSelectButton(curSleeveID);
            }
        }

        /// <summary>
        /// 単品購入を押した際に呼び出し
        /// </summary>
        /// <param name="id"></param>
        public void ChangeCurProduct(int id)
        {
            // Item callback in the shop: selects the product that onClickBuy and StartBuySleeve
            // act on.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
            curProductID = id;
            updateUI();
        }

        /// <summary>
        /// フィルタ機能
        /// </summary>
        /// <param name="btn"></param>
        private void onClickFilter(GameObject btn)
        {
            // Opens a drumroll dialog listing "all" and then the sorted series of the active tab;
            // confirming sets that tab's series filter and rebuilds the lists and page.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            var onPushMasterySelect = new Action<int>((i) =>
            {
                _categoryDialogSelection = i;
            });

            List<string> masterySelectItems = new List<string>();
            masterySelectItems.Add(Data.SystemText.Get("Card_0186"));
            int index = 0;

            Action onSelectChanged = null;
            // Defaults to "all", at index 0, when the current filter is -1 or not in the list.
            _categoryDialogSelection = 0;
            if (curTab == 0)
            {
                // Sorted in place, so the indices shown in the dialog match the ones the confirm
                // handler reads back from the same list.
                _ownedSeries.Sort();
                foreach (var series in _ownedSeries)
                {
                    masterySelectItems.Add(Data.Master.SleeveSeriesIdDic[series].Name);
                    if (series == curOwnedSeriesID)
                    {
                        // Offset by one for the leading "all" entry: with sorted [3, 5, 9] and a
                        // filter of 5, the selection is 2.
                        _categoryDialogSelection = index + 1;
                    }
                    index++;
                }
            }
            else
            {
                _purchaseSeries.Sort();
                foreach (var series in _purchaseSeries)
                {
                    masterySelectItems.Add(Data.Master.SleeveSeriesIdDic[series].Name);
                    if (series == curPurchaseSeriesID)
                    {
                        _categoryDialogSelection = index + 1;
                    }
                    index++;
                }
            }
            var dialog = DrumrollDialog.Create(masterySelectItems, _categoryDialogSelection, onPushMasterySelect, onSelectChanged, null, "");
            // Raises the dialog and all its inner panels above the screen's own panels.
            dialog.SetPanelDepth(1000);
            dialog.InsideObject.GetComponent<UIPanel>().depth = 1001;
            foreach (var panel in dialog.InsideObject.GetComponentsInChildren<UIPanel>())
            {
                panel.depth += 1002;
            }
            dialog.SetTitleLabel(Data.SystemText.Get("Card_0185"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            // Reads which tab is active when the dialog is confirmed, not when it was opened.
            dialog.onPushButton1 = () =>
            {
                if (curTab == 0)
                {
                    if (_categoryDialogSelection == 0)
                    {
                        curOwnedSeriesID = -1;
                    }
                    else
                    {
                        // The reverse mapping of the offset above: selection 3 over [3, 5, 9]
                        // gives series 9.
                        curOwnedSeriesID = _ownedSeries[_categoryDialogSelection - 1];
                    }
                }
                else
                {
                    if (_categoryDialogSelection == 0)
                    {
                        curPurchaseSeriesID = -1;
                    }
                    else
                    {
                        curPurchaseSeriesID = _purchaseSeries[_categoryDialogSelection - 1];
                    }
                }

                // Rebuild, then repaginate to the selection's page in the filtered list, then
                // redraw.
                updateSeries();
                initPage();
                updateUI();
            };
        }

        /// <summary>
        /// カード所持画面とスリーブ商品リスト画面の切り替えボタン
        /// </summary>
        /// <param name="btn"></param>
        void OnClickSwitchTab(GameObject btn)
        {
            // Click wrapper that adds the menu sound; Init calls OnSwitchTab directly to skip it.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
            OnSwitchTab(btn);
        }

        void OnSwitchTab(GameObject btn)
        {
            // Any object other than the first tab button selects the shop tab.
            if (btnTab1.gameObject == btn)
            {
                setTab(0);

                btnTab1.spriteName = "pilltab_02_left_on";
                btnTab2.spriteName = "pilltab_02_right_off";
            }
            else
            {
                setTab(1);

                btnTab1.spriteName = "pilltab_02_left_off";
                btnTab2.spriteName = "pilltab_02_right_on";
            }

            // Each tab switch rebuilds the lists and recomputes the page for that tab's own
            // selection, because both tabs share one page counter.
            updateSeries();
            initPage();

            updateUI();
        }

        /// <summary>
        /// 一個前の「カードリスト」を表示させます
        /// </summary>
        /// <param name="btn"></param>
        private void onClickPrevPage(GameObject btn)
        {
            // Single-page lists do not move; this also covers drags, which call here with null.
            if (totalPageNo <= 1) { return; }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);


            // Wraps from page 1 to the last page.
            curPageNo--;
            if (curPageNo <= 0)
            {
                curPageNo = totalPageNo;
            }

            // If a slide is still running, the grids are redrawn at once around the new page so
            // that the next slide starts from matching content.
            if (switchingPage)
            {
                updateUI();
            }
            switchingPage = true;

            GameObject pageParent;

            if (curTab == 0)
            {
                pageParent = pageParent1;
            }
            else
            {
                pageParent = pageParent2;
            }

            // Sliding right by 627 brings the previous-page grid into the centre; on finish the
            // container snaps back and updateUI refills the grids around the new page, so the jump
            // is not visible.
            pageParent.transform.localPosition = Vector3.zero;
            TweenPosition.Begin(pageParent, OPEN_TIME, new Vector3(627f, 0)).SetOnFinished(() =>
            {
                switchingPage = false;
                pageParent.transform.localPosition = Vector3.zero;
                updateUI();
            });
        }

        /// <summary>
        /// 一個次の「カードリスト」を表示させます
        /// </summary>
        /// <param name="btn"></param>
        private void onClickNextPage(GameObject btn)
        {
            if (totalPageNo <= 1) { return; }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            // Wraps from the last page to page 1.
            curPageNo++;
            if (curPageNo > totalPageNo)
            {
                curPageNo = 1;
            }

            if (switchingPage)
            {
                updateUI();
            }
            switchingPage = true;

            GameObject pageParent;
            Vector3 nextPosition;

            if (curTab == 0)
            {
                pageParent = pageParent1;
                nextPosition = new Vector3(-627f, 0, 0);
            }
            else
            {
                pageParent = pageParent2;
                // The shop pages move 900 to the left, while the owned pages move 627; the
                // previous-page slide uses 627 on both tabs.
                nextPosition = new Vector3(-900f, 0, 0);
            }

            pageParent.transform.localPosition = Vector3.zero;
            TweenPosition.Begin(pageParent, OPEN_TIME, nextPosition).SetOnFinished(() =>
            {
                switchingPage = false;
                pageParent.transform.localPosition = Vector3.zero;
                updateUI();
            });
        }

        /// <summary>
        /// Only the first drag event of a gesture acts: a leftward delta turns to the next page,
        /// any other delta to the previous one.
        /// </summary>
        private void onDragPage(GameObject btn, Vector2 delta)
        {
            if (!dragingPage)
            {
                dragingPage = true;
                if (delta.x < 0)
                {
                    onClickNextPage(null);
                }
                else
                {
                    onClickPrevPage(null);
                }
            }
        }

        private void onDragPageEnd(GameObject btn)
        {
            dragingPage = false;
        }


        /// <summary>
        /// カード購入画面を見せる
        /// </summary>
        /// <param name="btn"></param>
        void onClickBuy(GameObject btn)
        {
            // Opens the purchase-method dialog for the selected product, found by curProductID; a
            // free product gets a single OK button that buys directly.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            SleeveProductInfo productInfo = null;

            for (int i = 0; i < productList.Count; i++)
            {
                if (productList[i].product_id == curProductID)
                {
                    productInfo = productList[i];
                    break;
                }
            }

            // ダイアログObj
            DialogBase dialogSelectBuyMeans = UIManager.GetInstance().CreateDialogClose(false);

            dialogSelectBuyMeans.SetSize(DialogBase.Size.M);
            dialogSelectBuyMeans.SetPanelDepth(1000);

            _dialogSelectBuyMeans = dialogSelectBuyMeans;
            _dialogSelectBuyMeans.SetSize(DialogBase.Size.M);

            _dialogSelectBuyMeans.SetTitleLabel(Data.SystemText.Get("Dia_BuySleeve_001_Title"));
            _dialogSelectBuyMeans.SetReturnMsg(null, "", "", "", "", "");

            Action buyByCrystal = null;
            Action buyByCoin = null;

            // The free path skips the confirmation dialog and the cost check.
            if (productInfo.saleInfo.isFree)
            {
                _dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                _dialogSelectBuyMeans.SetButtonText(Data.SystemText.Get("Shop_0082"), null, null, null);
                _dialogSelectBuyMeans.onPushButton1 = () =>
                {
                    StartBuySleeve(ShopCommonUtility.SalesType.free, productInfo);
                };
            }
            else
            {
                // Paid products show no dialog buttons; the crystal and rupee actions are passed
                // to the dialog content instead, and each one leads to the confirmation dialog.
                _dialogSelectBuyMeans.SetButtonLayout(DialogBase.ButtonLayout.NONE);

                buyByCrystal = () =>
                {
                    createPurchaseConfirmDialog(productInfo, ShopCommonUtility.SalesType.crystal);
                };
                buyByCoin = () =>
                {
                    createPurchaseConfirmDialog(productInfo, ShopCommonUtility.SalesType.rupy);
                };
            }
            // The content is created from the prefab and attached to the dialog before Init
            // receives the product and both actions.
            var cardSelectBuyMeansDialog = Instantiate(_prefabDialogSelectBuyMeans).GetComponent<CardSleeveSelectBuyMeansDialog>();
            _dialogSelectBuyMeans.SetObj(cardSelectBuyMeansDialog.gameObject);

            cardSelectBuyMeansDialog.Init(productInfo, _dialogSelectBuyMeans, buyByCrystal, buyByCoin);
        }

        /// <summary>
        /// スリーブを購入します
        /// </summary>
        /// <param name="productInfo"></param>
        private void StartBuySleeve(ShopCommonUtility.SalesType costType, SleeveProductInfo productInfo)
        {
            // Buys whatever product is selected now, looked up by curProductID; that product's
            // is_purchased flag is set on success.
            SleeveProductInfo buyProduct = null;
            for (int i = 0; i < productList.Count; i++)
            {
                if (productList[i].product_id == curProductID)
                {
                    buyProduct = productList[i];
                    break;
                }
            }

            // The inner break leaves only the inner loop, so the outer loop keeps scanning; if an
            // id appeared under several series, the last match would be sent, and with no match
            // the series stays 0.
            int seriesId = 0;
            var productInfoHolderList = Data.SleevePurchaseInfo.seriesList;
            for (int i = 0; i < productInfoHolderList.Count; i++)
            {
                var serieses = productInfoHolderList[i].productList;
                for (int j = 0; j < serieses.Count; j++)
                {
                    if (serieses[j].product_id == curProductID)
                    {
                        seriesId = productInfoHolderList[i].series_id;
                        break;
                    }
                }
            }

            SleeveBuyTask task = new SleeveBuyTask();
            // Sends the series, the product and the payment type chosen in the dialog.
            task.SetParameter(seriesId, curProductID, costType);
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
                result =>
                {
                    // Marks the product as bought locally, so updateUI hides its buy area without
                    // refetching the shop.
                    buyProduct.is_purchased = true;
                    // Refetches the owned sleeve list, so newly granted sleeves appear, before the
                    // lists are rebuilt.
                    StartCoroutine(Toolbox.NetworkManager.Connect(new SleeveListTask(),
                        error =>
                        {
                            //未使用のカードを取得する為の処理
                            sleeveIDList.Clear();
                            List<Sleeve> sleeveList = Data.Master.SleeveMgr.GetAcquiredList();
                            for (int i = 0; i < sleeveList.Count; i++)
                            {
                                long sleeveID = sleeveList[i].sleeve_id;
                                if (Data.Master.SleeveMgr.IsContainsInMaster(sleeveID))
                                {
                                    sleeveIDList.Add(sleeveID);
                                }
                            }
                            // updateSeries clears sleeveIDList again and reapplies the series
                            // filter, so the filter decides the final list.
                            updateSeries();
                            initPage();
                            updateUI();
                        }));
                },
                error =>
                {
                    // On failure, only a redraw; the product stays marked unpurchased.
                    updateUI();
                }));
        }

        /// <summary>
        /// カード購入確認ダイアログの生成
        /// </summary>
        /// <param name="productInfo"></param>
        /// <param name="costType"></param>
        void createPurchaseConfirmDialog(SleeveProductInfo productInfo, ShopCommonUtility.SalesType costType)
        {
            // Only one confirmation can be open at a time, as long as this field is set.
            if (_dialogPurchaseConfirm != null)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // 購入確認画面の生成
            if (ShopCommonUtility.IsHaveEnoughCost(productInfo.saleInfo, costType,
                () => { }, null, null))
            {
                // The confirmation opens only if IsHaveEnoughCost passes for the chosen currency;
                // confirming then calls StartBuySleeve with that currency.
                _dialogPurchaseConfirm = ShopCommonUtility.CreatePurchaseConfirmPopup(
                    productInfo.saleInfo, costType, _prefabDialogPurchaseConfirm,
                    () => StartBuySleeve(costType, productInfo), null);

                _dialogPurchaseConfirm.SetTitleLabel(Data.SystemText.Get("Dia_BuySleeve_001_Title"));
            }
        }

        #region カードを変更
        void onClickSwitch(GameObject btn)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Commits the previewed sleeve, notifies the caller, and redraws so the items show the
            // new committed sleeve.
            nowSelectSleeveId = curSleeveID;
            sleeveChangeCallback();

            updateUI();
        }
        #endregion

        #region ［グロウスリーブ］グロウ交換ボタンの表示非表示を設定
        /// <summary>
        /// ［グロウスリーブ］グロウ交換ボタンの表示非表示を設定
        /// </summary>
        /// <param name="sleeve_id"></param>
        void UpdateSelectButton(Int64 sleeve_id) {

            // Shows the glow-exchange button when the sleeve has a glow entry whose target is not
            // in sleeveIDList; sleeveIDList holds only the sleeves that pass the current series
            // filter. Non-matching entries hide the button as the loop goes, a match shows it and
            // stops the loop, and an empty glow list leaves it unchanged.
            var glowList = Data.MyPage.data.glowSleeveInfos;
            for (int i = 0; i < glowList.Count(); i++) {
                //グロウスリーブと交換できるスリーブを所持していない場合ボタンを設置
                if (sleeve_id == glowList[i].sleeve_id && !sleeveIDList.Contains(glowList[i].glow_sleeve_id))
                {
                    // The target id and the cost are kept for OnClickGlowBtn; the click handler is
                    // assigned again on each match.
                    glow_sleeve_id = glowList[i].glow_sleeve_id;

                    cost = glowList[i].cost;
                    glowBtn.SetActive(true);
                    UIEventListener.Get(glowBtn).onClick = OnClickGlowBtn;
                    break;
                }
                //指定したスリーブがグロウスリーブでもなく、所持しているグロウスリーブでもない場合非表示
                glowBtn.SetActive(false);
            }

            // Lays the button row out again, because the glow button may have appeared or
            // disappeared.
            btnGrid.repositionNow = true;
        }
        #endregion

        #region ［グロウスリーブ］グロウ交換ボタンクリック時の処理
        /// <summary>
        /// グロウ交換ボタンクリック時の処理
        /// </summary>
        /// <param name="go"></param>
        void OnClickGlowBtn(GameObject go) {
            // Builds the glow-exchange dialog. Its content is initialised only after the target
            // sleeve's texture has loaded, while the dialog itself opens at once.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            // 購入ダイアログObj
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            //中身
            NtGlowDialogParts glowParts = Instantiate(glowDialogParts);
            string path = Toolbox.ResourcesManager.GetAssetTypePath(glow_sleeve_id.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture);
            Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(path, () =>
            {
                glowParts.Init(glow_sleeve_id, cost, true);
            });

            dialog.SetObj(glowParts.gameObject);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Data.SystemText.Get("Nt_glowstone_002"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Card_0162_7"));
            dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
            // Depth 4000 places this dialog above the filter dialog's panels, which start at depth
            // 1000.
            dialog.SetPanelDepth(4000);

            dialog.onPushButton1 = () =>
            {
                // If the local glow balance is below the cost, the jump tips open toward the
                // exchange screen and no task is sent; a balance equal to the cost goes through.
                if ((Data.MyPage.data.userGlowNumber - cost) < 0)
                {
                    int meansJumpType = (int)Define.JumpType.exchange;  // 遷移先指定
                    byte cashFlag = (byte)Define.JumpCashFlag.VALID;    // キャッシュフラグ（有効 or 無効）
                    Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, 
                        Zenvalor.NtJumpTipsMgr.JumpType.Exchange,
                        meansJumpType, cashFlag, null, null);
                    return;
                }
                //交換のタスクを発行
                NtGlowExchangeSleeveTask task = new NtGlowExchangeSleeveTask();
                // Exchanges the previewed sleeve, not the committed one, for the glow sleeve
                // stored by UpdateSelectButton.
                task.SetParameter(curSleeveID, glow_sleeve_id);
                StartCoroutine(Toolbox.NetworkManager.Connect(task, r =>
                {
                    // Marks the target as acquired and deducts the cost locally instead of
                    // refetching, so the lists rebuilt below include the new sleeve.
                    var gs = Data.Master.SleeveMgr.Get(glow_sleeve_id);
                    gs.Acquired();
                    
                    Data.MyPage.data.userGlowNumber = (Data.MyPage.data.userGlowNumber - cost);

                    updateSeries();
                    initPage();
                    updateUI();

                    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.GLOW_FLAG))
                    {
                        UpdateSelectButton(curSleeveID);
                    }
                }));
            };
        }
        #endregion

        #region カードを拡大
        private void onClickCardScale(GameObject btn)
        {
            // Zoom works only in the owned-sleeve tab; the shop tab has no sleeve preview.
            if(curTab != 0) { return; }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);
            _panelBig.gameObject.SetActive(true);
            iTween.Stop(_textureBig.gameObject);
            // Any running scale tween is stopped and the scale reset to zero, so each zoom grows
            // from nothing to full size over OPEN_TIME.
            _textureBig.transform.localScale = Vector3.zero;

            ToolboxGame.UIManager.getUIBase_CardManager().SetSleeveTexture(_textureBig, curSleeveID);
            iTween.ScaleTo(_textureBig.gameObject, iTween.Hash("islocal", true, "scale", Vector3.one, "time", OPEN_TIME, "easetype", iTween.EaseType.easeOutExpo));
        }

        private void onClickCardScaleCancel(GameObject btn)
        {
            // Stops any unfinished zoom tween before hiding the panel.
            iTween.Stop(_textureBig.gameObject);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
            _panelBig.gameObject.SetActive(false);
        }
        #endregion
    }
}
