/*
 * Builds the crystal shop panel inside a parent dialog: a product list tab and, when the server
 * reports them, a purchase-reward tab and a consume-reward tab. Init hooks up the UI and then
 * calls requestData. requestData fetches the month card info and the purchase reward data one
 * after the other, then runs the SDK product query and the consume reward fetch side by side. When
 * both have answered, it loads any new reward textures and calls updateUI. updateUI decides which
 * tabs are visible and refreshes the tab chosen by curIndex through UpdateItems and itemFuncDic.
 * The fields productList, purchaseActivityInfo, consumeRewardTask, textureList and
 * m_loadBackgroundList carry state between these steps, and a successful payment runs the whole
 * chain again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using BrivoRix.Unity3d;
using Spine.Unity;

/// <summary>
/// One panel can be reached through the static instance. Init sets it and OnDestroy clears it
/// again, so callers must check GetInstance for null.
/// </summary>
public class NtShopCrystalBuy : MonoBehaviour
{
	/// <summary>
	/// The parent dialog passed to Init. Its panel depth offsets this panel's scroll areas, and
	/// updateUI sets its title label.
	/// </summary>
	private DialogBase dialogBase;
	public UIScrollView scrollView;
	public UIGrid grid;
	public GameObject unit;
    public GameObject firstChargeContain;
    public UITexture texHead;
    public UILabel txtHeadName;
    public UISprite spHeadIcon;
    public UIGrid gridGift;
    public UISprite spGift1;
    public UISprite spGift2;
    public UILabel txtGiftNum1;
    public UILabel txtGiftNum2;
    public GameObject commonChargeContain;
	public UILabel txtCurCrystalNum;
	public UILabel txtExchangeRate;
	public GameObject btnExchange;
	/// <summary>
	/// Prefab copied on each click of the exchange button, but only when the user holds at least
	/// one crystal.
	/// </summary>
	public GachaCrystalSelectBuyNumPopup m_PrefabDialogSelectBuyNumber;
	/// <summary>
	/// Hidden while a dialog opened from this panel is on screen and shown again when it closes or
	/// a payment reports back. It also parents the spine preview built in updateShopItems.
	/// </summary>
	public GameObject AnimateObj;
    public GameObject Cbt2Icon;
    /// <summary>
    /// Set in Init and cleared in OnDestroy. GetInstance returns null before the first Init and
    /// after the panel is destroyed.
    /// </summary>
    private static NtShopCrystalBuy instance;
	/// <summary>
	/// Replaced on every product query answer by the filtered, sorted SDK products. updateShopItems
	/// shows one grid unit per entry.
	/// </summary>
	private List<NtProduct> productList = new List<NtProduct>();

	/// <summary>
	/// Selected tab: 0 is shop items, 1 is purchase reward, 2 is consume reward. Tab clicks set it,
	/// and updateUI reads it so that a refresh after payment stays on the same tab.
	/// </summary>
	private int curIndex;

	public GameObject BtnTabItem;
	public GameObject BtnTabReward;

	public UILabel TxtDate;
	public UILabel TxtProgress;
	public UIProgressBar ProgressBar;
	public GameObject BtnQuestion;
	public UIGrid GridReward;
    public NtShopCrystalBuyRewardItem ItemReward;
    public UIPanel PanelReward;

	public GameObject ParentShopItem;
	public GameObject ParentRewardItem;

	/// <summary>
	/// While true, the first-purchase block shows Cbt2Icon and keeps firstChargeContain hidden even
	/// when first-purchase gifts exist.
	/// </summary>
	private bool isCbt2 = true;

    public NtShopCrystalBuyRewardItem ItemConsume;
	public UIGrid GridBtns;
    public UIGrid GridConsume;
    public GameObject BtnConsume;

    // consumeReward Info
    public GameObject ParentConsumeItem;
    public UILabel consumeDate;
    public UILabel consumeProgress;
    public UIProgressBar consumeProgressBar;
    public GameObject consumeBtnQuestion;
    /// <summary>
    /// requestData creates a new task on each call. Its consumeInfo stays null when there is no
    /// consume activity, and updateUI then hides the consume tab.
    /// </summary>
    public ConsumeRewardTask consumeRewardTask;

    /// <summary>
    /// Banner texture names, resolved under the UiDownLoad path type. requestData queues them for
    /// loading only when the matching activity exists. The reward and consume tabs then draw them
    /// into bgTexList[0].
    /// </summary>
    public const string consumeBgName = "banner_consume";
    public const string purchaseBgName = "banner_purchase";

    /// <summary>
    /// Number of visible tabs, from 1 to 3, counted by updateUI. onClickSwitchTab uses it to choose
    /// between the middle and right pill sprites.
    /// </summary>
    private int btnNum;
    /// <summary>
    /// Maps each tab content root to its refresh method. UpdateItems uses the keys to show one root
    /// and hide the others.
    /// </summary>
    private Dictionary<GameObject, Action> itemFuncDic;
    /// <summary>
    /// Purchase activity data copied from PurchaseRewardTask after the product query. It is null
    /// when there is no purchase activity, which hides the reward tab.
    /// </summary>
    private PurchaseRewardTask.PurchaseDetail.purchase_activity_accumulate purchaseActivityInfo;
    /// <summary>
    /// Every UIBase_Textuer under this object, inactive ones included, in GetComponentsInChildren
    /// order. Each tab swaps the texture of entry 0, and entry 1 is shown only on the shop tab, so
    /// at least two are required.
    /// </summary>
    private UIBase_Textuer[] bgTexList;

    [HideInInspector]
    public DialogBase nsDialog;

    public static NtShopCrystalBuy GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The scroll and reward panel depths are raised by the parent's depth so they draw above the
    /// dialog, and each call adds that depth again. consumeRewardTask is created synchronously
    /// inside requestData, so the updateUI call right after it can read it. That first pass draws
    /// with whatever state exists before any response, and requestData calls updateUI again once
    /// loading is done.
    /// </summary>
    public void Init(DialogBase parent, Action callback = null)
    {
        dialogBase = parent;
        scrollView.GetComponent<UIPanel>().depth += parent.GetPanelDepth();
        GridReward.transform.parent.GetComponent<UIPanel>().depth += parent.GetPanelDepth();
        GameObjectExtension.SetLayer(gameObject, parent.gameObject.layer);
        instance = this;
        initUI();
        requestData(callback);
        updateUI();
    }

    /// <summary>
    /// Releases every asset group this panel recorded in m_loadBackgroundList and textureList, then
    /// unhooks the pay listeners from the SDK manager, whose delegate lists would otherwise keep
    /// calling this destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        Toolbox.ResourcesManager.RemoveAssetGroup(m_loadBackgroundList);
        Toolbox.ResourcesManager.RemoveAssetGroup(textureList);
        m_loadBackgroundList.Clear();
        textureList.Clear();
        removeEventListener();
    }

    /// <summary>
    /// The requests are nested: month card info first, then purchase reward info in its callback,
    /// then the SDK product query and the consume fetch side by side. callback runs only at the end
    /// of that chain, after updateUI.
    /// </summary>
    void requestData(Action callback = null)
    {
        UIManager.GetInstance().createInSceneCenterLoading(false);
        consumeRewardTask = new ConsumeRewardTask();
        StartCoroutine(Toolbox.NetworkManager.Connect(new MonthCardInfoTask(), (obj) =>
        {
            StartCoroutine(Toolbox.NetworkManager.Connect(new PurchaseRewardTask(), (obj2) =>
            {
                // Only paths this panel has not queued before in its lifetime go into
                // rewardTexture. textureList keeps every path across requests so that OnDestroy
                // can release them all.
                List<string> rewardTexture = new List<string>();
                bool productReady = false;
                // productReady and onProductReady join the two parallel branches. If the query
                // answers first, it sets productReady, and the consume callback later runs
                // onProductReady itself. If the consume fetch answers first, it stores
                // onProductReady, and the query callback runs it.
                Action onProductReady = null;
                UnisdkMgr.GetInstance().QueryProduct(() =>
                {
                    // Read from the static data filled in by MonthCardInfoTask, which has already
                    // answered at this point.
                    string monthCardID = MonthCardInfoTask.monthCardInfo.goods_id;
                    productList = NtOrderInfo.GetAllProduct();
                    Dictionary<string, PurchaseRewardTask.PurchaseDetail.goods_info> dic = PurchaseRewardTask.DetailData.goodsInfoDic;
                    Dictionary<string, PurchaseRewardTask.PurchaseDetail.goods_info> specialDic = PurchaseRewardTask.DetailData.specialGoodsInfoDic;
                    // Walks backwards so that RemoveAt does not shift entries that are still to be
                    // checked. Only ids listed in goodsInfoDic and absent from specialGoodsInfoDic
                    // remain, so the dic lookups in the sort below always find their key.
                    for (int i = productList.Count - 1; i >= 0; i--)
                    {
                        string id = productList[i].id;
                        
                        if (!dic.ContainsKey(id) || specialDic.ContainsKey(id))
                        { 
                            productList.RemoveAt(i);
                        }
                    }

                    // Ordering rules: is_ns products come first, then the month card, then
                    // products with purchase_reward above 0 and a non-zero purchase_reward_repeat,
                    // and finally ascending crystal_num. Example: an is_ns 60-crystal item, the
                    // month card, a 300-crystal item with a reward and a 100-crystal item without
                    // one sort in exactly that order. List.Sort is unstable, so ties may swap
                    // places.
                    productList.Sort((x, y) =>
                    {
                        int xC = dic[x.id].crystal_num;
                        bool xBuyReward = dic[x.id].purchase_reward_repeat != 0;
                        bool xReward = dic[x.id].purchase_reward > 0 && xBuyReward;
                        int yC = dic[y.id].crystal_num;
                        bool yBuyReward = dic[y.id].purchase_reward_repeat != 0;
                        bool yReward = dic[y.id].purchase_reward > 0 && yBuyReward;
                        bool xNs = dic[x.id].is_ns;
                        bool yNs = dic[y.id].is_ns;
                        if (xNs && (!yNs))
                        {
                            return -1;
                        }
                        else if ((!xNs) && yNs)
                        {
                            return 1;
                        }

                        if (x.id.Equals(monthCardID) && (!y.id.Equals(monthCardID)))
                        {
                            return -1;
                        }
                        else if (y.id.Equals(monthCardID))
                        {
                            return 1;
                        }

                        if (xReward && (!yReward))
                        {
                            return -1;
                        }
                        else if ((!xReward) && yReward)
                        {
                            return 1;
                        }

                        if (xC < yC)
                            return -1;
                        if (xC == yC)
                            return 0;
                        return 1;
                    });

                    purchaseActivityInfo = PurchaseRewardTask.DetailData.purchaseActivityInfo;
                    if (purchaseActivityInfo != null)
                    {
                        var purchaseRewardList = purchaseActivityInfo.purchase_reward_list;
                        // Each reward tier gets one image path. An explicit reward_img is resolved
                        // under NtActivity. Otherwise the type of the tier's first reward item
                        // chooses the path, so a tier with no reward_img must have at least one
                        // item.
                        foreach (var index in purchaseRewardList.Keys)
                        {
                            var itemList = purchaseRewardList[index].rewardList;
                            string path = purchaseRewardList[index].reward_img;
                            if (string.IsNullOrEmpty(path))
                            {
                                UserGoods.Type goodsType = itemList[0].UserGoodsData.GoodsType;
                                if (goodsType == UserGoods.Type.Sleeve)
                                {
                                    path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                        ResourcesManager.AssetLoadPathType.SleeveTexture, false);
                                }
                                else if (goodsType == UserGoods.Type.Emblem)
                                {
                                    path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                        ResourcesManager.AssetLoadPathType.Emblem_M, false);
                                }
                                else if (goodsType == UserGoods.Type.Degree)
                                {
                                    path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                        ResourcesManager.AssetLoadPathType.Degree_M, false);
                                }
                                else if (goodsType == UserGoods.Type.Skin)
                                {
                                    path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                    ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, false);
                                }
                                else
                                    path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item, false);
                            }
                            else
                            {
                                path = Toolbox.ResourcesManager.GetAssetTypePath(path, ResourcesManager.AssetLoadPathType.NtActivity, false);
                            }

                            // Skips paths already queued, whether by this request, by the consume
                            // branch or by an earlier request.
                            if (!textureList.Contains(path))
                            {
                                rewardTexture.Add(path);
                                textureList.Add(path);
                            }
                        }
                        // The purchase banner is queued only while a purchase activity exists,
                        // which matches updateRewardItems being reachable only then.
                        var bgPath = Toolbox.ResourcesManager.GetAssetTypePath(purchaseBgName, ResourcesManager.AssetLoadPathType.UiDownLoad, false);
                        if (!textureList.Contains(bgPath))
                        {
                            rewardTexture.Add(bgPath);
                            textureList.Add(bgPath);
                        }
                    }
                    // An open month card panel is refreshed along with the menu tab, since
                    // MonthCardInfoTask has just refreshed the month card data.
                    if (NtShopMonthCard.GetInstance() != null)
                    {
                        MyPageMenu.Instance.UpdateMonthCardTab();
                        NtShopMonthCard.GetInstance().updateUI();
                    }
                    productReady = true;
                    if (onProductReady != null)
                        onProductReady();
                }, null);


                // This fetch starts as soon as the product query has been issued, not after the
                // query answers.
                StartCoroutine(Toolbox.NetworkManager.Connect(consumeRewardTask, (obj_consume) =>
                {
                    if (consumeRewardTask.consumeInfo != null)
                    {
                        foreach (var index in consumeRewardTask.consumeInfo.rewardDic.Keys)
                        {
                            var itemList = consumeRewardTask.consumeInfo.rewardDic[index].rewardList;
                            string path = consumeRewardTask.consumeInfo.rewardDic[index].reward_img;
                            if (string.IsNullOrEmpty(path))
                            {
                                // Same image choice as the purchase reward tiers: the type of the
                                // first reward item picks the path type, and every other type
                                // falls back to the item thumbnail.
                                switch (itemList[0].UserGoodsData.GoodsType)
                                {
                                    case UserGoods.Type.Sleeve:
                                        path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                            ResourcesManager.AssetLoadPathType.SleeveTexture, false);
                                        break;
                                    case UserGoods.Type.Emblem:
                                        path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                            ResourcesManager.AssetLoadPathType.Emblem_M, false);
                                        break;
                                    case UserGoods.Type.Degree:
                                        path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                            ResourcesManager.AssetLoadPathType.Degree_M, false);
                                        break;
                                    case UserGoods.Type.Skin:
                                        path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.Id.ToString(),
                                        ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, false);
                                        break;
                                    default:
                                        path = Toolbox.ResourcesManager.GetAssetTypePath(itemList[0].UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item, false);
                                        break;
                                }
                            }
                            else
                            {
                                path = Toolbox.ResourcesManager.GetAssetTypePath(path, ResourcesManager.AssetLoadPathType.NtActivity, false);
                            }
                            if (!textureList.Contains(path))
                            {
                                rewardTexture.Add(path);
                                textureList.Add(path);
                            }
                        }

                        // The consume banner is queued only when consume info exists.
                        var bgPath = Toolbox.ResourcesManager.GetAssetTypePath(consumeBgName, ResourcesManager.AssetLoadPathType.UiDownLoad, false);
                        if (!textureList.Contains(bgPath))
                        {
                            rewardTexture.Add(bgPath);
                            textureList.Add(bgPath);
                        }
                    }
                    // The loading overlay stays up and updateUI is deferred until the product
                    // query has answered and every queued reward texture is loaded. If nothing
                    // new was queued, the group is empty and this completes with no fetch.
                    onProductReady = () => StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(rewardTexture, () =>
                       {
                           UIManager.GetInstance().closeInSceneCenterLoading(true);
                           updateUI();
                           if (callback != null)
                               callback();
                       }));
                    // Covers the case where the product query answered before this fetch.
                    if (productReady)
                        onProductReady();
                }, null, null));
            }, null, null));

        }));
    }

    /// <summary>
    /// The three tab refresh entries must exist before updateUI runs, because UpdateItems only
    /// refreshes roots listed in itemFuncDic. Every background texture load started here is
    /// recorded in m_loadBackgroundList so that OnDestroy can release it.
    /// </summary>
    void initUI()
    {
        itemFuncDic = new Dictionary<GameObject, Action>();
        itemFuncDic.Add(ParentShopItem, () =>
            {
                updateShopItems();
            });
        itemFuncDic.Add(ParentRewardItem, () =>
            {
                updateRewardItems();
            });
        itemFuncDic.Add(ParentConsumeItem, () =>
        {
            UpdateConsumeItems();
        });
        SignAppearManager.GetInstance().RemoveSign("100020301");
		// The atlas is attached with the flag set to false while the battle scene is current.
		bool isBattle = UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle);
        UIManager.GetInstance().AttachAtlas(this.gameObject, !isBattle);

		ResourcesManager resMgr = Toolbox.ResourcesManager;
		bgTexList = gameObject.GetComponentsInChildren<UIBase_Textuer>(true);
		// bgTex, texName and loadPath are declared inside the loop body, so each load callback
		// keeps its own copy and sets its own texture. After the load, the callback rebuilds the
		// path without the false argument to fetch the object.
		for (int k = 0; k < bgTexList.Length; k++)
		{
			UIBase_Textuer bgTex = bgTexList[k];
			string texName = bgTex.TextuerName;
			string loadPath = resMgr.GetAssetTypePath(texName, ResourcesManager.AssetLoadPathType.UiDownLoad, false);
			m_loadBackgroundList.Add(loadPath);
			resMgr.StartCoroutine_LoadAssetGroupAsync(loadPath, () =>
			{
				loadPath = resMgr.GetAssetTypePath(texName, ResourcesManager.AssetLoadPathType.UiDownLoad);
				bgTex.GetComponent<UITexture>().mainTexture = resMgr.LoadObject<Texture>(loadPath);
			});
		}
		initEventListener();
    }

    /// <summary>
    /// Only the two pay listeners are added to delegate lists that outlive this panel, so they are
    /// the only ones removeEventListener takes off again. The click handlers sit on this panel's
    /// own objects.
    /// </summary>
    void initEventListener()
    {
		UIEventListener.Get(btnExchange).onClick = BuyGachaCrystalButtonClickCallBack;
        EventDelegate.Add(UnisdkMgr.GetInstance().paySuccessListener, PaySuccess);
        EventDelegate.Add(UnisdkMgr.GetInstance().payFailListener, PayFail);

        UIEventListener.Get(BtnTabItem).onClick = onClickSwitchTab;
        UIEventListener.Get(BtnTabReward).onClick = onClickSwitchTab;
        // All three tab buttons share onClickSwitchTab, which tells them apart by the button
        // passed in.
        UIEventListener.Get(BtnConsume).onClick = onClickSwitchTab;
        UIEventListener.Get(BtnQuestion).onClick = onClickQuestion;
        UIEventListener.Get(consumeBtnQuestion).onClick = onClickQuestion;
    }
    void removeEventListener() 
    {
        EventDelegate.Remove(UnisdkMgr.GetInstance().paySuccessListener, PaySuccess);
        EventDelegate.Remove(UnisdkMgr.GetInstance().payFailListener, PayFail);
    }
	
	/// <summary>
	/// Lets other code refresh the crystal count label from PlayerStaticData without rebuilding the
	/// tabs.
	/// </summary>
	public void UpdateCrystalCount()
	{
		txtCurCrystalNum.text = PlayerStaticData.UserCrystalCount.ToString();
	}

    /// <summary>
    /// Counts the visible tabs. The consume tab adds one when consumeInfo exists, and the reward
    /// tab adds one when purchaseActivityInfo exists. With both, btnNum is 3 and the reward tab
    /// takes the middle sprite. With only one, btnNum is 2 and the reward tab, if present, takes
    /// the right sprite. With neither, btnNum stays 1, the shop tab button is hidden too, and the
    /// dialog gets its own title text.
    /// </summary>
    void updateUI()
    {
		btnNum = 1;
        if (consumeRewardTask.consumeInfo == null)
        {
            BtnConsume.SetActive(false);
            ParentConsumeItem.SetActive(false);
        }
        else
        {
            btnNum++;
            BtnTabItem.SetActive(true);
            BtnConsume.SetActive(true);
            dialogBase.SetTitleLabel("");
        }

        if (purchaseActivityInfo == null)
        {
			BtnTabReward.SetActive(false);
			ParentRewardItem.SetActive(false);
        }
        else
        {
			if (btnNum == 2)
			{
				BtnTabReward.GetComponent<UISprite>().spriteName = "pilltab_02_middle_off";
			}
			else
			{
				BtnTabReward.GetComponent<UISprite>().spriteName = "pilltab_02_right_off";
			}
            btnNum++;
			BtnTabItem.SetActive(true);
			BtnTabReward.SetActive(true);
			dialogBase.SetTitleLabel("");
        }
		// Visibility may have changed, so the button grid lays out again on its next update.
		GridBtns.repositionNow = true;
        if (consumeRewardTask.consumeInfo == null && purchaseActivityInfo == null)
        {
			BtnTabItem.SetActive(false);
			dialogBase.SetTitleLabel(SystemText.Get("Nt_Shop_036"));
        }

		txtCurCrystalNum.text = PlayerStaticData.UserCrystalCount.ToString();
		txtExchangeRate.text = SystemText.Get("Nt_Shop_007", new []{"1","1",SystemText.Get("Nt_Common_001")});
		// Keeps the tab chosen before the refresh; any value other than 0 or 1 shows the consume
		// tab.
		if (curIndex == 0)
		{
			UpdateItems(ParentShopItem);
		}
        else if (curIndex == 1)
        {
            UpdateItems(ParentRewardItem);
        }
        else
        {
            UpdateItems(ParentConsumeItem);
        }
    }

    /// <summary>
    /// Needs purchaseActivityInfo to be set, since every field read here comes from it.
    /// bgTexList[0] gets the purchase banner queued in requestData, and bgTexList[1] is hidden.
    /// </summary>
    void updateRewardItems()
	{
		bgTexList[0].GetComponent<UITexture>().mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(purchaseBgName, ResourcesManager.AssetLoadPathType.UiDownLoad));
		bgTexList[1].gameObject.SetActive(false);
        DateTime beginDate = TimeUtil.FromUnixTime(purchaseActivityInfo.begin_time);
        DateTime endDate = TimeUtil.FromUnixTime(purchaseActivityInfo.end_time);
        // Only month and day of the begin and end times are passed to the date text.
        TxtDate.text = SystemText.Get("Nt_Shop_068", new [] {beginDate.Month.ToString(), beginDate.Day.ToString(), endDate.Month.ToString(), endDate.Day.ToString() });

        int allCount = purchaseActivityInfo.accumulate_count;
        // The count is capped at the goal. With current_count 7 and accumulate_count 5, the label
        // reads 5/5 and the bar is 1.0.
        int curCount = Mathf.Min(purchaseActivityInfo.current_count, allCount);
        TxtProgress.text = string.Format("{0}/{1}", curCount, allCount);
        ProgressBar.value = (float)curCount / (float)allCount;

		// Pooling: all existing children are hidden, the first ones are reused by index, and new
		// ones are added from ItemReward only past the existing count. With 4 children and 6
		// tiers, children 0 to 3 are reused, 2 are added, and unused children stay hidden.
		int childCount = GridReward.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			GridReward.transform.GetChild(i).gameObject.SetActive(false);
		}
		int index = 0;
		var rewardDic = purchaseActivityInfo.purchase_reward_list;
		foreach (var key in rewardDic.Keys)
		{
			GameObject unit;
			if (index >= childCount)
			{
				unit = NGUITools.AddChild(GridReward.gameObject, ItemReward.gameObject);
			}
			else
			{
				unit = GridReward.transform.GetChild(index).gameObject;
			}
			unit.name = index.ToString();
			unit.SetActive(true);
			// The third argument is true here and false for consume items, and both kinds share
			// NtShopCrystalBuyRewardItem.
			unit.GetComponent<NtShopCrystalBuyRewardItem>().UpdateUI(key, rewardDic[key], true);
			index++;
		}

        // The help button shows only when the activity provides an info_url, which onClickQuestion
        // opens.
        if (string.IsNullOrEmpty(purchaseActivityInfo.info_url))
        {
            BtnQuestion.SetActive(false);
        }
        else
        {
            BtnQuestion.SetActive(true);
        }
    }

    /// <summary>
    /// Needs consumeRewardTask.consumeInfo to be set. It uses the same pooling as
    /// updateRewardItems, but with GridConsume and ItemConsume.
    /// </summary>
    void UpdateConsumeItems()
    {
		bgTexList[0].GetComponent<UITexture>().mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(consumeBgName, ResourcesManager.AssetLoadPathType.UiDownLoad));
		bgTexList[1].gameObject.SetActive(false);
        DateTime beginDate = TimeUtil.FromUnixTime(consumeRewardTask.consumeInfo.begin_time);
        DateTime endDate = TimeUtil.FromUnixTime(consumeRewardTask.consumeInfo.end_time);
        consumeDate.text = SystemText.Get("Nt_Shop_068", new[] { beginDate.Month.ToString(), beginDate.Day.ToString(), endDate.Month.ToString(), endDate.Day.ToString() });
        // Unlike the purchase tab, the text is not capped, and only the bar is clamped below. With
        // 12 of 10, the label reads 12/10 and the bar is 1.
        consumeProgress.text = string.Format("{0}/{1}", consumeRewardTask.consumeInfo.current_count, consumeRewardTask.consumeInfo.next_count);
        consumeProgressBar.value = (float)consumeRewardTask.consumeInfo.current_count / (float)consumeRewardTask.consumeInfo.next_count;
        if (consumeProgressBar.value > 1)
        {
            consumeProgressBar.value = 1f;
        }
        int childCount = GridConsume.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GridConsume.transform.GetChild(i).gameObject.SetActive(false);
        }
        int index = 0;
        foreach (var key in consumeRewardTask.consumeInfo.rewardDic.Keys)
        {
            GameObject unit;
            if (index >= childCount)
            {
                unit = NGUITools.AddChild(GridConsume.gameObject, ItemConsume.gameObject);
            }
            else
            {
                unit = GridConsume.transform.GetChild(index).gameObject;
            }
            unit.name = index.ToString();
            unit.GetComponent<NtShopCrystalBuyRewardItem>().UpdateUI(key, consumeRewardTask.consumeInfo.rewardDic[key], false);
            unit.SetActive(true);
            index++;
        }
        // Reused and added children are laid out again on the grid's next update.
        GridConsume.repositionNow = true;

        if (string.IsNullOrEmpty(consumeRewardTask.consumeInfo.info_url))
        {
            consumeBtnQuestion.SetActive(false);
        }
        else
        {
            consumeBtnQuestion.SetActive(true);
        }
    }

	/// <summary>
	/// Paths of background, spine, mask and material assets this panel loaded. OnDestroy releases
	/// them.
	/// </summary>
	private List<string> m_loadBackgroundList = new List<string>();
	/// <summary>
	/// Reward and banner texture paths queued by requestData. They also prevent a path from being
	/// queued twice, and OnDestroy releases them.
	/// </summary>
	private List<string> textureList = new List<string>();

    /// <summary>
    /// Hides every registered root and then shows and refreshes only the one matching itemParent. A
    /// root that is not a key leaves all three hidden.
    /// </summary>
    void UpdateItems(GameObject itemParent)
    {
        foreach (var pair in itemFuncDic)
        {
            pair.Key.SetActive(false);
            if (pair.Key == itemParent)
            {
                pair.Key.SetActive(true);
                pair.Value();
            }
        }
    }

    /// <summary>
    /// Restores bgTexList[0] to its own texture name and shows bgTexList[1], undoing what the
    /// reward and consume tabs change.
    /// </summary>
    void updateShopItems()
    {
        
		bgTexList[0].GetComponent<UITexture>().mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(bgTexList[0].TextuerName, ResourcesManager.AssetLoadPathType.UiDownLoad));
		bgTexList[1].gameObject.SetActive(true);

        // Without purchase detail data, only the common block is shown.
        if (PurchaseRewardTask.DetailData != null)
        {
            if (PurchaseRewardTask.DetailData.is_first_purchase)
            {
                commonChargeContain.SetActive(true);
                if (isCbt2)
                {
                    Cbt2Icon.SetActive(true);
                }
                else
                {
                    Cbt2Icon.SetActive(false);
                }

                // The first two first-purchase gifts fill the two sprite slots, each hidden with
                // an empty count when its gift is missing. gridGift lays out again afterwards.
                if (PurchaseRewardTask.DetailData.firstRewardGiftList.Count > 0)
                {
                    if (isCbt2)
                    {
                        firstChargeContain.SetActive(false);
                    }
                    else
                    {
                        firstChargeContain.SetActive(true);
                    }
                    MonoUtils.SetActive(spGift1, true);
                    Reward reward = PurchaseRewardTask.DetailData.firstRewardGiftList[0];
                    spGift1.spriteName = reward.UserGoodsData.Thumbnail;
                    txtGiftNum1.text = reward.num.ToString();
                }
                else
                {
                    firstChargeContain.SetActive(false);
                    MonoUtils.SetActive(spGift1, false);
                    txtGiftNum1.text = "";
                }
                if (PurchaseRewardTask.DetailData.firstRewardGiftList.Count > 1)
                {
                    MonoUtils.SetActive(spGift2, true);
                    Reward reward = PurchaseRewardTask.DetailData.firstRewardGiftList[1];
                    spGift2.spriteName = reward.UserGoodsData.Thumbnail;
                    txtGiftNum2.text = reward.num.ToString();
                }
                else
                {
                    MonoUtils.SetActive(spGift2, false);
                    txtGiftNum2.text = "";
                }
                gridGift.Reposition();
                // A third gift is treated as a character skin. Its spine prefab, mask texture and
                // mask material load as one group, and their paths are recorded for release in
                // OnDestroy.
                if (PurchaseRewardTask.DetailData.firstRewardGiftList.Count > 2)
                {
                    Reward reward = PurchaseRewardTask.DetailData.firstRewardGiftList[2];

                    List<string> spineTextureList = new List<string>();
                    ClassCharacterMasterData charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId((int)reward.UserGoodsData.Id);
                    var spinePath = Toolbox.ResourcesManager.GetAssetTypePath(charaPrm.skin_id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSpine, false);
                    var maskPath = Toolbox.ResourcesManager.GetAssetTypePath("nt_friend_live_mask", ResourcesManager.AssetLoadPathType.ClassCharaTexture, false);
                    var materialPath = Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", ResourcesManager.AssetLoadPathType.ClassCharaMaterial, false);
                    spineTextureList.Add(spinePath);
                    spineTextureList.Add(maskPath);
                    spineTextureList.Add(materialPath);
                    m_loadBackgroundList.Add(spinePath);
                    m_loadBackgroundList.Add(maskPath);
                    m_loadBackgroundList.Add(materialPath);
                    Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(spineTextureList, () =>
                    {
						// Runs when the asset group has finished loading, which can be after later
						// refreshes of this tab.
						GameObject classAnime = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath(charaPrm.skin_id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSpine));
						// The preview is built only when the spine prefab loaded. A root left
						// under AnimateObj by an earlier refresh is replaced.
						if (classAnime != null)
                        {
							Transform oldRoot = AnimateObj.transform.Find(charaPrm.skin_id.ToString());
							if (oldRoot != null)
								Destroy(oldRoot.gameObject);
							// The root is named after the skin id so that the Find above can
							// locate and replace it on the next refresh.
							GameObject root = new GameObject
							{
								name = charaPrm.skin_id.ToString(),
								transform =
							{
								parent = AnimateObj.transform,
								localPosition = Vector3.zero,
								localScale = Vector3.one
							}
							};
							// Stencil mask at scale 0.1. Both the mask and the spine get copied
							// materials with _Stencil set to 2 and sorting order 1, so the shared
							// material assets are left unchanged.
							SpriteRenderer maskObj = NGUITools.AddChild(root, new GameObject()).AddComponent<SpriteRenderer>();
							maskObj.gameObject.SetLayer(AnimateObj.layer);
							maskObj.transform.localScale = Vector3.one * 0.1f;
							maskObj.sprite = Toolbox.ResourcesManager.LoadObject<Sprite>(Toolbox.ResourcesManager.GetAssetTypePath("nt_friend_live_mask", ResourcesManager.AssetLoadPathType.ClassCharaTexture));
							Material mat = UnityEngine.Object.Instantiate(Toolbox.ResourcesManager.LoadObject<Material>(Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", ResourcesManager.AssetLoadPathType.ClassCharaMaterial)));
							mat.SetInt("_Stencil", 2);
							maskObj.material = mat;
							maskObj.sortingOrder = 1;
							maskObj.name = "SpineMask";

							GameObject classChara = NGUITools.AddChild(root, classAnime);
							classChara.SetLayer(AnimateObj.layer);
							classChara.transform.localScale = Vector3.one * 0.7f;
							Transform tmpTrs = classChara.transform;
							SkeletonMecanim spine = tmpTrs.GetComponentInChildren<SkeletonMecanim>();
							spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
							Animator spineAnime = tmpTrs.GetComponentInChildren<Animator>();
							spineAnime.speed = 1f;
							Material spineMat = UnityEngine.Object.Instantiate(spine.GetComponent<MeshRenderer>().material);
							spineMat.SetInt("_Stencil", 2);
							spine.GetComponent<MeshRenderer>().material = spineMat;
							// The animation trigger is the motion id of the skin's GREET emotion.
							string playAnimeId = GameMgr.GetIns().GetDataMgr().GetEmotionDataBySkinId(charaPrm.skin_id.ToString())[ClassCharaPrm.EmotionType.GREET].motion_id.ToString();
							spineAnime.SetTrigger(playAnimeId);
						}
                    });

                    // The header label and class icon are set at once, without waiting for the
                    // spine load.
                    txtHeadName.text = charaPrm.chara_name + " - " + SystemText.Get("Nt_Shop_047");
                    ClassCharaPrm.SetClassLabelSetting(txtHeadName, charaPrm.ClassColorId);
                    spHeadIcon.spriteName = ClassCharaPrm.GetIconSpriteName(charaPrm.clan);
                }
            }
            else
            {
                firstChargeContain.SetActive(false);
                commonChargeContain.SetActive(true);
                Cbt2Icon.SetActive(false);
            }
        }
        else
        {
            firstChargeContain.SetActive(false);
            Cbt2Icon.SetActive(false);
            commonChargeContain.SetActive(true);
        }

        // Same pooling as the reward grid: children beyond productList.Count stay hidden, and new
        // units are added from the unit prefab.
        int childCount = grid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < productList.Count; i++)
        {
            GameObject unitObj;
            if (i < childCount)
            {
                unitObj = grid.transform.GetChild(i).gameObject;
            }
            else
            {
                unitObj = NGUITools.AddChild(grid.gameObject, unit);
            }
            unitObj.SetActive(true);
            unitObj.name = i.ToString();
            NtProduct product = productList[i];
            NtShopCrystalBuyItem item = unitObj.GetComponent<NtShopCrystalBuyItem>();
            bool isNs = false;
            // isNs is looked up again for each product. Because productList was filtered against
            // this same dictionary, the key is present unless the data was replaced in the
            // meantime.
            if (PurchaseRewardTask.DetailData.goodsInfoDic.Keys.Contains(product.id) && PurchaseRewardTask.DetailData.goodsInfoDic[product.id].is_ns)
            {
                isNs = true;
            }
            // init gives the item a reference to this panel, and updateItem receives the product,
            // its sorted index and the isNs flag.
            item.init(this);
            item.updateItem(product, i, isNs);
        }
        // The grid lays out at once and the scroll view returns to its start, so a refreshed list
        // shows from the top.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// With at least one crystal, this opens the buy-number popup at panel depth 3000. Otherwise it
    /// opens a message dialog with only an OK button. AnimateObj is hidden in both cases and shown
    /// again on close. The popup can also hide it through loadingCallback and show it through
    /// successCallback.
    /// </summary>
    public void BuyGachaCrystalButtonClickCallBack(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        
		if (PlayerStaticData.UserCrystalCount > 0)
		{
            GachaCrystalSelectBuyNumPopup dialog = UnityEngine.Object.Instantiate(m_PrefabDialogSelectBuyNumber);
			DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
			dlg.SetSize(DialogBase.Size.M);
			dlg.SetTitleLabel(SystemText.Get("Nt_Shop_015"));
			dlg.SetObj(dialog.gameObject);
			dialog.Init(dlg);
			dlg.SetButtonLayout(DialogBase.ButtonLayout.NONE);
			dlg.SetPanelDepth(3000);
			AnimateObj.SetActive(false);
			dlg.OnClose = () => 
			{
                AnimateObj.SetActive(true); 
			};
			dialog.loadingCallback = () => 
			{
				AnimateObj.SetActive(false);
			};
			dialog.successCallback = () => 
			{
                AnimateObj.SetActive(true);
			};
		}
		else
		{
			DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
			dlg.SetTitleLabel(SystemText.Get("Shop_0092"));
			dlg.SetText(SystemText.Get("Nt_Shop_008"));
			dlg.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dlg.SetPanelDepth(3000);
			AnimateObj.SetActive(false);
			dlg.OnClose = () => 
			{
				AnimateObj.SetActive(true);
			};
		}
    }

	/// <summary>
	/// Sets the pill sprites to match btnNum and switches the content. With btnNum 3, clicking the
	/// reward tab gives left off, middle on, right off. With btnNum 2, only the left and right
	/// sprites apply. Any button other than the shop or reward tab is handled as the consume tab.
	/// </summary>
	public void onClickSwitchTab(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
		UISprite sprite1 = BtnTabItem.GetComponent<UISprite>();
		UISprite sprite2 = BtnTabReward.GetComponent<UISprite>();
        UISprite sprite3 = BtnConsume.GetComponent<UISprite>();

		if (btn == BtnTabItem)
		{
            if (btnNum > 2)
            {
                sprite1.spriteName = "pilltab_02_left_on";
                sprite2.spriteName = "pilltab_02_middle_off";
                sprite3.spriteName = "pilltab_02_right_off";
            }
            else
            {
                sprite1.spriteName = "pilltab_02_left_on";
                sprite2.spriteName = "pilltab_02_right_off";
                sprite3.spriteName = "pilltab_02_right_off";
            }
			curIndex = 0;
			UpdateItems(ParentShopItem);
		}
		else if (btn == BtnTabReward)
		{
            if (btnNum > 2)
            {
                sprite1.spriteName = "pilltab_02_left_off";
                sprite2.spriteName = "pilltab_02_middle_on";
                sprite3.spriteName = "pilltab_02_right_off";
            }
            else
            {
                sprite1.spriteName = "pilltab_02_left_off";
                sprite2.spriteName = "pilltab_02_right_on";
            }
			curIndex = 1;
			UpdateItems(ParentRewardItem);
		}
        else
        {
            curIndex = 2;
            if (btnNum > 2)
            {
                sprite1.spriteName = "pilltab_02_left_off";
                sprite2.spriteName = "pilltab_02_middle_off";
                sprite3.spriteName = "pilltab_02_right_on";
            }
            else
            {
                sprite1.spriteName = "pilltab_02_left_off";
                sprite3.spriteName = "pilltab_02_right_on";
            }
            UpdateItems(ParentConsumeItem);
        }
	}

    /// <summary>
    /// BtnQuestion opens the purchase activity's info_url, and any other button opens the consume
    /// activity's info_url. Each button is visible only when its url is non-empty.
    /// </summary>
    void onClickQuestion(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        string url;
        if (btn == BtnQuestion)
        {
            url = purchaseActivityInfo.info_url;
        }
        else
        {
            url = consumeRewardTask.consumeInfo.info_url;
        }
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url);
    }

    /// <summary>
    /// After a successful payment, AnimateObj is shown again and all data is requested anew, which
    /// refreshes the products, activities and crystal count and keeps the current tab. No callback
    /// is passed.
    /// </summary>
    void PaySuccess()
    {
        AnimateObj.SetActive(true);
        requestData();
    }

    /// <summary>
    /// After a failed payment, AnimateObj is shown again and no data is requested.
    /// </summary>
    void PayFail()
    {
        AnimateObj.SetActive(true);
    }


}
