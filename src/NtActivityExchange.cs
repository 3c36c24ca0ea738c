/*
 * Shows a paged exchange shop for one camp of a cheer activity, where the player spends activity
 * currency on products. Start calls updateUI, which reads the data Init stores, so Init has to run
 * first. Init copies the chosen camp's products without its currency product, finds the player's
 * own camp's currency product, and sets up paging and panel depth. Three grids show the previous,
 * current and next page, and a slide tween moves between them before updateUI redraws around the
 * new page. An exchange is confirmed, checked against the balance, then bought over the network
 * and its rewards shown.
 */
using UnityEngine;
using Wizard;
using System;
using System.Collections.Generic;
using Cute;
using static Cute.Toolbox;

public class NtActivityExchange : UnityEngine.MonoBehaviour
{
    // コンポーネント参照
    public UIGrid gridPage1;
    public UIGrid gridPage2;
    public UIGrid gridPage3;
    public GameObject pageParent;
    public NtActivityExchangeItem itemPage1;
    public NtActivityExchangeItem itemPage2;
    public NtActivityExchangeItem itemPage3;
    public UILabel CurPage;
    public GameObject BtnPrePage;
    public GameObject BtnNextPage;
    public GameObject BtnDragPage;
    public UILabel TxtCurrency;
    public UILabel TxtCurrencyType;
    public UITexture TexCurrency;
    public GameObject BtnExchange;
    public GameObject ContainerBuy;
    public GameObject ContainerAlreadyBuy;
    public GameObject ReceiveObject;

    /// <summary>
    /// Sets both the slots per grid and the divisor for the page count.
    /// </summary>
    private int MAX_ITEM_PAGE = 3;

    // データ
    private int curPageNo;
    private int totalPageNo;
    /// <summary>
    /// True while a slide tween is running.
    /// </summary>
    private bool switchingPage;
    /// <summary>
    /// Latched on the first drag event and cleared on drag end, so one drag gesture turns at most
    /// one page.
    /// </summary>
    private bool dragingPage;

    /// <summary>
    /// A copy of the chosen camp's products with its currency product removed; the product objects
    /// themselves are shared with the activity data.
    /// </summary>
    private List<ExchangeInfoTask.ExchangeProduct> product_list = new List<ExchangeInfoTask.ExchangeProduct>();

    private int curCamp;
    /// <summary>
    /// Holds a product_id, not a list position. It is passed to every item's UpdateUI.
    /// </summary>
    private int curIndex;      //現在使っている
    private string currencyName = "";
    private string otherCurrencyName = "";

    private ActivityCheerInfo ActivityInfo;
    private NtActivityPanel mainScript;

    /// <summary>
    /// The currency product of the player's own camp. When exchanging in the other camp, it is
    /// bought before the chosen product.
    /// </summary>
    public ExchangeInfoTask.ExchangeProduct specialProduct;
    private ExchangeInfoTask.ExchangeProduct curProductInfo;    // 現在のオブジェクト

    // Use this for initialization
    void Start()
    {
        initEventListener();
        updateUI();
    }

