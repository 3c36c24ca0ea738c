/*
 * Runs PC in-app purchases from one lazily created component that persists across scenes.
 * initialize clears every event subscriber, empties the per-product dictionaries and requests the
 * item list, which raises ProductListSucceeded or ProductListFailed. purchaceStart sends a start
 * request and handles result code 329 through an optional alert dialog. On success it passes
 * through a refund warning to the purchase confirmation UI. purchaceFinish sends the finish
 * request and reports the outcome to PaymentUI and ConsumePurchaseSucceeded, while a frame timer
 * started by callers shows a timeout dialog after 30 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Cute.Toolbox;

public class PaymentPC: PaymentBase
{
    /// <summary>
    /// Catalog data keyed by product id. initialize recreates these empty, and the purchase methods
    /// look up ProductPriceList, ProductNameList and ProductIsSpecialShop by the id passed in.
    /// </summary>
    public List<string> ProductIdList;
    public List<string> IdList;
    public Dictionary<string, string> ProductPriceList;
    public Dictionary<string, string> FormatProductPriceList;
    public Dictionary<string, string> ProductNameList;
    public Dictionary<string, string> ProductTextList;
    public Dictionary<string, string> ProductPurchaseLimitList;
    public Dictionary<string, string> ProductPurchaseNumberList;
    public Dictionary<string, string> ProductCsvIdList;
    public Dictionary<string, string> ProductImageNameList;
    public Dictionary<string, bool> ProductIsSpecialShop;
    public Dictionary<string, int> ProductCurrentPurchaseCount;
    public Dictionary<string, int> ProductPurchaseLimitCount;
    public Dictionary<string, string> ProductEndTime;
    /// <summary>
    /// Set to the product id on every purchaceStart call.
    /// </summary>
    public string selectedStoreProductId;

    /// <summary>
    /// 購入用UI
    /// </summary>
    public PaymentUI paymentUI { get; private set; }

    /// <summary>
    /// 購入リストの取得成功時処理
    /// </summary>
    public event Action ProductListSucceeded;
    /// <summary>
    /// 購入リストの取得失敗時処理
    /// </summary>
    public event Action ProductListFailed;
    /// <summary>
    /// 購入確認APIの失敗時処理
    /// </summary>
    public event Action<string> FinishFailureEvent;
    /// <summary>
    /// 購入確認APIの成功時処理
    /// </summary>
    public event Action<Cute.NetworkTask.ResultCode> purchaseFinishSuccessEvent;
    /// <summary>
    /// 購入確認APIのHTTPエラー時処理
    /// </summary>
    public event Action<Cute.NetworkTask.ResultCode> purchaseFinishHttpErrorEvent;
    /// <summary>
    /// 購入確認APIのResultCodeError時処理
    /// </summary>
    public event Action<int> purchaseFinishResultCodeErrorEvent;
    /// <summary>
    /// 購入再試行時に発生するイベント
    /// </summary>
    public event Action purchaseRetryResultEvent;
    /// <summary>
    /// 消費型の購入の成功時処理
    /// </summary>
    public event Action ConsumePurchaseSucceeded;

    // Use this for initialization
    void Awake()
    {
        // Runs when GetInstance adds the component, so paymentUI exists before any purchase method
        // uses it; the null check keeps an existing UI.
        if (paymentUI == null)
        {
            paymentUI = new PaymentUI();
        }
    }

    void Update()
    {
        // The timeout check runs once per frame, and only between StartTimeCount and
        // StopTimeCount.
        if (isCountTime)
            checkTimeOut();
    }

    static PaymentPC instance = null;

    /// <summary>
    /// Creates the single component on the first call, on a GameObject kept alive across scene
    /// loads; later calls return that same instance.
    /// </summary>
    public static PaymentPC GetInstance()
    {
        if (instance == null)
        {
            var gameObject = new GameObject("PaymentPC");
            GameObject.DontDestroyOnLoad(gameObject);
            instance = gameObject.AddComponent<PaymentPC>();
        }
        return instance;
    }

    /// <summary>
    /// Handles failure of the item list request by logging the code; it raises no event.
    /// </summary>
    void OnItemListFailure(Cute.NetworkTask.ResultCode code)
    {
        Debug.LogError("OnItemListFailure" + code.ToString());
        Debug.LogError("プロダクトIDリストリクエストが失敗しました。やり直してください。");
    }

    /// <summary>
    /// Result-code errors from the item list request are the path that raises ProductListFailed.
    /// </summary>
    void OnItemListResultCodeError(int code)
    {
        Debug.LogError("OnItemListResultCodeError" + code.ToString());
        if (ProductListFailed != null)
        {
            ProductListFailed();
        }
    }

    void OnFinishResultCodeError(int resultCode)
    {
        Debug.LogError("OnFinishResultCodeError" + resultCode.ToString());
        Debug.LogError("チェック不正です。");
        if (purchaseFinishResultCodeErrorEvent != null)
        {
            purchaseFinishResultCodeErrorEvent(resultCode);
        }
    }
        

    /// <summary>
    /// A call from the alert path passes isFromAlert true and keeps IsAlertAgree as it was set; any
    /// other call resets it to false before the request is built.
    /// </summary>
    public override void purchaceStart(string ProductId, bool isFromAlert = false)
    {
        if (!isFromAlert)
            IsAlertAgree = false;

        // MEMO ここで購入フローに移行する前のアラート表示の有無判定
        bool isAlertOn = (Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.PURCHASE_ALERT));
        // The request carries the agreement flag and the purchase alert preference. The task's own
        // result-code popups are skipped, so the error callback below decides what to show.
        var task = new Cute.PaymentPCStartTask();
        task.SetParameter(ProductId, IsAlertAgree, isAlertOn);
        task.SkipAllCuteResultCodeCheckErrorPopup();

        StartCoroutine(
            NetworkManager.Connect(
                task,
                (code) =>
                {
                    // 課金通信成功
                    PurchasePC(ProductId, task); },
                (code) =>
                {
                    // 課金通信失敗
                },
                (code) =>
                {
                    // 課金時のエラーポップアップ
                    if (code == 329)
                    {
                        // For code 329 with the alert preference on, a dialog's button restarts
                        // the purchase through CallPaymentStartFromAlert; with the preference off
                        // the restart happens at once. The return skips the generic popup.
                        if (isAlertOn)
                        {
                            var systemText = Wizard.Data.SystemText;
                            var dialInfo = UIManager.GetInstance().CreateDialogClose(false);
                            dialInfo.SetSize(DialogBase.Size.S);
                            dialInfo.SetTitleLabel(systemText.Get("ErrorHeader_0329"));
                            // 「商品が利用不可能な状態です。」
                            dialInfo.SetText(systemText.Get("Error_0329"), false);
                            dialInfo.SetButtonText(systemText.Get("Shop_0082"), null, null, null);           // '決定'
                            dialInfo.SetFadeButtonEnabled(false);
                            dialInfo.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                            dialInfo.SetPanelDepth(6000);
                            dialInfo.SetPanelSortingOrder(2);

                            //ボタンのコールバック設定
                            dialInfo.SetButtonDelegate(new EventDelegate(() =>
                            {
                                CallPaymentStartFromAlert(ProductId);
                            })
                                                        , null, null);

                        }
                        else
                        {
                            CallPaymentStartFromAlert(ProductId);
                        }
                        return;
                    }
                    Cute.Toolbox.NetworkManager.NetworkUI.OpenCloseOnlyErrorPopUp(code);
                },
                true,
                false,
                true,
                true
                )
        );

        // Recorded on every call, whatever the outcome of the request.
        selectedStoreProductId = ProductId;
    }

    /// <summary>
    /// Runs after a successful start request. The refund warning dialog for the task's
    /// NeedRefundWarningType comes first, and its callback opens the purchase confirmation.
    /// </summary>
    void PurchasePC(string ProductId, Cute.PaymentPCStartTask task)
    {
        Wizard.RefundWarningDialog.Start(task.NeedRefundWarningType,
            () =>
            {
                // ProductPriceList must hold an integer string for the id: "500" gives 500, while
                // a missing id or non-numeric text throws here. The platform must be a
                // Cute.PCPlatformDMM for CanUseDMMPoint to be read.
                var temp = Convert.ToInt32(ProductPriceList[ProductId]);
                paymentUI.PurchaseConfirm(ProductId, "", temp, (task.getPCPlatform() as Cute.PCPlatformDMM).CanUseDMMPoint);
            }
        );    
    }

	public void purchaceFinish(string ProductId)
    {
        // Sends the finish request with only the product id and skips the task's timeout popup.
        var task = new Cute.PaymentPCFinishTask();
        task.SetParameter(ProductId, "", "");
        task.SkipCuteTimeOutPopup();

        StartCoroutine(
            NetworkManager.Connect(
                task,
                /* success */
                (resultCode) =>
                {
                    string temp = "";
                    // A product missing from ProductNameList leaves temp null instead of throwing,
                    // but ProductIsSpecialShop is indexed directly and must contain the id.
                    ProductNameList.TryGetValue(ProductId, out temp);
                    // Special-shop products skip the finished dialog, yet ConsumePurchaseSucceeded
                    // is raised for every successful finish.
                    if (!ProductIsSpecialShop[ProductId])
                    {
                        paymentUI.PurchaseFinished(temp, /*productNum*/ 0, /*autoRecoverPoint*/ 0);
                    }
                    if (ConsumePurchaseSucceeded != null)
                    {
                        ConsumePurchaseSucceeded();
                    }
                },
                /* failure */
                (resultCode) =>
                {
                    // On failure, the PC purchase-failed UI is shown with the code; no error
                    // callback is passed.
                    paymentUI.PurchaseFailedPC(resultCode);
                },
                /* error */
                null,
                true,
                false,
                true,
                true
             )
        );
    }
        
    // 初期化
    public void initialize()
    {
        // 一度、解放する
        ProductListSucceeded = null;
        // Every subscriber is dropped here, so callers must subscribe to these events after
        // calling initialize; handlers added earlier never fire.
        ProductListFailed = null;
        FinishFailureEvent = null;
        purchaseFinishSuccessEvent = null;
        purchaseFinishHttpErrorEvent = null;
        purchaseFinishResultCodeErrorEvent = null;
        purchaseRetryResultEvent = null;
        ConsumePurchaseSucceeded = null;

        // All catalog collections are recreated empty, discarding any data from an earlier list.
        ProductIdList = new List<string>();
        IdList = new List<string>();
        ProductNameList = new Dictionary<string, string>();
        ProductPriceList = new Dictionary<string, string>();
        FormatProductPriceList = new Dictionary<string, string>();
        ProductTextList = new Dictionary<string, string>();
        ProductPurchaseLimitList = new Dictionary<string, string>();
        ProductPurchaseNumberList = new Dictionary<string, string>();
        ProductCsvIdList = new Dictionary<string, string>();
        ProductImageNameList = new Dictionary<string, string>();
        ProductIsSpecialShop = new Dictionary<string, bool>();
        ProductCrystalNumberList = new Dictionary<string, int>();
        ProductCurrentPurchaseCount = new Dictionary<string, int>();
        ProductPurchaseLimitCount = new Dictionary<string, int>();
        ProductEndTime = new Dictionary<string, string>();

        // The item list request runs next. Success raises ProductListSucceeded, and failures go to
        // the two handlers above.
        var task = new Cute.PaymentPCItemListTask();

        StartCoroutine(
            NetworkManager.Connect(
                task,
                (code) => // success
                {
                    if (ProductListSucceeded != null)
                    {
                        ProductListSucceeded();
                    }
                },
                OnItemListFailure,
                OnItemListResultCodeError,
                true, false, true, true
            )
        );
    }

    /// <summary>
    /// Drops every event subscriber, as initialize does, then calls Payment.finalize.
    /// </summary>
    public void finalize()
    {
        // イベントの初期化
        ProductListSucceeded = null;
        ProductListFailed = null;
        FinishFailureEvent = null;
        purchaseFinishSuccessEvent = null;
        purchaseFinishHttpErrorEvent = null;
        purchaseFinishResultCodeErrorEvent = null;
        purchaseRetryResultEvent = null;
        ConsumePurchaseSucceeded = null;

        Payment.finalize();
    }


    /// <summary>
    /// 値を受け取るまでタイムカウントする。
    /// 30秒以上経った場合は失敗処理に進む。
    /// </summary>
    bool isCountTime = false;
    /// <summary>
    /// Seconds accumulated from Time.deltaTime while isCountTime is true.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// 時間カウント
    /// </summary>
    public void StartTimeCount()
    {
        timer = 0;
        isCountTime = true;
    }
    public void StopTimeCount()
    {
        // Stopping keeps the accumulated timer; the next StartTimeCount sets it back to zero.
        isCountTime = false;
    }
    /// <summary>
    /// The timer uses scaled frame time. StartTimeCount resets it, so each count runs a full
    /// 30 s.
    /// </summary>
    void checkTimeOut()
    {
        timer += Time.deltaTime;
        // At 60 frames per second, about 1800 frames of roughly 0.0167 s each reach 30 s.
        if (timer >= 30)
        {
            // The timer restarts but isCountTime stays true, so the loading stop and timeout
            // dialog repeat every 30 s until StopTimeCount is called.
            timer = 0;
            paymentUI.StopLoading();
            paymentUI.PurchaseTimeOut("", "", DialogBase.Size.M);
        }
    }

    //---------------------------------------------------------
    // 消費型処理
    //---------------------------------------------------------
    public Dictionary<string, int> ProductCrystalNumberList;
}
