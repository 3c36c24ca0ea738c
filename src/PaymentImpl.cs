using System;
using System.Collections.Generic;
using UnityEngine;

public class PaymentImpl : PaymentBase, IPaymentCallback
{
	public PaymentUI paymentUI { get; private set; }

	public enum PaymentOriginalScreen
	{
		SHOP_PLUS,
		MYPAGE,
		NONE,
	}
	public PaymentOriginalScreen PaymentFromScreen = PaymentOriginalScreen.NONE;

	private void Awake()
	{
		if (paymentUI == null)
		{
			paymentUI = new PaymentUI();
		}
	}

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
	public List<PaymentPurchase> lastSucceededPurchases = new List<PaymentPurchase>();
	public Dictionary<string, int> ProductCrystalNumberList = new Dictionary<string, int>();

	public List<PaymentSkuInfo> skuInfos = null;

	public event System.Action ProductListSucceeded;
	public event System.Action ProductListFailed;
	public event System.Action<string> FinishFailureEvent;
	public event System.Action<Cute.NetworkTask.ResultCode> purchaseFinishSuccessEvent;
	public event System.Action<Cute.NetworkTask.ResultCode> purchaseFinishHttpErrorEvent;
	public event System.Action<int> purchaseFinishResultCodeErrorEvent;
	public event System.Action purchaseRetryResultEvent;

	public event System.Action ConsumePurchaseSucceeded;

	public string StoreProductCountryCode { get; private set; }
	public string StoreProductCurrencyCode { get; private set; }
	public string selectedStoreProductId = null;

	public int resumePurchaseTransactionCount = 0;
	public bool inProcessingResumePurchaseTransaction = false;
	public bool inProcessingPurchaseTransaction = false;
	public bool isPaymentListErrorDialogOpen = false;

	private bool _receivePaymentSuccess = false;
	private bool _receivePaymentCancel = false;

	private static PaymentImpl instance;

	void Update()
	{
		if(isCountTime)
		{
			checkTimeOut();
		}
	}

	/// <summary>
	/// Created lazily on a DontDestroyOnLoad object, so one instance survives scene loads.
	/// </summary>
	public static PaymentImpl GetInstance()
	{
		if (instance == null)
		{
			var go = new GameObject("PaymentImpl");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<PaymentImpl>();
		}
		return instance;
	}

	private void OnItemListFailure(Cute.NetworkTask.ResultCode code)
	{
		Debug.LogError("OnItemListFailure" + code.ToString());

		Debug.LogError("プロダクトIDリストリクエストが失敗しました。やり直してください。");
	}

	private void OnItemListResultCodeError(int code)
	{
		Debug.LogError("OnItemListResultCodeError" + code.ToString());

		Cute.EventExtension.Call(ProductListFailed);
	}

	// 購入処理で完了時Consumeを消したためここで処理
	private void OnFinishSuccess(Cute.NetworkTask.ResultCode code)
	{
		// Sends every product id from the successful purchases, but only the first purchase's
		// order id, or an empty one if there is none.
		string[] keys = new string[lastSucceededPurchases.Count];
		for (int i = 0; i < lastSucceededPurchases.Count; i++)
		{
			keys[i] = lastSucceededPurchases[i].getProductId();
		}
		Payment.consumePurchase(keys, (lastSucceededPurchases.Count > 0) ? lastSucceededPurchases[0].getOrderId() : "");
	}

	private void OnFinishFailure(Cute.NetworkTask.ResultCode code)
	{
        // 購入失敗時Consumeを消したためここでローディング解除
        paymentUI.StopLoading();

        Debug.LogError("OnFinishFailure:" + code.ToString());

		if(purchaseFinishHttpErrorEvent != null)
		{
			purchaseFinishHttpErrorEvent(code);
		}

		inProcessingPurchaseTransaction = false;
	}

	private void OnFinishResultCodeError(int resultCode)
	{
		// 購入失敗時Consumeを消したためここでローディング解除
		paymentUI.StopLoading();

		Debug.LogError("OnFinishResultCodeError" + resultCode.ToString());

		Debug.LogError("チェック不正です。");

		if(purchaseFinishResultCodeErrorEvent != null)
		{
			purchaseFinishResultCodeErrorEvent(resultCode);
		}

		inProcessingPurchaseTransaction = false;
	}