    public void Init(int camp, DialogBase parent, NtActivityPanel script)
    {
        mainScript = script;
        curCamp = camp;
        ActivityInfo = ActivityCheerInfoTask.ActivityInfo;

        // Copying the list lets the currency product be removed without changing the shared
        // activity data.
        if (curCamp == 1)
            product_list = new List<ExchangeInfoTask.ExchangeProduct>(ActivityInfo.camp_1_info.product_list);
        else
            product_list = new List<ExchangeInfoTask.ExchangeProduct>(ActivityInfo.camp_2_info.product_list);

        for (var i = 0; i < product_list.Count; i++)
        {
            var data = product_list[i];
            if (data.IsCurrencyProduct())
            {
                // Only the first currency product is removed, and breaking right away also avoids
                // the index shift RemoveAt would cause.
                product_list.RemoveAt(i);
                break;
            }
        }

        List<ExchangeInfoTask.ExchangeProduct> tempList;
        // This uses my_camp rather than curCamp, so specialProduct always comes from the player's
        // own camp, even when the other camp is shown.
        if (ActivityInfo.my_camp == 1)
            tempList = new List<ExchangeInfoTask.ExchangeProduct>(ActivityInfo.camp_1_info.product_list);
        else
            tempList = new List<ExchangeInfoTask.ExchangeProduct>(ActivityInfo.camp_2_info.product_list);

        for (var i = 0; i < tempList.Count; i++)
        {
            var data = tempList[i];
            if (data.IsCurrencyProduct())
            {
                specialProduct = data;
                break;
            }
        }

        curPageNo = 1;
        // This is a ceiling division: 7 products give 7/3 = 2 plus min(1, 1) = 3 pages, and 6 give
        // 2 plus 0 = 2. With 0 products there are 0 pages, and the paging controls are hidden as
        // for one page.
        totalPageNo = (product_list.Count / MAX_ITEM_PAGE) + Math.Min(1, product_list.Count % MAX_ITEM_PAGE);
        if (totalPageNo > 1)
        {
            BtnPrePage.SetActive(true);
            BtnNextPage.SetActive(true);
            MonoUtils.SetActive(CurPage, true);
        }
        else
        {
            BtnPrePage.SetActive(false);
            BtnNextPage.SetActive(false);
            MonoUtils.SetActive(CurPage, false);
        }

        // The list's panel depth is offset by the dialog's depth, and the panel is moved onto the
        // dialog's layer, so the list renders with the dialog it sits in.
        int dialogDepth = parent.GetPanelDepth();
        UIPanel panel = pageParent.transform.parent.GetComponent<UIPanel>();
        panel.depth += dialogDepth;
        panel.gameObject.SetLayer(parent.gameObject.layer, true);

        //産まれたときは先頭の景品の詳細を表示したふりをする
        if (product_list.Count > 0)
        {
            // Selecting the first product lets the exchange button act before the player taps
            // anything. With no products nothing is selected.
            curProductInfo = product_list[0];
            curIndex = curProductInfo.product_id;
        }
    }

    // 各種イベントハンドラ登録
    void initEventListener()
    {
        UIEventListener.Get(BtnPrePage).onClick = onClickPrevPage;
        UIEventListener.Get(BtnNextPage).onClick = onClickNextPage;
        UIEventListener.Get(BtnDragPage).onDrag = onDragPage;
        UIEventListener.Get(BtnDragPage).onDragEnd = onDragPageEnd;
        UIEventListener.Get(BtnExchange).onClick = onClickExchange;
    }

    // UIを更新
    void updateUI()
    {
        // The balance shown is the player's own currency, whichever camp's products are displayed.
        TxtCurrency.text = ActivityInfo.my_currency_count.ToString();

        ZenvalorItemData myCurrencyInfo;
        var camp1CurrencyInfo = ShopCommonUtility.GetItemDataByType(ActivityInfo.camp_1_info.currency_type, ActivityInfo.camp_1_info.currency_id);
        var camp2CurrencyInfo = ShopCommonUtility.GetItemDataByType(ActivityInfo.camp_2_info.currency_type, ActivityInfo.camp_2_info.currency_id);
        // The other camp's currency name is kept for the cross-camp confirmation text. It is empty
        // when that item data is not found.
        if (ActivityInfo.my_camp == 1)
        {
            myCurrencyInfo = camp1CurrencyInfo;
            if (camp2CurrencyInfo != null) otherCurrencyName = Wizard.Data.SystemText.Get(camp2CurrencyInfo.item_name);
            else otherCurrencyName = "";
        }
        else
        {
            myCurrencyInfo = camp2CurrencyInfo;
            if (camp1CurrencyInfo != null) otherCurrencyName = Wizard.Data.SystemText.Get(camp1CurrencyInfo.item_name);
            else otherCurrencyName = "";
        }

        string imgPath = null;
        if (myCurrencyInfo != null)
        {
            currencyName = Wizard.Data.SystemText.Get(myCurrencyInfo.item_name);
            TxtCurrencyType.text = currencyName;

            // The icon is resolved from the currency item's thumbnail path. When the item data is
            // missing, the name and icon are cleared instead.
            imgPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(myCurrencyInfo.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem);
            TexCurrency.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(imgPath) as Texture;
        }
        else
        {
            currencyName = "";
            TxtCurrencyType.text = "";
            TexCurrency.mainTexture = null;
        }

        updatePage();
    }

