/*
 * Runs the month-card panel of the shop: it fetches card status, purchase-reward details and store
 * product data in a chain, then redraws its buttons and tip text from the static results kept on
 * MonthCardInfoTask and PurchaseRewardTask. The live component is published through a static field
 * that Start sets and OnDestroy clears. Buying passes through one or two confirmation dialogs and
 * then either a real SDK payment or a dummy payment task. Claiming the daily reward, a receive
 * error and a payment success all lead back to the same refetch and redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData;
using Object = UnityEngine.Object;

public class NtShopMonthCard : MonoBehaviour
{
    private DialogBase dialogBase;

	public UILabel txtTip;
    public GameObject btnBuyMonthCard;
    public GameObject btnGetMonthCard;
    public UILabel txtGetMonthCard;
    public GameObject PrefabBind;
    public GameObject Label_Mark;
    public GameObject btnMonthCardTip;
    public GameObject icon_card;
    //月卡宣传画像购买画面用
    public UILabel txtMonthCardTip;
    public UITexture texMonthCardTip;
    /// <summary>
    /// Holds the one asset path loaded in Start, so OnDestroy releases exactly that group.
    /// </summary>
    List<string> texList = new List<string>();
    const string textureName = "month_card_001";

    private static NtShopMonthCard instance;
    /// <summary>
    /// Returns null before Start has run and after OnDestroy.
    /// </summary>
    public static NtShopMonthCard GetInstance() {
        return instance;
    }

    /// <summary>
    /// Called by the owning dialog: every child UIPanel depth is offset by the parent's depth, e.g.
    /// a child at 2 under a parent at 100 ends at 102. Calling it twice adds the offset twice.
    /// </summary>
    public void Init(DialogBase parent)
    {
        dialogBase = parent;

        var panels = GetComponentsInChildren<UIPanel>();
        for (var i = 0; i < panels.Length; i++)
        {
            var panel = panels[i];
            panel.depth += parent.GetPanelDepth();
        }
    }


    /// <summary>
    /// updateUI runs first on whatever results are already cached, so the panel shows at once;
    /// requestData then redraws it when fresh data arrives. The fetch is skipped while an
    /// NtShopCrystalBuy instance exists.
    /// </summary>
    private void Start () {
        instance = this;
        initEventListener();
        updateUI();

        if (NtShopCrystalBuy.GetInstance() == null)
        {
            requestData();
        }

        bool isBattle = UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle);
        // The second argument is false only while the battle scene is current.
        UIManager.GetInstance().AttachAtlas(gameObject, !isBattle);

        texList.Add(Toolbox.ResourcesManager.GetAssetTypePath(textureName, Cute.ResourcesManager.AssetLoadPathType.NtActivity));
        Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(texList, () =>
        {
            // The path is built again with the extra true flag to fetch the object that the group
            // load made available.
            texMonthCardTip.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(textureName, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true), true) as Texture;
        });
    }

    private void OnDestroy()
    {
        instance = null;
        Toolbox.ResourcesManager.RemoveAssetGroup(texList);
        removeEventListener();
    }

    private void initEventListener()
    {
        UIEventListener.Get(btnBuyMonthCard).onClick = buyMonthCard;
        UIEventListener.Get(btnGetMonthCard).onClick = getMonthCard;
        // The pay listener sits on the SDK manager, which outlives this panel, so
        // removeEventListener in OnDestroy must undo it; the button handlers live on this panel's
        // own objects.
        EventDelegate.Add(UnisdkMgr.GetInstance().paySuccessListener, PaySuccess);

        UIEventListener.Get(btnMonthCardTip).onClick = (go) => 
        {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(SystemText.Get("Nt_Url_028"));
        };
    }

    private void removeEventListener()
    {
        EventDelegate.Remove(UnisdkMgr.GetInstance().paySuccessListener, PaySuccess);
    }

    /// <summary>
    /// Each step starts only inside the previous one's callback: card info, then purchase details,
    /// then the product query, then the menu tab and this panel are redrawn. Result codes are not
    /// checked, so the redraw runs even if a request fails.
    /// </summary>
    private void requestData()
    {
        StartCoroutine(Toolbox.NetworkManager.Connect(new MonthCardInfoTask(), (resultCode) =>
        {               
            StartCoroutine(Toolbox.NetworkManager.Connect(new PurchaseRewardTask(), (_) =>
            {
                UnisdkMgr.GetInstance().QueryProduct(() =>
                {
                    MyPageMenu.Instance.UpdateMonthCardTab();
                    updateUI();
                });
            }, isLockNetworkState: false));
        }, isLockNetworkState: false));
    }
    
    public void updateUI()
    {
        txtMonthCardTip.text = SystemText.Get("Nt_Shop_083");

        //新商品标记
        SignAppearInfo appearSign = SignAppearManager.GetInstance().GetShowSign("100020302_Get");
        if (appearSign != null)
        {
            appearSign.SignObj = Label_Mark;
            SignAppearManager.GetInstance().RegisterSign(appearSign);

            Label_Mark.SetActive(true);
            UISprite sign = Label_Mark.GetComponent<UISprite>();
            sign.spriteName = appearSign.SignName;
            sign.MakePixelPerfect();
        }
        else
        {
            Label_Mark.SetActive(false);
        }

        // With no card info, buy, claim and tip buttons are hidden, the card icon shows and the
        // tip is cleared.
        if (MonthCardInfoTask.monthCardInfo != null)
        {
            btnBuyMonthCard.SetActive(true);
            btnGetMonthCard.SetActive(true);

            var info = MonthCardInfoTask.monthCardInfo;
            var left_days = info.left_days;
            // A non-negative left_days shows the days remaining. A negative value instead builds
            // an offer description: e.g. gift_crystal 300, gift_ether 0, reward_days 30, gold 100
            // and ether 50 per day give the intro text, "300" plus the crystal word, a new line,
            // the daily-reward text with "30", then "100" plus the gold word, "，", and "50" plus
            // the ether word.
            if (left_days >= 0)
            {
                txtTip.text = SystemText.Get("Nt_Shop_034", "[F9C63D]" + left_days);
            }
            else
            {
                var gift_crystal = info.gift_crystal;
                var gift_ether = info.gift_ether;
                var reward_days = info.reward_days;
                var per_day_gold = info.gold_per_day;
                var per_day_eth = info.ether_per_day;
                var tip = SystemText.Get("Nt_Shop_035") + "[F9C63D]";
                if (gift_crystal > 0)
                {
                    tip += gift_crystal + SystemText.Get("Common_0201");
                }
                if (gift_ether > 0)
                {
                    tip += gift_ether + SystemText.Get("Common_0205") + "，";
                }

                tip += "\n[-]" + SystemText.Get("Nt_Shop_038", ("[F9C63D]" + reward_days));
                if(per_day_gold > 0)
                {
                    tip += per_day_gold + SystemText.Get("Common_0115");
                    // The comma is added only when both gold and ether follow.
                    if (per_day_eth > 0)
                    {
                        tip += "，";
                    }
                }
                if (per_day_eth > 0)
                {
                    tip += per_day_eth + SystemText.Get("Common_0205");
                }

                if(info.glow_chip_per_day > 0)
                {
                    tip += info.glow_chip_per_day + SystemText.Get("Nt_Item_101");
                }

                txtTip.text = tip;
            }

            var UIButtonGet = btnGetMonthCard.GetComponent<UIButton>();
            // Once claimed, the button is disabled; its label then depends on whether the card is
            // still active.
            if (info.recieved)
            {
                UIButtonGet.SetState(UIButtonColor.State.Disabled, true);
                UIButtonGet.isEnabled = false;
                if (left_days >= 0)
                {
                    txtGetMonthCard.text = SystemText.Get("Mail_0021");
                }
                else
                {
                    txtGetMonthCard.text = SystemText.Get("Dia_Gift_001_Button");
                }
            }
            else
            {
                UIButtonGet.SetState(UIButtonColor.State.Normal, true);
                UIButtonGet.isEnabled = true;
                txtGetMonthCard.text = SystemText.Get("Dia_Gift_001_Button");
            }

            //判断购买月卡时是否获得通行证
            if (PurchaseRewardTask.DetailData != null && PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(MonthCardInfoTask.monthCardInfo.goods_id))
            {
                PurchaseRewardTask.PurchaseDetail.goods_info goodsInfo = PurchaseRewardTask.DetailData.goodsInfoDic[MonthCardInfoTask.monthCardInfo.goods_id];
                var rewardInfo = goodsInfo.reward;
                // A negative times_limit counts as unlimited; otherwise the tip button shows only
                // while purchases remain, e.g. limit 1 with 1 already bought gives 0 and shows the
                // card icon instead.
                int remainLimit = goodsInfo.times_limit - goodsInfo.current_times;
                if (rewardInfo.Count > 0 && (remainLimit > 0 || goodsInfo.times_limit < 0))
                {
                    btnMonthCardTip.SetActive(true);
                    icon_card.SetActive(false);
                }
                else
                {
                    btnMonthCardTip.SetActive(false);
                    icon_card.SetActive(true);
                }
            }
            else
            {
                btnMonthCardTip.SetActive(false);
                icon_card.SetActive(true);
            }
        }
        else
        {
            btnBuyMonthCard.SetActive(false);
            btnGetMonthCard.SetActive(false);
            btnMonthCardTip.SetActive(false);
            icon_card.SetActive(true);
            txtTip.text = "";
        }

    }

    /// <summary>
    /// On iPhone with auth type 2, a dialog holding a copy of PrefabBind appears first and only its
    /// first button goes on to startBuy; everywhere else startBuy runs directly.
    /// </summary>
    void buyMonthCard(GameObject btn)
    {
        //购买前弹窗提示
        if (Application.platform == RuntimePlatform.IPhonePlayer && BrivoRix.Unity3d.SdkU3d.getAuthType() == 2)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            GameObject obj = UnityEngine.Object.Instantiate(PrefabBind);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(SystemText.Get("Nt_Shop_040"));
            dialog.SetObj(obj);
            dialog.AddButton(DialogBase.ButtonType.Blue, true, SystemText.Get("Nt_Shop_039"));
            dialog.AddButton(DialogBase.ButtonType.Gray, true, SystemText.Get("Common_0053"));
            dialog.SetPanelDepth(4000);
            dialog.onPushButton1 = () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                startBuy();
            };
        }
        else
        {
            startBuy();
        }
    }

    /// <summary>
    /// Reads monthCardInfo without a null check; the buy button that leads here is active only when
    /// updateUI saw non-null card info.
    /// </summary>
    void startBuy()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        var product = BrivoRix.Unity3d.NtOrderInfo.getProduct(MonthCardInfoTask.monthCardInfo.goods_id);
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetTitleLabel(SystemText.Get("Dia_BuyCrystal_004_Title"));
        dialog.SetText(SystemText.Get("Shop_0017", product.name), false);

        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetButtonText(SystemText.Get("Dia_BuyCrystal_004_Button"));

        dialog.onPushButton1 = () =>
        {
            StartPayment();
        };
        dialog.SetPanelDepth(4000);
    }

    /// <summary>
    /// A real payment returns right after handing the product id to the SDK; its result comes back
    /// through paySuccessListener to PaySuccess. Otherwise a dummy payment task is sent with the
    /// crystal count from the purchase details, or 0 when the product has no entry there.
    /// </summary>
    private void StartPayment() {
        var product = BrivoRix.Unity3d.NtOrderInfo.getProduct(MonthCardInfoTask.monthCardInfo.goods_id);
        if(UnisdkMgr.GetInstance().IsRealPay)
        {
            UnisdkMgr.GetInstance().Pay(product.id);
            return;
        }

        //假支付逻辑
        UnisdkMgr.GetInstance().Log("发起假支付...");
        PaymentDummyTask task = new PaymentDummyTask();
        var crystal_num = 0;
        if(PurchaseRewardTask.DetailData != null && PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id))
        {
            crystal_num = PurchaseRewardTask.DetailData.goodsInfoDic[product.id].crystal_num;
        }

        task.SetParameter(crystal_num);

        StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) =>
        {
            // The result dialog opens whatever resultCode is returned.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetTitleLabel(SystemText.Get("Dia_BuyCrystal_004_Button"));
            var boughtProduct = BrivoRix.Unity3d.NtOrderInfo.getProduct(product.id);
            var dialogText = SystemText.Get("Nt_Shop_018", boughtProduct.name, boughtProduct.name);
            dialog.SetText(dialogText, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(4000);
        }, isLockNetworkState: false));
    }

    /// <summary>
    /// Returns silently when there is no card info or the reward is already claimed. Default error
    /// popups are switched off so failures reach OnErrorRecieve, and success refetches to redraw.
    /// </summary>
    void getMonthCard(GameObject btn)
    {
        var monthCardInfo = MonthCardInfoTask.monthCardInfo;
        if(monthCardInfo == null)
        {
            return;
        }

        if (monthCardInfo.recieved)
        {
            return;
        }

        var task = new MonthCardRecieveTask();
        task.SkipAllCuteResultCodeCheckErrorPopup();
        StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) =>
        {
            requestData();
        }, cuteErrFunc: OnErrorRecieve, isLockNetworkState: false));
    }

    /// <summary>
    /// Two result codes map to their own texts; any other code leaves the dialog text empty. The
    /// refetch always runs so the panel matches the server after a failed claim.
    /// </summary>
    void OnErrorRecieve(int resultCode) 
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetTitleLabel(SystemText.Get("Error_0001"));

        var str = "";

        switch (resultCode)
        {
            case 98101:
                str = SystemText.Get("Nt_Shop_048");
                break;
            case 98102:
                str = SystemText.Get("Nt_Shop_049");
                break;
        }

        dialog.SetText(str, false);
        dialog.SetPanelDepth(4000);

        requestData();
    }

    void PaySuccess()
    {
        // Same guard as in Start: no refetch while an NtShopCrystalBuy instance exists.
        if (NtShopCrystalBuy.GetInstance() == null)
        {
            requestData();
        }
    }
}
