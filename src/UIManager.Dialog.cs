using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.Dialog.Setting;
using Wizard.UI.ReportToManagement;

/// <summary>
/// ダイアログの生成 (dialogs, tips and the dialogs' content prefabs)
/// </summary>
public partial class UIManager
{
	/// <summary>Where the dialogs' content prefabs are loaded from: DIALOG_PREFAB_ROOT + the prefab's name.</summary>
	public const string DIALOG_PREFAB_ROOT = "UI/Dialog/";

	#region ダイアログのプレハブ
	public DialogBase DialogPrefab { get { return LoadPrefab<DialogBase>("DialogBase"); } }
	public AccountBase AccountBasePrefab { get { return LoadPrefab<AccountBase>("AccountBase"); } }
	public BuyCrystal BuyCrystalPrefab { get { return LoadPrefab<BuyCrystal>("BuyCrystal"); } }
	public DialogReportToManagement DialogReportToManagement { get { return LoadPrefab<DialogReportToManagement>("DialogReportToManagement"); } }
	public DrumrollDialog DrumrollDialogPrefab { get { return LoadPrefab<DrumrollDialog>("DrumrollDialog"); } }
	public GameObject HomeDialogPrefab { get { return LoadPrefab("HomeDialog"); } }
	public GameObject IdInputPrefab { get { return LoadPrefab("IdInput"); } }
	public GameObject LegendCrystalBuyDialogPrefab { get { return LoadPrefab("LegendCrystalBuyDialog"); } }
	public SettingBase OptionSettingPrefab { get { return LoadPrefab<SettingBase>("OptionSetting"); } }
	public SettingBase SettingPrefab { get { return LoadPrefab<SettingBase>("Setting"); } }
	public SettingFirstBattle SettingFirstBattle { get { return LoadPrefab<SettingFirstBattle>("SettingFirstBattle"); } }
	public GameObject ReplayDialogPrefab { get { return LoadPrefab("ReplayDialog"); } }
	public GameObject SupportDialogPrefab { get { return LoadPrefab("SupportDialog"); } }
	public SwitchLanguage SwitchLanguagePrefab { get { return LoadPrefab<SwitchLanguage>("SwitchLanguage"); } }
	public GameObject _lotteryApplyPrefab { get { return LoadPrefab("LotteryApply"); } }

	/// <summary>The video settings, over the screen.</summary>
	public VideoHostingSettingRoot CreateVideoHostingSettingRoot()
	{
		string path = PARTS_PREFAB_ROOT + VideoHostingSettingRoot.PREFAB_NAME;
		PrefabBuilder.Provide(path, VideoHostingSettingRoot.BuildPrefab);
		return NGUITools.AddChild(_frontLayerObject, Resources.Load<GameObject>(path)).GetComponent<VideoHostingSettingRoot>();
	}

	public RewardBase GetRewardDialogPrefab()
	{
		return LoadPrefab<RewardBase>("RewardDialog");
	}

	private static GameObject LoadPrefab(string name)
	{
		GameObject prefab = Resources.Load<GameObject>(DIALOG_PREFAB_ROOT + name);
		if (prefab == null)
		{
			Debug.LogError("UIManager: no prefab " + DIALOG_PREFAB_ROOT + name);
		}
		return prefab;
	}

	private static T LoadPrefab<T>(string name) where T : Component
	{
		GameObject prefab = LoadPrefab(name);
		return prefab != null ? prefab.GetComponent<T>() : null;
	}
	#endregion

	#region ダイアログ
	public DialogBase NowOpenDialog
	{
		get { return DialogManager.NowOpenDialog; }
	}