    // ページを更新
    void updatePage()
    {
        CurPage.text = string.Format("{0}/{1}", curPageNo.ToString(), totalPageNo.ToString());

        // Every existing child is hidden first, then the slots needed are re-enabled. New children
        // are created only when the grid has fewer than needed, so item objects are reused across
        // page changes.
        var total_child_page1 = gridPage1.transform.childCount;
        for (int i = 0; i < total_child_page1; i++)
        {
            gridPage1.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Grid 1 shows the previous page. On page 1 the start is negative, so it wraps to the last
        // page's start: 7 products give 7 - 1 = 6, and 6 products give 6 - 3 = 3.
        var page1Start = ((curPageNo - 2) * MAX_ITEM_PAGE);
        if (page1Start < 0)
            page1Start = product_list.Count - ((product_list.Count % MAX_ITEM_PAGE == 0) ? MAX_ITEM_PAGE : (product_list.Count % MAX_ITEM_PAGE));
        // The >= 0 check covers an empty list, where the wrapped start is 0 - 3 = -3 and nothing
        // is drawn.
        for (int i = 0; i < MAX_ITEM_PAGE && page1Start < product_list.Count && page1Start >= 0; i++, page1Start++)
        {
            var exchange_item_page1 = null as NtActivityExchangeItem;
            if (i < total_child_page1)
            {
                exchange_item_page1 = gridPage1.transform.GetChild(i).GetComponent<NtActivityExchangeItem>();
            }
            else
            {
                exchange_item_page1 = NGUITools.AddChild(gridPage1.gameObject, itemPage1.gameObject).GetComponent<NtActivityExchangeItem>();
            }
            exchange_item_page1.gameObject.SetActive(true);
            // Each item gets the selection callback and the drag handlers, so dragging on an item
            // turns pages the same as dragging the background.
            exchange_item_page1.Init(this);    // 各種初期化
            exchange_item_page1.UpdateUI(curIndex, product_list[page1Start], ChangeCurProduct, onDragPage, onDragPageEnd);   // 各種表示を更新            
        }
        gridPage1.Reposition();

        var total_child_page2 = gridPage2.transform.childCount;
        for (int i = 0; i < total_child_page2; i++)
        {
            gridPage2.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Grid 2 shows the current page, starting at (curPageNo - 1) * 3.
        var page2Start = ((curPageNo - 1) * MAX_ITEM_PAGE);
        for (int i = 0; i < MAX_ITEM_PAGE && page2Start < product_list.Count; i++, page2Start++)
        {
            var exchange_item_page2 = null as NtActivityExchangeItem;
            if (i < total_child_page2)
            {
                exchange_item_page2 = gridPage2.transform.GetChild(i).GetComponent<NtActivityExchangeItem>();
            }
            else
            {
                exchange_item_page2 = NGUITools.AddChild(gridPage2.gameObject, itemPage2.gameObject).GetComponent<NtActivityExchangeItem>();
            }
            exchange_item_page2.gameObject.SetActive(true);
            exchange_item_page2.Init(this);    // 各種初期化
            exchange_item_page2.UpdateUI(curIndex, product_list[page2Start], ChangeCurProduct, onDragPage, onDragPageEnd);   // 各種表示を更新            
        }
        gridPage2.Reposition();

        var total_child_page3 = gridPage3.transform.childCount;
        for (int i = 0; i < total_child_page3; i++)
        {
            gridPage3.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Grid 3 shows the next page and wraps to the first page past the end: on page 3 of 7
        // products, 9 >= 7 gives 0.
        var page3Start = curPageNo * MAX_ITEM_PAGE;
        if (page3Start >= product_list.Count)
            page3Start = 0;
        for (int i = 0; i < MAX_ITEM_PAGE && page3Start < product_list.Count; i++, page3Start++)
        {
            var exchange_item_page3 = null as NtActivityExchangeItem;
            if (i < total_child_page3)
            {
                exchange_item_page3 = gridPage3.transform.GetChild(i).GetComponent<NtActivityExchangeItem>();
            }
            else
            {
                exchange_item_page3 = NGUITools.AddChild(gridPage3.gameObject, itemPage3.gameObject).GetComponent<NtActivityExchangeItem>();
            }
            exchange_item_page3.gameObject.SetActive(true);
            exchange_item_page3.Init(this);    // 各種初期化
            exchange_item_page3.UpdateUI(curIndex, product_list[page3Start], ChangeCurProduct, onDragPage, onDragPageEnd);   // 各種表示を更新            
        }
        gridPage3.Reposition();
    }

    // 商品を変更
    public void ChangeCurProduct(int id)
    {
        // updateUI redraws all three grids, so every item is refreshed with the new selected id.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);

        curIndex = id;

        // If no product has this id, curIndex still changes but curProductInfo keeps the previous
        // product.
        for (var i = 0; i < product_list.Count; i++)
        {
            if (product_list[i].product_id == id)
            {
                curProductInfo = product_list[i];
                break;
            }
        }

        updateUI();
    }

    /// 景品ページイベントハンドラ ////////////////////////////////////

    // クリックされたとき
    void onClickExchange(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        var productInfo = curProductInfo;
        var text = Wizard.Data.SystemText;

        // A purchase_limit of 0 means no limit. Otherwise, once the bought count reaches the limit
        // (limit 1, count 1), a notice is shown and nothing is bought.
        if (productInfo.purchase_limit > 0 && productInfo.purchase_limit <= productInfo.user_product_count)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Activity_016"));
            dialog.SetText(Wizard.Data.SystemText.Get("Nt_Activity_017"));
            dialog.SetPanelDepth(6666);  //親より大きい数
            return;
        }

        string title = text.Get("Nt_Activity_010");
        string msg = text.Get("Nt_Activity_011", productInfo.price.ToString(), currencyName, Wizard.Data.SystemText.Get(productInfo.product_name));
        // For the other camp, a line naming both currencies is prefixed to the confirmation
        // message, joined with a full-width comma.
        if (curCamp != ActivityInfo.my_camp)
        {
            msg = text.Get("Nt_Activity_012", currencyName, otherCurrencyName) + "，" + msg;
        }

        DialogBase dialog1 = UIManager.GetInstance().CreateDialogClose();
        dialog1.SetSize(DialogBase.Size.S);
        dialog1.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog1.SetButtonText(Wizard.Data.SystemText.Get("TelreVan_003"), null, null, null);
        dialog1.SetTitleLabel(title);
        dialog1.SetText(msg);
        dialog1.SetPanelDepth(4000);  //親より大きい数

        dialog1.SetButtonDelegate(
            () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                // The balance is checked only when the player confirms, against the product's
                // price. A shortfall opens a notice instead of buying.
                if (ActivityInfo.my_currency_count >= productInfo.price)
                {
                    if (curCamp != ActivityInfo.my_camp)
                    {
                        // Cross-camp exchanges first send a buy of the own camp's currency product
                        // with the price as its second argument, and run onExchange only from that
                        // request's result callback.
                        var buy = new ExchangeBuyTask();
                        buy.SkipAllCuteResultCodeCheckErrorPopup();
                        buy.SetParameter(specialProduct.product_id, productInfo.price);
                        StartCoroutine(Toolbox.NetworkManager.Connect(buy, (result_code) =>
                        {
                            onExchange();
                        }, null, null, true, false, true));
                    }
                    else
                    {
                        onExchange();
                    }
                }
                else
                {
                    msg = text.Get("Nt_Activity_015", currencyName);
                    DialogBase dialog2 = UIManager.GetInstance().CreateDialogClose();
                    dialog2.SetSize(DialogBase.Size.S);
                    dialog2.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
                    dialog2.SetTitleLabel(title);
                    dialog2.SetText(msg);
                    dialog2.SetPanelDepth(5000);  //親より大きい数
                }
            }
        );
    }

    void onExchange()
    {
        // The chosen product is bought with 1 as its second argument, and the rest runs in the
        // result callback.
        var exchange = new ExchangeBuyTask();
        exchange.SkipAllCuteResultCodeCheckErrorPopup();
        exchange.SetParameter(curProductInfo.product_id, 1);
        StartCoroutine(Toolbox.NetworkManager.Connect(exchange, (result_code) =>
        {
            // The balance is lowered locally by the price rather than fetched again.
            ActivityInfo.my_currency_count -= curProductInfo.price;
            TxtCurrency.text = ActivityInfo.my_currency_count.ToString();
            // The new owned count comes from the shared load data after the buy. It is then copied
            // into the matching product of the camp's list in the activity data.
            curProductInfo.user_product_count = Wizard.Data.Load.data._exchangeProductAmountAfterBuy;

            List<ExchangeInfoTask.ExchangeProduct> list;
            if (curCamp == 1)
                list = ActivityInfo.camp_1_info.product_list;
            else
                list = ActivityInfo.camp_2_info.product_list;
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].product_id == curProductInfo.product_id)
                {
                    list[i].user_product_count = curProductInfo.user_product_count;
                    break;
                }
            }


            // The parent panel refreshes from the updated activity data.
            mainScript.UpdateUI();

            // AddMissingComponent lets repeated exchanges reuse the same reward components on this
            // object.
            var rr = gameObject.AddMissingComponent<ReceiveReward>();
            var rh = gameObject.AddMissingComponent<ResourceHandler>();

            var rewards = ConvertFromExchangeReward();
            rr.ShowReadDialog(rewards, ReceiveObject, this.gameObject, rh, null);
        }, null, null, true, false, true));
    }

    List<ReceivedReward> ConvertFromExchangeReward()
    {
        var product = curProductInfo;
        List<ReceivedReward> rewards = new List<ReceivedReward>();
        for (var i = 0; i < product.rewards.Count; i++)
        {
            var reward = new ReceivedReward();

            // is_usable is set on the product's own reward before cloning, so the flag stays on
            // the product data as well.
            product.rewards[i].is_usable = true;
            reward = ReceivedReward.CloneReceiveReward(product.rewards[i]);

            rewards.Add(reward);
        }
        return rewards;
    }

    // ドラッグされたとき
    void onDragPage(GameObject btn, Vector2 delta)
    {
        // Only the first drag event of a gesture turns a page. A leftward drag (negative x) goes
        // to the next page, any other to the previous.
        if (dragingPage == false)
        {
            dragingPage = true;
            if (delta.x < 0)
                onClickNextPage(null);
            else
                onClickPrevPage(null);
        }
    }
    // ドラッグ終わったとき
    void onDragPageEnd(GameObject btn)
    {
        // Releases the latch so the next drag gesture can turn a page again.
        dragingPage = false;
    }
    // クリックされたとき
    void onClickNextPage(GameObject btn)
    {
        // Paging is disabled with one page or none.
        if (totalPageNo <= 1)
            return;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        // Wraps from the last page back to page 1.
        curPageNo++;
        if (curPageNo > totalPageNo)
            curPageNo = 1;

        // If a slide is still running, the grids are redrawn for the new page number at once
        // before the next slide starts from zero.
        if (switchingPage)
            updateUI();

        switchingPage = true;
        pageParent.transform.localPosition = Vector3.zero;
        // The content slides 627 units left over 0.3 seconds. When it finishes, it snaps back to
        // zero and updateUI redraws the three grids around the new page.
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(-627, 0, 0)).SetOnFinished(() =>
        {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });

    }
    // クリックされたとき
    void onClickPrevPage(GameObject btn)
    {
        if (totalPageNo <= 1)
            return;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        // Wraps from page 1 to the last page.
        curPageNo--;
        if (curPageNo <= 0)
            curPageNo = totalPageNo;

        if (switchingPage)
            updateUI();

        switchingPage = true;
        pageParent.transform.localPosition = Vector3.zero;
        // Mirrors the next-page slide, moving 627 units right before snapping back and redrawing.
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(627, 0, 0)).SetOnFinished(() =>
        {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });
    }

}
