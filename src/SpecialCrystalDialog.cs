/*
 * Shows a shop dialog for one special crystal product and runs its purchase. Create instantiates
 * the prefab, builds a hidden dialog frame and keeps its arguments in static fields so the dialog
 * can be rebuilt later. Start then runs Initialize, which loads the background texture, queries
 * the server and payment SDK for products, fills the price, count and time labels, and adds
 * buttons before showing the frame. A purchase goes either through the SDK or through a dummy
 * payment task. The dummy task's completion leads, one frame later, to the finish dialog, which is
 * built from static state saved during Initialize.
 */
using Cute;
using BrivoRix.Unity3d;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class SpecialCrystalDialog : MonoBehaviour
{
	[SerializeField]
	private UITexture _tipsTexture;

	[SerializeField]
	private GameObject _jpnOnlyRoot;

	[SerializeField]
	private UIDragScrollView _dragScrollView;

	[SerializeField]
	private UIButton _fundSettlementButton;

	[SerializeField]
	private UIButton _legalButton;

	[SerializeField]
	private UILabel _priceLabel;

	[SerializeField]
	private UILabel _timeLimitLabel;

	[SerializeField]
	private UILabel _purchaseCountLabel;

	[SerializeField]
	private GameObject _buyFinishDialogPrefab;

	[SerializeField]
	private GameObject _rootObject;

	private DialogBase _dialog;

	private const int TIME_LIMIT_ERROR_CODE = 4305;

	private const string BG_PATH = "tips_crystal_1";

	private bool _finishGetProduct;

	private static GameObject _originalPrefab;

	private static string _productName;

	private static Action _saveOnCancel;

	private static Action _saveOnFinish;

	private static string saveScrollToProductId;

	private List<string> _assetList = new List<string>();

	private static int _purchaseCount;

	private static GameObject _finishDialogPrefab;

	/// <summary>
	/// The static copies of the prefab and callbacks are what OnCancelBirthdayDialog passes back in
	/// to recreate the dialog.
	/// </summary>
	public static void Create(GameObject prefab, string scrollToProductId, Action onCancel, Action onFinish)
	{
		_originalPrefab = prefab;
		_saveOnCancel = onCancel;
		_saveOnFinish = onFinish;
		saveScrollToProductId = scrollToProductId;
		SystemText systemText = Data.SystemText;
		SpecialCrystalDialog instance = UnityEngine.Object.Instantiate(prefab).GetComponent<SpecialCrystalDialog>();
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.M);
		dialogBase.SetTitleLabel(systemText.Get("Nt_Shop_070"));
		dialogBase.SetDisp(false);
		dialogBase.gameObject.SetActive(value: false);
		// The frame sits at depth 6666 and each child panel of the content gets 6667 plus its
		// index. For three panels the depths are 6667, 6668 and 6669, all drawn above the frame.
		dialogBase.SetPanelDepth(6666);
		UIPanel[] panels = instance.GetComponentsInChildren<UIPanel>(includeInactive: true);
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i].depth = 6667 + i;
		}
		instance._dialog = dialogBase;
		// Content stays hidden until Initialize knows whether a special product exists.
		instance._rootObject.SetActive(value: false);
	}

	private string CorrectPriceText(string price)
	{
		SystemText systemText = Data.SystemText;
		return systemText.Get("Shop_0083") + price + " " + systemText.Get("Shop_0115");
	}

	private void Start()
	{
		StartCoroutine(Initialize());
	}

	private IEnumerator Initialize()
	{
		// Copied to a static field because ShowBuyFinishDialog is static and cannot reach this
		// instance.
		_finishDialogPrefab = _buyFinishDialogPrefab;
		UIManager.GetInstance().createInSceneCenterLoading();
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;
		ResourcesManager resourcesManager = Toolbox.ResourcesManager;
		string item = Toolbox.ResourcesManager.GetAssetTypePath("tips_crystal_1", ResourcesManager.AssetLoadPathType.SpecialCrystal);
		_assetList.Add(item);
		yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(item));
		_tipsTexture.mainTexture = (resourcesManager.LoadObject(resourcesManager.GetAssetTypePath("tips_crystal_1", ResourcesManager.AssetLoadPathType.SpecialCrystal, tailPath: true)) as Texture);
		SystemText systemText = Data.SystemText;
		List<NtProduct> productList = new List<NtProduct>();
		Dictionary<string, PurchaseRewardTask.PurchaseDetail.goods_info> goodsDic = new Dictionary<string, PurchaseRewardTask.PurchaseDetail.goods_info>();
		StartCoroutine(Toolbox.NetworkManager.Connect(new PurchaseRewardTask(), delegate
		{
			UnisdkMgr.GetInstance().QueryProduct(delegate
			{
				productList = NtOrderInfo.GetAllProduct();
				goodsDic = PurchaseRewardTask.DetailData.goodsInfoDic;
				// Iterates backwards so RemoveAt does not shift the items still to be checked;
				// only products the server's goods list knows survive.
				for (int i = productList.Count - 1; i >= 0; i--)
				{
					if (!goodsDic.ContainsKey(productList[i].id))
					{
						productList.RemoveAt(i);
					}
				}
				_finishGetProduct = true;
			});
		}));
		// Polls once per frame until a callback sets the flag.
		while (!_finishGetProduct)
		{
			yield return null;
		}
		UIManager.GetInstance().closeInSceneCenterLoading();
		float price = 0f;
		for (int i = 0; i < productList.Count; i++)
		{
			NtProduct ntProduct = productList[i];
			string id = ntProduct.id;
			// Only the product matching the server's special product ID fills the labels. If none
			// matches, price stays 0 and the labels keep their prefab text.
			if (goodsDic.ContainsKey(id) && id == PurchaseRewardTask.DetailData.SpecialProductId)
			{
				_priceLabel.text = ntProduct.displayPrice + Data.SystemText.Get("Nt_Shop_033");
				PurchaseRewardTask.PurchaseDetail.goods_info goods_info = goodsDic[id];
				price = ntProduct.displayPrice;
				_productName = ntProduct.name;
				_purchaseCount = goods_info.current_times;
				// Remaining purchases are the limit minus the count so far; for example, a limit
				// of 3 with 1 bought shows 2.
				_purchaseCountLabel.text = Data.SystemText.Get("Nt_Shop_081", (goods_info.times_limit - _purchaseCount).ToString());
				// Remaining time is measured against the server time in the goods info, not the
				// device clock.
				NtUpdateRemainTimeLabel(goods_info.end_timestamp - goods_info.serverTime);
				break;
			}
		}
		// With a special product ID the dialog offers a buy button and a crystal-shop button and
		// shows the content. Without one it shows a message and only the crystal-shop button.
		if (!string.IsNullOrEmpty(PurchaseRewardTask.DetailData.SpecialProductId))
		{
			_dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_Shop_071", price.ToString()));
			_dialog.onPushButton1 = delegate
			{
				OnClickBuyButton();
			};
			_dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
			_dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_Shop_072"));
			_dialog.onPushButton2 = delegate
			{
				UIManager.GetInstance().CreateCystalBuy();
			};
			_dialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
			_dialog.SetObj(base.gameObject);
			_rootObject.SetActive(value: true);
		}
		else
		{
			_dialog.SetText(systemText.Get("Nt_Shop_082"), false);
			_dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_Shop_072"));
			_dialog.onPushButton1 = delegate
			{
				UIManager.GetInstance().CreateCystalBuy();
			};
			_dialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
			_rootObject.SetActive(value: false);
		}
		_dialog.gameObject.SetActive(value: true);
		_dialog.SetDisp(true);
		_jpnOnlyRoot.gameObject.SetActive(value: false);
		_dragScrollView.enabled = false;
	}

	private void NtUpdateRemainTimeLabel(long remainingSecond)
	{
		SystemText systemText = Data.SystemText;
		// Zero or negative time clears the label. Under one day it shows whole hours, at least 1,
		// so 1800 seconds shows 1 hour. Otherwise it shows days plus leftover hours: 90000 seconds
		// gives 1 day and (90000 - 86400) / 3600 = 1 hour, while 86400 gives 1 day with no hour
		// part.
		if (remainingSecond <= 0)
		{
			_timeLimitLabel.text = "";
			return;
		}
		if (remainingSecond < 86400)
		{
			int hours = Math.Max(1, (int)((double)remainingSecond / 3600.0));
			_timeLimitLabel.text = systemText.Get("Nt_Shop_077", hours.ToString());
			return;
		}
		int days = (int)((double)remainingSecond / 86400.0);
		int extraHours = (int)(((double)remainingSecond - (double)days * 86400.0) / 3600.0);
		if (extraHours > 0)
		{
			_timeLimitLabel.text = systemText.Get("Nt_Shop_076", days.ToString()) + systemText.Get("Nt_Shop_077", extraHours.ToString());
		}
		else
		{
			_timeLimitLabel.text = systemText.Get("Nt_Shop_076", days.ToString());
		}
	}

	private void UpdateRemainTimeLabel()
	{
	}

	private void Update()
	{
	}

	private void OnSuccessGetProductList()
	{
		_finishGetProduct = true;
		ClearPaymentHandler();
	}

	private void OnFailedGetProductList()
	{
		// Setting the flag ends the wait loop in Initialize, and then the error dialog is shown
		// and the frame closed.
		_finishGetProduct = true;
		ClearPaymentHandler();
		BuyCrystal.PaymentListErrorDialog();
		_dialog.Close();
	}

	private void ClearPaymentHandler()
	{
	}

	private void OnClickFundSettingButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		UIManager.GetInstance().WebViewHelper.OpenWebView(Wizard.WebViewHelper.WebViewType.FUND_SETTLEMENT);
	}

	private void OnClickLegalButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		UIManager.GetInstance().WebViewHelper.OpenWebView(Wizard.WebViewHelper.WebViewType.LEGALTEXT);
	}

	private void OnDestroy()
	{
		// Releases the texture group loaded in Initialize.
		Toolbox.ResourcesManager.RemoveAssetGroup(_assetList);
		_assetList.Clear();
	}

	private void OnClickBuyButton()
	{
		string specialProductId = PurchaseRewardTask.DetailData.SpecialProductId;
		// Real payments hand the product ID to the SDK, with no completion callback attached here.
		// Otherwise a dummy payment task sends the product's crystal count, or 0 if the product is
		// not in the goods list, and on success goes straight to the finish flow.
		if (UnisdkMgr.GetInstance().IsRealPay)
		{
			UnisdkMgr.GetInstance().Pay(specialProductId);
			return;
		}
		UnisdkMgr.GetInstance().Log("发起假支付...");
		PaymentDummyTask paymentDummyTask = new PaymentDummyTask();
		int used_crystal_num = 0;
		if (PurchaseRewardTask.DetailData != null && PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(specialProductId))
		{
			used_crystal_num = PurchaseRewardTask.DetailData.goodsInfoDic[specialProductId].crystal_num;
		}
		paymentDummyTask.SetParameter(used_crystal_num);
		StartCoroutine(Toolbox.NetworkManager.Connect(paymentDummyTask, delegate
		{
			OnCunsumePurchageSuccess();
		}));
	}

	private void ShowBirthdayInputDialog()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		Action onDecide = delegate
		{
		};
		bool ischeck = false;
		bool needBirthdayInput = true;
		BuyCrystal.CreateBuyCrystal(ischeck, null, needBirthdayInput, OnCancelBirthdayDialog, onDecide);
	}

	private static void OnCancelBirthdayDialog()
	{
		// Rebuilds the dialog with the arguments saved by the last Create call.
		Create(_originalPrefab, saveScrollToProductId, _saveOnCancel, _saveOnFinish);
	}

	private static void OnDecideBirthday()
	{
		ShowPayment();
	}

	private static void ShowPayment()
	{
	}

	public static void OnCunsumePurchageSuccess()
	{
		OnFinishPayment();
	}

	private static void OnPurchageFinishSuccess(NetworkTask.ResultCode code)
	{
		OnFinishPayment();
	}

	private static void OnFinishPayment()
	{
		// Runs on the UI manager because these methods are static and have no component of their
		// own to start a coroutine on.
		UIManager.GetInstance().StartCoroutine(OnFinishPaymentCoroutine());
	}

	private static IEnumerator OnFinishPaymentCoroutine()
	{
		yield return null;
		ShowBuyFinishDialog();
	}

	private static void ShowBuyFinishDialog()
	{
		// Creates the finish dialog only when the purchase count read in Initialize is zero or
		// below.
		if (_purchaseCount <= 0)
		{
			SpecialCrystalBuyFinishDialog.Create(_finishDialogPrefab, _productName, _purchaseCount);
		}
	}
}