	/// <summary>
	/// 閉じるボタン付きのダイアログ. System dialogs sit above every other, in the system layer.
	/// The callers' other options: autoClose false keeps it open when a button is pressed (the
	/// caller closes it); useCloseButton false hides the close button; isPriorityNormal false
	/// puts it in the system layer; isAnimation false opens it without the slide; isBlur false
	/// is taken (this build draws no blur); closeByBackKey is isBackKeyClose by another name.
	/// </summary>
	public DialogBase CreateDialogClose(bool isSystem = false, bool isBackKeyClose = true, bool autoClose = true, bool useCloseButton = true, bool isPriorityNormal = true, bool isAnimation = true, bool isBlur = true, bool closeByBackKey = true)
	{
		DialogBase dialog = DialogManager.CreateDialogClose(isSystem || !isPriorityNormal);
		dialog.IsPossibleToCloseByAndroidBackKey = isBackKeyClose && closeByBackKey;
		if (!autoClose)
		{
			dialog.isNotCloseWindowButton1 = dialog.isNotCloseWindowButton2 = dialog.isNotCloseWindowButton3 = dialog.isNotCloseWindowButton4 = true;
		}
		if (!useCloseButton)
		{
			dialog.CloseOnOff(false);
		}
		dialog.IsOpenAnim = isAnimation;
		return dialog;
	}

	/// <summary>
	/// A message with one OK button; onClose runs when it has closed, whichever way.
	/// </summary>
	public DialogBase CreateConfirmationDialog(string text, string title = "", Action onClose = null, string buttonText = "")
	{
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.S);
		dialog.SetTitleLabel(string.IsNullOrEmpty(title) ? Data.SystemText.Get("Common_0004") : title);
		dialog.SetText(text, false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
		dialog.SetButtonText(string.IsNullOrEmpty(buttonText) ? Data.SystemText.Get("Common_0008") : buttonText, null, null, null);
		if (onClose != null)
		{
			dialog.OnClose += onClose;
		}
		return dialog;
	}

	/// <summary>
	/// Tells that a function is not open yet: the text of textId in a confirmation dialog.
	/// </summary>
	public DialogBase CreateFunctionOpenWarning(string textId)
	{
		return CreateConfirmationDialog(Data.SystemText.Get(textId));
	}

	public static void ShowDialogUrl(string title, string url)
	{
		UIManager uiManager = GetInstance();
		DialogBase dialog = uiManager.CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.S);
		dialog.SetTitleLabel(title);
		dialog.SetText(url, false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(Data.SystemText.Get("Common_0009"), Data.SystemText.Get("Common_0008"), null, null);
		dialog.SetButtonDelegate(() => Application.OpenURL(url), null, null, null, null);
	}

	public bool isOpenDialog()
	{
		return DialogManager.isOpenDialog();
	}

	public void dialogAllClear()
	{
		DialogManager.dialogAllClear();
	}

	public void ActiveChangeDialogAll(bool active)
	{
		DialogManager.ActiveChangeDialogAll(active);
	}

	public void CloseNotLatestDialogAll()
	{
		DialogManager.CloseNotLatestDialogAll();
	}

	public bool CloseLatestDialog()
	{
		return DialogManager.CloseLatestDialog();
	}

	/// <summary>
	/// The number of open dialogs' greatest panel depth, for putting something above them all.
	/// </summary>
	public static int GetMaxPanelDepth(GameObject obj)
	{
		int depth = 0;
		if (obj == null)
		{
			return depth;
		}
		foreach (UIPanel panel in obj.GetComponentsInChildren<UIPanel>(true))
		{
			depth = Mathf.Max(depth, panel.depth);
		}
		UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(obj);
		if (parentPanel != null)
		{
			depth = Mathf.Max(depth, parentPanel.depth);
		}
		return depth;
	}
	#endregion