	public void OnPaymentCancelByRefundWarningDialog()
	{
		inProcessingPurchaseTransaction = false;
	}

	private bool isCountTime = false;
	private bool isCountTimeForProductListInit = false;
	private float timer = 0;
	public void StartTimeCount(bool forProductListInit = false)
	{
		isCountTime = true;
		isCountTimeForProductListInit = forProductListInit;
	}
	public void StopTimeCount()
	{
		isCountTime = false;
		timer = 0;
	}
	/// <summary>
	/// Called each frame while counting; after 30 seconds of accumulated delta time the loading
	/// indicator closes and a timeout is shown. A product-list timeout shows UI only when opened
	/// from SHOP_PLUS.
	/// </summary>
	private void checkTimeOut()
	{
		timer += Time.deltaTime;
		if(timer >= 30)
		{
			timer = 0;
			paymentUI.StopLoading();

			if (isCountTimeForProductListInit)
			{
				if(PaymentFromScreen == PaymentOriginalScreen.SHOP_PLUS)
				{
					paymentUI.ProductListInitTimeOut();
				}
			}
			else
			{
				paymentUI.PurchaseTimeOut();
			}
		}
	}

	public void evInitializeSucceeded()
	{
		paymentUI.StopLoading();
		Payment.getProductList(ProductIdList.ToArray());
	}