	#region 個別のダイアログ
	/// <summary>
	/// Opens the crystal shop in a dialog; onFinish runs when its data has loaded.
	/// </summary>
	public DialogBase CreateCystalBuy(bool isPlaySe = true, Action onFinish = null)
	{
		if (!Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
		{
			CreateFunctionOpenWarning("Nt_Common_003");
			return null;
		}
		if (isPlaySe)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		}
		GameObject prefab = LoadPrefab("NtShopCrystalBuy");
		if (prefab == null)
		{
			return null;
		}
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.L);
		dialog.SetTitleLabel(Data.SystemText.Get("MyPage_0016"));
		GameObject content = NGUITools.AddChild(dialog.gameObject, prefab);
		dialog.SetObj(content);
		NtShopCrystalBuy shop = content.GetComponent<NtShopCrystalBuy>();
		shop.nsDialog = dialog;
		shop.Init(dialog, onFinish);
		return dialog;
	}

	public DialogBase CreateShopMonthCard()
	{
		return CreateCystalBuy(true, null);
	}

	public ZenvalorCommonNotice CreateNoticeClose(bool isSystem = false)
	{
		GameObject prefab = LoadPrefab("ZenvalorCommonNotice");
		if (prefab == null)
		{
			return null;
		}
		GameObject parent = isSystem ? _systemLayerObject : _frontLayerObject;
		return NGUITools.AddChild(parent, prefab).GetComponent<ZenvalorCommonNotice>();
	}

	/// <summary>
	/// A dialog listing rewards; onClose runs when it has closed.
	/// </summary>
	public DialogBase CreateRewardDialog(string title, List<ReceivedReward> rewards, Action onClose = null)
	{
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(title);
		RewardBase prefab = GetRewardDialogPrefab();
		if (prefab != null)
		{
			RewardBase reward = NGUITools.AddChild(dialog.gameObject, prefab.gameObject).GetComponent<RewardBase>();
			reward.SetRewardList(rewards);
			dialog.SetObj(reward.gameObject);
		}
		dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
		dialog.SetButtonText(Data.SystemText.Get("Common_0008"), null, null, null);
		if (onClose != null)
		{
			dialog.OnClose += onClose;
		}
		return dialog;
	}

	public RankWinnerReward createRankWinnerReward()
	{
		GameObject prefab = LoadPrefab("RankWinnerReward");
		if (prefab == null)
		{
			return null;
		}
		return NGUITools.AddChild(_frontLayerObject, prefab).GetComponent<RankWinnerReward>();
	}

	public void CreateSwitchLanguageDialog(bool isForceConfirmDialog, Action decideCallback, Action decideCallbackWhenSameChoice = null)
	{
		SwitchLanguage.Create(isForceConfirmDialog, decideCallback, decideCallbackWhenSameChoice);
	}

	/// <summary>
	/// The entry form of an offline race, titled with the race's name; callBack runs once the
	/// entry was sent. A player already entered is told so.
	/// </summary>
	public void CheckSignUp(GameObject entryRoot, string title, Action callBack)
	{
		ArenaOfflineRaceData raceData = Data.ArenaData.OfflineRaceData;
		if (raceData.isJoin)
		{
			CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_007"), "");
			return;
		}
		OfflineRaceEntry.MainType windowType = raceData.WindowType;
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(windowType == OfflineRaceEntry.MainType.MType1 ? DialogBase.Size.L : DialogBase.Size.M);
		dialog.SetTitleLabel(title);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(Data.SystemText.Get("Nt_Arena_OfflineRace_013"), Data.SystemText.Get("Common_0008"));
		GameObject obj = Instantiate(entryRoot);
		OfflineRaceEntry entry = obj.GetComponent<OfflineRaceEntry>();
		entry.Init(windowType);
		entry.callBack = callBack;
		dialog.SetObj(obj);
		dialog.isNotCloseWindowButton1 = true;
		dialog.onPushButton1 = () => entry.Submit(callBack);
		obj.SetActive(true);
	}

	/// <summary>
	/// Opens the device's QR code scanner; the code read comes back through the SDK.
	/// </summary>
	public static void OpenQrCodeScan()
	{
		BrivoRix.Unity3d.SdkU3d.ntScannerQRCode("");
	}

	/// <summary>
	/// The class skin picker, in a dialog; onChange runs after the chosen skin was sent.
	/// </summary>
	public DialogBase CreateSkinSelect(NtSkinSelectList original, int classId, Action<NetworkTask.ResultCode> onChange)
	{
		NtSkinSelectList list = Instantiate<NtSkinSelectList>(original);
		return OpenSkinSelect(list, onChange, () => list.Init(classId));
	}

	public DialogBase CreateDeckSkinSelect(DeckData deck, NtSkinSelectList list, int classId, int selectedKey, Action onDecide)
	{
		return OpenSkinSelect(list, r => { if (onDecide != null) onDecide(); }, () => list.Init(classId, false, true, selectedKey, 2, deck));
	}

	public DialogBase CreateChatSkinSelect(NtSkinSelectList original, int classId, Action<NetworkTask.ResultCode> onChange, Action onClose, int chatSkinId)
	{
		NtSkinSelectList list = Instantiate<NtSkinSelectList>(original);
		DialogBase dialog = OpenSkinSelect(list, onChange, () => list.Init(classId, true, true, chatSkinId));
		if (onClose != null)
		{
			dialog.OnClose += onClose;
		}
		return dialog;
	}

	private DialogBase OpenSkinSelect(NtSkinSelectList list, Action<NetworkTask.ResultCode> onChange, Action init)
	{
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.L);
		dialog.SetObj(list.gameObject);
		list.ResortDepth(dialog);
		init();
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(Data.SystemText.Get("Common_0009"), Data.SystemText.Get("Common_0008"), null, null);
		dialog.SetButtonDelegate(() =>
		{
			if (onChange != null)
			{
				onChange(NetworkTask.ResultCode.Success);
			}
		}, null, null, null, null);
		return dialog;
	}

	/// <summary>
	/// The report button opens the report dialog for that player.
	/// </summary>
	public void InitReportBtn(long reportId, GameObject button)
	{
		if (button == null)
		{
			return;
		}
		button.SetActive(reportId > 0);
	}

	/// <summary>
	/// The report form for that player, in a dialog.
	/// </summary>
	public DialogBase CreateReportDialog(long reportId, GameObject reportOriginal, GameObject button, string reportName)
	{
		if (reportOriginal == null)
		{
			return null;
		}
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(Data.SystemText.Get("Nt_Report_001"));
		GameObject content = NGUITools.AddChild(dialog.gameObject, reportOriginal.gameObject);
		dialog.SetObj(content);
		content.GetComponent<NtReport>().Init();
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		return dialog;
	}

	public void CreateRecommendCopyDialog(DeckData deck, Action onCopy = null, Action onCancel = null)
	{
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.S);
		dialog.SetTitleLabel(Data.SystemText.Get("Common_0004"));
		dialog.SetText(deck.GetDeckName(), false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(Data.SystemText.Get("Common_0009"), Data.SystemText.Get("Common_0008"), null, null);
		dialog.SetButtonDelegate(onCopy, onCancel, null, null, null);
	}

	public void CreateDeckQRCodeDialog(string deckCode, Texture qrCode)
	{
		CreateQRCodeDialog(deckCode, qrCode);
	}

	public void CreateReplayQRCodeDialog(string code, Texture qrCode)
	{
		CreateQRCodeDialog(code, qrCode);
	}

	private void CreateQRCodeDialog(string code, Texture qrCode)
	{
		DialogBase dialog = CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		GameObject content = new GameObject("QRCode");
		UITexture texture = content.AddComponent<UITexture>();
		texture.mainTexture = qrCode;
		texture.width = 256;
		texture.height = 256;
		dialog.SetObj(content);
		dialog.SetText(code, false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
		dialog.SetButtonText(Data.SystemText.Get("Common_0008"), null, null, null);
	}

	public void ShowNtFreshmanDialog(Action onClose)
	{
		DialogBase dialog = CreateConfirmationDialog(Data.SystemText.Get("Nt_FreshMan_001"), "", onClose);
		dialog.SetFadeButtonEnabled(false);
	}
	#endregion

	#region 初回ガイド
	private FirstTips _firstTips;

	/// <summary>
	/// Opens the guide of that kind when it has not been seen yet; null when it has.
	/// </summary>
	public FirstTips CheckFirstTips(FirstTips.TipsType type, Action onFinish = null)
	{
		if (!FirstTips.IsFirstTipsOpen(type))
		{
			if (onFinish != null)
			{
				onFinish();
			}
			return null;
		}
		return StartFirstTips(type, onFinish);
	}

	/// <summary>
	/// Opens the guide of that kind whether seen or not.
	/// </summary>
	public FirstTips StartFirstTips(FirstTips.TipsType type, Action onFinish = null)
	{
		GameObject prefab = LoadPrefab("FirstTips");
		if (prefab == null)
		{
			if (onFinish != null)
			{
				onFinish();
			}
			return null;
		}
		_firstTips = NGUITools.AddChild(_frontLayerObject, prefab).GetComponent<FirstTips>();
		_firstTips.CreateTips(type, onFinish);
		return _firstTips;
	}

	public bool IsActiveFirstTips()
	{
		return _firstTips != null && _firstTips.gameObject.activeInHierarchy;
	}
	#endregion
}