	public void evInitializeFailed(string error)
	{
		paymentUI.StopLoading();

		Cute.PaymentSendLogTask task = new Cute.PaymentSendLogTask();
		task.SetParameter("evInitializeFailed", error);
		// ログ送信のみ非同期にする。エラー処理は後続のエラーで行われるのでこのタイミングで行わない。
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
		{
			Cute.EventExtension.Call(ProductListFailed);
		}, null, null, true, false, true));
	}

	public void evPurchaseSucceeded(PaymentPurchase purchase)
	{
		// Store callbacks that arrive during battle are dropped, leaving the loading indicator and
		// the flags untouched.
		if(BattleManagerBase.GetIns() != null)
		{
			return;
		}

		paymentUI.StopLoading();

		_receivePaymentSuccess = true;
		lastSucceededPurchases.Add(purchase);
		selectedStoreProductId = purchase.getProductId();
	}


	public void evPurchaseFailed(string error)
	{
		if (BattleManagerBase.GetIns() != null)
		{
			return;
		}

		paymentUI.StopLoading();
		string msg = paymentUI.GetText("Shop_0072");

		// すでに購入済みの場合に二重で購入リクエスト飛ばないによう厳密に制限する
		if (_receivePaymentCancel)
		{
			return;
		}
		_receivePaymentCancel = true;

		// キャンセルといった類を通知
		Cute.PaymentCancelTask task = new Cute.PaymentCancelTask();
		task.SetParameter(getSkuInfo(PaymentImpl.GetInstance().selectedStoreProductId), error);
		// ログ送信のみ非同期にする。エラー処理は後続のエラーで行われるのでこのタイミングで行わない。
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
		{
			// The failure UI is skipped if a success arrived while the cancel report was in
			// flight.
			if (!_receivePaymentSuccess)
			{			
				if (FinishFailureEvent != null)
				{
					FinishFailureEvent(msg);
				}
				else
				{
					paymentUI.PurchaseFailed(); //何かしらのエラー
				}

			}

		}, (code) =>
		{
		}, (code) =>
		{
			Debug.LogError("OnPurchaseFailedCancelTaskResultCodeError" + code.ToString());
		}, true, false, true));
		
		// This flag clears right away, before the asynchronous cancel report finishes.
		inProcessingPurchaseTransaction = false;
	}

	public void evPurchaseCancelled(string error)
	{
		paymentUI.StopLoading();
		string msg = paymentUI.GetText("Shop_0073");

		Cute.PaymentCancelTask task = new Cute.PaymentCancelTask();
		task.SetParameter(getSkuInfo(PaymentImpl.GetInstance().selectedStoreProductId), error);
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
		{
			if (FinishFailureEvent != null)
			{
				FinishFailureEvent(msg);
			}
			else
			{
				paymentUI.PurchaseCancelled();//キャンセルポップな表示
			}

		}, (code) =>
		{
		}
		, (code) =>
		{
			Debug.LogError("OnCancelResultCodeError" + code.ToString());
		}, true, false, true));
		
		inProcessingPurchaseTransaction = false;
	}

	public void evGetProductListSucceeded(List<PaymentSkuInfo> infos)
	{
		skuInfos = infos;
		string log = "アイテムリストを取得しました" + System.Environment.NewLine;
		// Both price tables are rebuilt from the store list; a duplicate productId in infos would
		// make Add throw.
		ProductPriceList.Clear();
		FormatProductPriceList.Clear();
		for(int i = 0, count = infos.Count; i < count; i++)
		{
			ProductPriceList.Add(infos[i].productId, infos[i].price);
			FormatProductPriceList.Add(infos[i].productId, infos[i].formattedPrice);
			// Both codes take the currency code of the last entry, and that value is also saved as
			// the region code.
			StoreProductCountryCode = infos[i].currencyCode;
			StoreProductCurrencyCode = infos[i].currencyCode;
			if (!string.IsNullOrEmpty(StoreProductCountryCode))
			{
				Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.CURRENT_REGION_CODE, StoreProductCountryCode);
			}
			log += " " + infos[i].title + " : " + infos[i].formattedPrice +  System.Environment.NewLine;
		}

		// During a resumed transaction the loading indicator stays open until the consume step
		// closes it.
		if(!inProcessingResumePurchaseTransaction)
		{
			paymentUI.StopLoading();
		}
	}

	public void evGetProductListFailed(string error)
	{
		paymentUI.StopLoading();

		Cute.PaymentSendLogTask task = new Cute.PaymentSendLogTask();
		task.SetParameter("evGetProductListFailed", error);
		// ログ送信のみ非同期にする。エラー処理は後続のエラーで行われるのでこのタイミングで行わない。
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
		{
			Cute.EventExtension.Call(ProductListFailed);
		}, null, null, true, false, true));
		inProcessingPurchaseTransaction = false;
	}

	public void evConsumePurchaseSucceeded(PaymentPurchase purchase)
	{
        // Android版ローディングはここで閉じる
        paymentUI.StopLoading();

		// The count never goes below zero; unlike the iOS path, this does not clear
		// inProcessingResumePurchaseTransaction.
		if (resumePurchaseTransactionCount > 0)
		{
			resumePurchaseTransactionCount--;
		}
		lastSucceededPurchases.Clear();
		Cute.EventExtension.Call(ConsumePurchaseSucceeded);
		inProcessingPurchaseTransaction = false;
	}

	public void evConsumePurchaseFailed(string error)
	{
        // Android版ローディングはここで閉じる
        paymentUI.StopLoading();

		Cute.PaymentSendLogTask task = new Cute.PaymentSendLogTask();
		task.SetParameter("evConsumePurchaseFailed", error);
		// ログ送信のみ非同期にする。エラー処理は後続のエラーで行われるので
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, null, null, null, true, false, true));
		inProcessingPurchaseTransaction = false;
	}

	public void evConsumePurchaseSucceedediOS()
	{
        // iOS版ローディングはここで閉じる
        paymentUI.StopLoading();

		if (resumePurchaseTransactionCount > 0)
		{
			resumePurchaseTransactionCount--;
			inProcessingResumePurchaseTransaction = false;
		}		
		lastSucceededPurchases.Clear();
		Cute.EventExtension.Call(ConsumePurchaseSucceeded);
		inProcessingPurchaseTransaction = false;		
	}

	public bool isGoogleReward(string productId)
	{
		// Products whose id ends in ".rew" count as rewards.
		return productId.EndsWith(".rew");
	}

	public PaymentSkuInfo getSkuInfo(PaymentPurchase purchase)
	{
		// skuInfos stays null until the product list arrives, so calling this earlier throws; it
		// returns null when no product matches.
		return skuInfos.Find(x => x.productId == purchase.getProductId());
	}

	public PaymentSkuInfo getSkuInfo(string productId)
	{
		return skuInfos.Find(x => x.productId == productId);
	}

	public void TryToShowBuyResultPopUp(int amount, int sum)
	{
		if(purchaseFinishSuccessEvent != null)
		{
			purchaseFinishSuccessEvent(Cute.NetworkTask.ResultCode.Success);
			return;
		}

		string itemName = "";
		// If the id is missing, TryGetValue sets itemName to null. A null selectedStoreProductId
		// makes the lookup throw.
		ProductNameList.TryGetValue(selectedStoreProductId, out itemName);
		paymentUI.PurchaseFinished(itemName, amount, sum);
	}

	public void TryToShowBuyResultPopUpSecond()
	{
		string itemName = "";
		ProductNameList.TryGetValue(selectedStoreProductId, out itemName);
		paymentUI.PurchaseFinished(itemName);

		if(purchaseRetryResultEvent != null)
		{
			purchaseRetryResultEvent();
		}
	}

    // purchaceStart
    // 概要：ユーザが課金ダイアログでPurchase承認を押した際に呼ぶ処理
    // 引数：購入するアイテムのProductID
    public override void purchaceStart(string storeProductId, bool isFromAlert = false)
	{
		// Only one purchase may run at once; later calls return without doing anything until a
		// callback clears the flag.
		if (inProcessingPurchaseTransaction == true)
		{
			return;
		}

		inProcessingPurchaseTransaction = true;

		_receivePaymentSuccess = false;
		_receivePaymentCancel = false;

		// 課金開始
		bool isAlertOn = Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.PURCHASE_ALERT);
		// Agreement carries over only when the call comes from the alert path; a direct call
		// resets it.
		if (!isFromAlert)
		{
			IsAlertAgree = false;
		}

		Cute.PaymentStartTask task = new Cute.PaymentStartTask();
		task.SetParameter(getSkuInfo(storeProductId), IsAlertAgree, isAlertOn);

		// Cuteの既存処理のエラー表示を抑止
		task.SkipAllCuteResultCodeCheckErrorPopup();

		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code =>
		{
			Payment.purchaseProduct(storeProductId, task.NeedRefundWarningType);
		}, (code) =>
		{
			inProcessingPurchaseTransaction = false;
		}
		, (code) =>
		{
			inProcessingPurchaseTransaction = false;
			// セール開催時間外のためエラーポップアップを出す
			if (code == 329)
			{
				if (isAlertOn)
				{
					var systemText = Wizard.Data.SystemText;
					var dialog = UIManager.GetInstance().CreateDialogClose();
					dialog.SetSize(DialogBase.Size.S);
					dialog.SetTitleLabel(systemText.Get("ErrorHeader_0329"));
					dialog.SetText(systemText.Get("Error_0329"));
					dialog.SetButtonText(systemText.Get("Shop_0082"));
					dialog.SetFadeButtonEnabled(false);
					dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					dialog.SetPanelDepth(6000);
					dialog.SetPanelSortingOrder(2);
					dialog.SetButtonDelegate(new EventDelegate(delegate ()
					{
						CallPaymentStartFromAlert(storeProductId);
					}));
				}
				else
				{
					CallPaymentStartFromAlert(storeProductId);
				}
			}
			else
			{
				Cute.Toolbox.NetworkManager.NetworkUI.OpenCloseOnlyErrorPopUp(code);
			}
		}, true, false, true));

		// Set synchronously, before the request completes, so failure and cancel reports can find
		// this product.
		selectedStoreProductId = storeProductId;
	}

	/// <summary>
	/// Does nothing while a purchase is running; otherwise drops every event subscriber and
	/// rebuilds all product tables before querying products.
	/// </summary>
	public void initialize()
	{
		if (inProcessingPurchaseTransaction == true)
		{
			return;
		}

		// Subscribers must register again after this call, since every event is cleared here.
		ProductListSucceeded = null;
		ProductListFailed = null;
		FinishFailureEvent = null;
		purchaseFinishSuccessEvent = null;
		purchaseFinishHttpErrorEvent = null;
		purchaseFinishResultCodeErrorEvent = null;
		purchaseRetryResultEvent = null;
		ConsumePurchaseSucceeded = null;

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
		ProductCurrentPurchaseCount = new Dictionary<string, int>();
		ProductPurchaseLimitCount = new Dictionary<string, int>();
		lastSucceededPurchases = new List<PaymentPurchase>();
		ProductEndTime = new Dictionary<string, string>();

		UnisdkMgr.GetInstance().QueryProduct(() => {
			Cute.EventExtension.Call(ProductListSucceeded);
		});
	}

	/// <summary>
	/// Clears every transaction flag and the resume count whether or not a purchase is running.
	/// </summary>
	public void finalize()
	{
		inProcessingPurchaseTransaction = false;
		inProcessingResumePurchaseTransaction = false;
		resumePurchaseTransactionCount = 0;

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
}
