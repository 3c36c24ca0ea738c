/*
 * Drives the title screen. onFirstStart runs once: it fills labels, finds the server-list widgets
 * by child path, creates a GameSetup and hooks the start tap. onOpen runs on every open and
 * reapplies the atlas, the server-list state and the SDK login callback. A start tap first
 * resolves the server list, then starts SDK login, and the login-done callback gameSetupStart runs
 * the GameSetup coroutine. Static fields carry the chosen title variant across instances, and
 * setNtTitle applies it through the instance registered in Cute.Toolbox.TitleUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using BrivoRix.Unity3d;
using UnityEngine;
using Wizard;
using Wizard.Title;

public class TitleUI : UIBase
{
	[SerializeField]
	private GameObject BtnTouchStart;

	[SerializeField]
	private UILabel VersionIDLabel;

	[SerializeField]
	private UILabel UserIDLabel;

	[SerializeField]
	private UIButton ButtonMenu;

	[SerializeField]
	private UILabel ButtonMenuLabel;

	[SerializeField]
	private GameObject ButtonMenuObject;

	[SerializeField]
	private UIButton ButtonTransfer;

	[SerializeField]
	private UILabel ButtonTransferLabel;

	[SerializeField]
	private NguiObjs LoginInput;

	[SerializeField]
	private GameObject _ratingRoot;

	[SerializeField]
	private UIPanel _ratingDisplayRootPanel;

	[SerializeField]
	private GameObject _parentTitleView;

	[SerializeField]
	private UISprite _bg;

	private DialogBase dia;

	/// <summary>
	/// Static, so the channel announcement request is sent at most once per process even when the
	/// title screen opens again.
	/// </summary>
	private static bool hasCallChannelAnnouncementInfo = false;

	private static bool hasCheckNSUserDefaultsPlist = false;

	public GameSetup m_gameSetup;

	[SerializeField]
	public GameObject _ntBgRoot;

	[SerializeField]
	public GameObject _ntBgRoot2;

	/// <summary>
	/// When true, StartCleanCache skips its completion dialog after the cache is wiped.
	/// </summary>
	private bool _isAutoCacheExecution;

	/// <summary>
	/// One-shot flag. ChangeToSpecialTitle sets it, and SetChangeableTitleUI consumes it on the
	/// next title load.
	/// </summary>
	private static bool _isSpecialTitle;

	private GameObject btnServerList;

	private UILabel txtCurServerList;

	private DebugServerListView serverListView;

	private GameObject accoutInput;

	private bool isDebug;

	[SerializeField]
	private GameObject HappyLabel;

	[SerializeField]
	private GameObject ObjAddress;

	private const string PC_CLICK = "-CLICK TO START-";

	/// <summary>
	/// Static so the chosen variant outlives this instance; until setRandomTitleType changes it, it
	/// holds the enum's zero value, Special1.
	/// </summary>
	public static TitleUI.NtTitleType NtCurrentTitleType;

	/// <summary>
	/// Makes setRandomTitleType pick at most once. OnDestroy clears it so a later title instance
	/// can pick again.
	/// </summary>
	public static bool isSetRandomTitle;

	/// <summary>
	/// -9999 means "not captured yet". onOpen records the top panel's real sorting order a single
	/// time, and RevertTopPanelAndEffect restores that value after HideTopPanelAndEffect has set it
	/// to 0.
	/// </summary>
	private int topPanelSortOrder = -9999;

	/// <summary>
	/// The server for which AfterInitServerList last sent the channel task. onClose clears it so
	/// that reopening the screen sends the task again.
	/// </summary>
	private ServerListInfo curServerInfo;

	private TelreVan.RecycleDownloadTest mRecycleDownloader;

	[SerializeField]
	private NtLoginQueueCancelUI m_LoginQueueCancelPrefab;

	[SerializeField]
	private NtLoginQueueEnterUI m_LoginQueueEnterPrefab;

	[SerializeField]
	private NtLoginQueueUI m_LoginQueuePrefab;

	[SerializeField]
	private NtOverseasIpBlockAppealUI m_OverseasIpBlockAppealPrefab;

	public enum ImageType
	{
		Default,
		Special1,
		Special2
	}

	public enum BgmType
	{
		Default,
		Special1,
		Special2
	}

	/// <summary>
	/// setRandomTitleType casts plain ints to this enum, so 0 maps to Special1 and 1 to Special2.
	/// </summary>
	public enum NtTitleType
	{
		Special1,
		Special2
	}

    /// <summary>
    /// Acts as the SDK login-done callback. The server list is resolved again before the resource
    /// path is created and the setup coroutine starts. The identification call below runs right
    /// away and does not wait for the server list.
    /// </summary>
    public void gameSetupStart()
    {
        TitleUI titleUI = this;

        this.initServerList(delegate
        {
            CustomPreference.createResourcePath();
            titleUI.StartCoroutine(titleUI.m_gameSetup.StartSetup());
        });
        BrivoRix.NtDRPF.Identification();
    }

	private void OnDestroy()
	{
		// Unloads the title atlas material that onOpen loaded, frees assets that are now unused,
		// and allows a new random title pick.
		base.OnDestroy();
		Resources.UnloadAsset(this._bg.atlas.spriteMaterial);
		Resources.UnloadUnusedAssets();
		TitleUI.isSetRandomTitle = false;
	}

	public void ClearGameSetup()
	{
		// The old setup is stopped and replaced by a fresh instance that is not running, so the
		// next start tap passes the IsRunning check.
		this.m_gameSetup.IsStop = true;
		this.m_gameSetup.IsRunning = false;
		this.m_gameSetup = new GameSetup(this);
		this.m_gameSetup.IsRunning = false;
	}

	protected override void onOpen()
	{
		// Reloaded on every open. If the resource is missing, the atlas keeps whatever material it
		// already had.
		Material material = Resources.Load("Title/NormalTitle/Title_Atlas", typeof(Material)) as Material;
		if (material != null)
		{
			this._bg.atlas.spriteMaterial = material;
		}
		base.onOpen();
		// Captures the order only once, so values written later by HideTopPanelAndEffect are never
		// recorded as the original.
		if (this.topPanelSortOrder == -9999)
		{
			Transform topPanelContent = base.transform.Find("TopPanelContent");
			if (topPanelContent != null)
			{
				UIPanel topPanel = topPanelContent.GetComponent<UIPanel>();
				if (topPanel != null)
				{
					this.topPanelSortOrder = topPanel.sortingOrder;
				}
			}
		}
		this.isDebug = SdkU3d.isInstallPlugin();
		if (Cute.Toolbox.ServerListManager == null)
		{
			ServerListManager.CreateInstance();
		}
		// Lets the server list manager refresh the server label whenever its current server
		// changes.
		Cute.Toolbox.ServerListManager.updateServerListCallback = new System.Action(UpdateCurServerList);
		if (this.isDebug)
		{
			this.ShowServerListViewBtn();
		}
		else
		{
			this.HideServerListViewBtn();
		}
		// The empty callback means this call is made only for the channel task and login side
		// effects in AfterInitServerList.
		this.initServerList(delegate
		{
		});
		// onClose clears this again, and OnClickStartButton sets it afresh just before calling
		// Login.
		UnisdkMgr.GetInstance().LoginDoneCallback = new System.Action(this.gameSetupStart);
		if (this.m_gameSetup != null)
		{
			// A setup that was left running when the screen reopened would otherwise make the
			// start tap ignore the user.
			this.m_gameSetup.IsRunning = false;
		}
		if (Cute.Toolbox.ServerListManager != null)
		{
			Cute.Toolbox.ServerListManager.isLoadingList = false;
		}
		if (SdkU3d.isCommonPackage())
		{
			this.accoutInput.SetActive(true);
		}
		else
		{
			this.accoutInput.SetActive(false);
		}
		// Requests the announcement for one specific channel, and only on the first open in the
		// process.
		if (!TitleUI.hasCallChannelAnnouncementInfo && UnisdkMgr.GetInstance().App_channel.Contains("baidu"))
		{
			TitleUI.hasCallChannelAnnouncementInfo = true;
			SdkU3d.ntGetAnnouncementInfo();
		}
		// The consent dialog appears only while the feature flag is on and the stored toggle is
		// -1, meaning never answered. The blue button stores 1, the gray button stores 0, and
		// closing without a choice also stores 0, so any answer stops the dialog from returning.
		if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.PERSONALIZED_RECOMMENDATION_FLAG) && Wizard.PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE) == -1)
		{
            SystemText systemText = Wizard.Data.SystemText;
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            dialogBase.SetSize(DialogBase.Size.S);
            dialogBase.SetTitleLabel(systemText.Get("Nt_personalized_recommendation_01"));
            dialogBase.SetText(systemText.Get("Nt_personalized_recommendation_02"), false);
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            dialogBase.SetButtonText(systemText.Get("Nt_Offline_013"), systemText.Get("Nt_Offline_014"), null, null);
            dialogBase.SetButtonDelegate(delegate ()
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, 1);
            }, delegate ()
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, 0);
            }, null, null, null);
            dialogBase.onCloseWithoutSelect = (Action)Delegate.Combine(dialogBase.onCloseWithoutSelect, new Action(delegate ()
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, 0);
            }));
        }
	}

	protected override void onClose()
	{
		base.onClose();
		this.HideServerListViewBtn();
		Cute.Toolbox.TitleUI = null;
		UnisdkMgr.GetInstance().LoginDoneCallback = null;
		this.curServerInfo = null;
	}

	/// <summary>
	/// When there is no current server, or it is unavailable, the host is resolved by HTTP DNS and
	/// the list is fetched, so the callback runs later and asynchronously. Otherwise everything,
	/// including the callback, runs synchronously. If there is no manager, the method returns
	/// without calling the callback, so the caller's continuation (login or setup) never runs.
	/// </summary>
	private void initServerList(System.Action callback = null)
	{
		ServerListManager manager = Cute.Toolbox.ServerListManager;
		if (Cute.Toolbox.ServerListManager == null)
		{
			return;
		}
		if (manager.CurServerInfo == null || !manager.ServerInfoAvailable(manager.CurServerInfo))
		{
			HttpDNS.Instance.HttpDNSParse("https://serverlist.example/serverlist_pc", delegate()
			{
				manager.GetServerList(delegate()
				{
					Cute.Toolbox.ServerListManager.ResetCurServer();
					if (this.isDebug)
					{
						this.UpdateCurServerList();
					}
					this.AfterInitServerList();
					Cute.EventExtension.Call(callback);
				}, null);
			});
		}
		else
		{
			if (this.isDebug)
			{
				this.UpdateCurServerList();
			}
			Cute.Toolbox.ServerListManager.ResetCurServer();
			this.AfterInitServerList();
			Cute.EventExtension.Call(callback);
		}
	}

	private void AfterInitServerList()
	{
		// Runs its body once for each distinct server. A repeat of the same server returns early
		// and sends nothing.
		ServerListInfo curServerInfo = Cute.Toolbox.ServerListManager.CurServerInfo;
		if (this.curServerInfo != null && this.curServerInfo.Equals(curServerInfo))
		{
			return;
		}
		this.curServerInfo = curServerInfo;
		NtLogManager.GetInstance().onEnterLoginUI();
		ChannelFunctionTask channelFunctionTask = new ChannelFunctionTask();
		UnisdkMgr instance = UnisdkMgr.GetInstance();
		channelFunctionTask.SetParameter(instance.Login_channel, instance.App_channel, instance.Platform);
		// Sends the channel function task with the SDK's login channel, app channel and platform.
		// The title menu is notified whatever result code comes back.
		base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(channelFunctionTask, delegate(NetworkTask.ResultCode a)
		{
			if (NTTitleMenu.Instance != null)
			{
				NTTitleMenu.Instance.OnChannelFunctionCallback();
			}
		}, null, null, true, false, true, true));
		// On one particular channel, a user who is not logged in is sent to login automatically,
		// without needing a tap.
		if (UnisdkMgr.GetInstance().App_channel.Contains("dangle") && !SdkU3d.hasLogin())
		{
			UnisdkMgr.GetInstance().Login();
		}
	}

	public void ShowServerListViewBtn()
	{
		this.btnServerList.SetActive(true);
	}

	public void HideServerListViewBtn()
	{
		this.btnServerList.SetActive(false);
	}

	public void UpdateCurServerList()
	{
		this.txtCurServerList.text = Cute.Toolbox.ServerListManager.CurServerInfo.ServerName;
		if (DebugViewerIDListView.debugViewer != null)
		{
			DebugViewerIDListView.debugViewer.RequireData();
		}
	}

	public void ShowServerListView()
	{
		this.serverListView.gameObject.SetActive(true);
	}

	/// <summary>
	/// Child objects are found by fixed paths under TopPanelContent. Renaming them in the prefab
	/// makes these lookups and the server-list methods fail.
	/// </summary>
	public override void onFirstStart()
	{
		string appVersionName = Toolbox.DeviceManager.GetAppVersionName();
		// Shows the address object for two app channels and for the iPhone and Windows players,
		// and hides it everywhere else.
		if (UnisdkMgr.GetInstance().App_channel.Contains("zenvalor") || UnisdkMgr.GetInstance().App_channel.Contains("ma68naxx2hm") || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			this.ObjAddress.SetActive(true);
		}
		else
		{
			this.ObjAddress.SetActive(false);
		}
		this.HappyLabel.SetActive(false);
		Cute.Toolbox.TitleUI = this;
		this.btnServerList = base.transform.Find("TopPanelContent/TitleBtnServerList").gameObject;
		this.txtCurServerList = this.btnServerList.transform.Find("Label").GetComponent<UILabel>();
		this.serverListView = base.transform.Find("TopPanelContent/TitleServerList").GetComponent<DebugServerListView>();
		BrivoRix.NtDRPF.LoginUI();
		this.accoutInput = base.transform.Find("TopPanelContent/TitleAccountInput").gameObject;
		VideoHostingUtil.AutoPausePublishing(true);
		VideoHostingUtil.AutoStopRecording(true);
		Toolbox.SceneManager.SceneChangeParameter.KeepAssets = false;
		this.VersionIDLabel.text = "Ver." + appVersionName;
		// For example, a ViewerId of 1234567 becomes "ID: 1,234,567" and then "ID: 1 234 567"
		// before masking. Without a viewer ID, the recovery file is deleted and the label stays
		// blank.
		if (Certification.ViewerId > 0L)
		{
			this.UserIDLabel.text = VideoHostingUtil.GetUserIDHidden(string.Format("ID: {0:#,0}", Certification.ViewerId).Replace(",", " "));
		}
		else
		{
			Wizard.Battle.Recovery.RecoveryRecordManagerBase.DeleteRecoveryFile();
			this.UserIDLabel.text = "";
		}
		SystemText systemText = Data.SystemText;
		this.ButtonMenuLabel.text = systemText.Get("Title_0006");
		this.ButtonTransferLabel.text = systemText.Get("Account_0001");
		base.onFirstStart();
		// This must run after Cute.Toolbox.TitleUI is set above, because setNtTitle works only
		// through that static reference.
		TitleUI.setNtTitle();
		GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);
		Toolbox.AssetManager.AddNoUnloadAssetGroupName("card_foil");
		// Created before the start button is wired, because the click handler reads
		// m_gameSetup.IsRunning.
		this.m_gameSetup = new GameSetup(this);
		UIEventListener.Get(this.BtnTouchStart.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickStartButton);
		UIManager.GetInstance().CreatFadeOpen(null);
		// After a reset asked to start on its own, the title goes on without waiting for a tap.
		if (DebugInfo.Info.autoTitleStart)
		{
			DebugInfo.Info.autoTitleStart = false;
			this.OnClickStartButton(this.BtnTouchStart.gameObject);
		}
		// On notched screens, the top-left anchor is moved in by 45 pixels on each axis and the
		// background is enlarged to 1.18 times its size.
		if (UIManager.IsIphoneX)
		{
			UIAnchor topLeftAnchor = base.transform.Find("TopPanelContent/AnchorTL").GetComponent<UIAnchor>();
			topLeftAnchor.pixelOffset = new Vector2(45f, -45f);
			topLeftAnchor.enabled = true;
			if (this._ntBgRoot)
			{
				this._ntBgRoot.transform.localScale = new Vector3(1.18f, 1.18f, 1.18f);
			}
		}
		if (SystemDefine.isOverSea())
		{
			UIAnchor bottomAnchor = base.transform.Find("TopPanelContent/AnchorB").GetComponent<UIAnchor>();
			UIAnchor bottomRightAnchor = base.transform.Find("TopPanelContent/AnchorBR").GetComponent<UIAnchor>();
			UIAnchor bottomLeftAnchor = base.transform.Find("TopPanelContent/AnchorBL").GetComponent<UIAnchor>();
			// In the overseas build, all three bottom anchors are lowered by 20 pixels.
			bottomAnchor.pixelOffset.y = bottomAnchor.pixelOffset.y - 20f;
			bottomRightAnchor.pixelOffset.y = bottomRightAnchor.pixelOffset.y - 20f;
			bottomLeftAnchor.pixelOffset.y = bottomLeftAnchor.pixelOffset.y - 20f;
		}
	}

	private void OnStartLoopDownloading()
	{
		// Does nothing while setup runs. Otherwise it resolves the server list and starts the
		// recycle download instead of logging in.
		if (this.m_gameSetup.IsRunning)
		{
			return;
		}
		TitleUI titleUI = this;

		this.initServerList(delegate
		{
			Cute.Toolbox.ServerListManager.ResetCurServer();
			if (titleUI.isDebug)
			{
				titleUI.UpdateCurServerList();
			}
			CustomPreference.createResourcePath();
			new TelreVan.RecycleDownloadTest(titleUI).Start();
		});
	}

    private void SetChangeableTitleUI()
    {
        ChangeableTitleUIParts changeableTitleUIParts = null;
        // Consuming the flag here means only one title load shows the special prefab, and later
        // loads fall back to the normal title.
        if (TitleUI._isSpecialTitle)
        {
            changeableTitleUIParts = NGUITools.AddChild(this._parentTitleView, Resources.Load("Title/SpecialTitle/SpecialTitle") as GameObject).GetComponent<ChangeableTitleUIParts>();
            TitleUI._isSpecialTitle = false;
        }
        else
        {
            changeableTitleUIParts = NGUITools.AddChild(this._parentTitleView, Resources.Load("Title/NormalTitle/NormalTitle") as GameObject).GetComponent<ChangeableTitleUIParts>();
        }
        // Init is called only when the loaded prefab has the component.
        if (changeableTitleUIParts != null)
        {
            changeableTitleUIParts.Init();
        }
    }

	private void OnClickStartButton(GameObject g)
	{
        TitleUI titleUI = this;

        // Taps are ignored while setup runs. Otherwise login starts once the server list is ready,
        // with gameSetupStart set as its completion.
        if (!this.m_gameSetup.IsRunning)
		{
			this.initServerList(delegate
			{
				Cute.Toolbox.ServerListManager.ResetCurServer();
				if (titleUI.isDebug)
				{
					titleUI.UpdateCurServerList();
				}
				UnisdkMgr.GetInstance().LoginDoneCallback = new System.Action(titleUI.gameSetupStart);
				UnisdkMgr.GetInstance().Login();
			});
		}
	}

	private void startGameSetup()
	{
		global::Wizard.LocalLog.RecordFreezeLogIfLoadErrorOccured();
		// The ID label is refreshed before the running check, so it updates even when setup is
		// already in progress.
		this.UserIDLabel.text = VideoHostingUtil.GetUserIDHidden(string.Format("ID: {0:#,0}", Certification.ViewerId).Replace(",", " "));
		if (this.m_gameSetup.IsRunning)
		{
			return;
		}
		this.StartUpDateRegion();
	}

	private void StartUpDateRegion()
	{
        TitleUI titleUI = this;

        UserRegionUpdater userRegionUpdater = new UserRegionUpdater();
		// The region is updated on the server first, and the setup coroutine starts only in its
		// completion callback.
		userRegionUpdater.UpDateRegion(delegate()
		{
			titleUI.StartCoroutine(titleUI.m_gameSetup.StartSetup());
		});
	}

	public void ClearCache()
	{
		// Closes any open dialog first. The wiping below runs in the server task's callback
		// whatever its result code is.
		if (this.dia != null)
		{
			this.dia.CloseWithoutSelect();
		}
        TitleUI title = this;
		ClientCacheClearTask clientCacheClearTask = new ClientCacheClearTask();
		base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(clientCacheClearTask, delegate(NetworkTask.ResultCode code)
		{
			// The loading overlay opened here is closed at the end of StartCleanCache.
			UIManager.GetInstance().createInSceneLoading(false, false, true, -1);
			WebViewManager.getInstance().CacheClear();
			// The coroutine's first step is a one-second wait, so the synchronous deletions that
			// follow finish before it clears asset files.
			title.StartCoroutine(title.StartCleanCache());
			CardMasterLocalFileUtility.DeleteAllCardMasterLocalFile();
			Wizard.Battle.Recovery.RecoveryRecordManagerBase.DeleteRecoveryFile();
			LocalLog.ClearAllLog();
			NativePluginWrapper.ClearWWWCache();
			LocalLog.ClearTraceLog();
			TaskManager.GetInstance().ClearLastLogKey();
			LocalLog.AccumulateTraceLog("Clear Cache");
		}, null, null, true, false, true, true));
	}

	public static void ChangeToSpecialTitle()
	{
		TitleUI._isSpecialTitle = true;
	}

	/// <summary>
	/// After one second it resets the font and refreshes every label, deletes all asset files and
	/// the bundle cache, and waits for Caching.ready. It then replaces GameSetup with a fresh
	/// instance, shows a completion dialog unless the clear was automatic, and closes the loading
	/// overlay.
	/// </summary>
	private IEnumerator StartCleanCache()
	{
		yield return new WaitForSeconds(1f);
		FontChanger.FontReset();
		foreach (UILabel uilabel in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
		{
			if (uilabel != null)
			{
				uilabel.RefreshCustom();
			}
		}
		BrivoRix.NtDRPF.SendCacheDeleteLog("[TitleUI] StartCleanCache Toolbox.AssetManager.ClearAllAssetFile()");
		Toolbox.AssetManager.ClearAllAssetFile();
		Toolbox.AssetManager.ClearAssetCacheAssetBundle();
		while (!Caching.ready)
		{
			yield return null;
		}
		this.m_gameSetup = new GameSetup(this);
		if (!this._isAutoCacheExecution)
		{
			SystemText systemText = Data.SystemText;
			this.dia = UIManager.GetInstance().CreateDialogClose(false);
			this.dia.SetTitleLabel(systemText.Get("Title_0007"));
			this.dia.SetText(systemText.Get("Title_0009"), false);
			this.dia.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			this.dia.SetPanelDepth(3000);
		}
		UIManager.GetInstance().closeInSceneLoading(true);
		yield break;
	}

	public void CreateLoginQueueCancelPop()
	{
		// The three queue pops share one pattern: a dialog hosts a fresh instance of the prefab,
		// and closing without a choice forwards to that content's close handler.
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.S);
		dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Queue_014"));
		dialogBase.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
		NtLoginQueueCancelUI ntLoginQueueCancelUI = UnityEngine.Object.Instantiate<NtLoginQueueCancelUI>(this.m_LoginQueueCancelPrefab);
		dialogBase.SetObj(ntLoginQueueCancelUI.gameObject);
		dialogBase.onCloseWithoutSelect = (Action)Delegate.Combine(dialogBase.onCloseWithoutSelect, new Action(delegate()
		{
			ntLoginQueueCancelUI.OnClickedCloseBtn();
		}));
	}

	public void CreateLoginQueueEnterPop()
	{
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.S);
		dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Queue_010"));
		dialogBase.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
		NtLoginQueueEnterUI ntLoginQueueEnterUI = UnityEngine.Object.Instantiate<NtLoginQueueEnterUI>(this.m_LoginQueueEnterPrefab);
		dialogBase.SetObj(ntLoginQueueEnterUI.gameObject);
		dialogBase.onCloseWithoutSelect = (Action)Delegate.Combine(dialogBase.onCloseWithoutSelect, new Action(delegate()
		{
			ntLoginQueueEnterUI.OnClickedCloseBtn();
		}));
	}

	public void CreateLoginQueuePop()
	{
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.M);
		dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Queue_006"));
		dialogBase.SetButtonLayout(DialogBase.ButtonLayout.NONE);
		NtLoginQueueUI ntLoginQueueUI = UnityEngine.Object.Instantiate<NtLoginQueueUI>(this.m_LoginQueuePrefab);
		dialogBase.SetObj(ntLoginQueueUI.gameObject);
		dialogBase.onCloseWithoutSelect = (Action)Delegate.Combine(dialogBase.onCloseWithoutSelect, new Action(delegate()
		{
			ntLoginQueueUI.OnClickedCloseBtn();
		}));
	}

	public DialogBase CreateOverseasIpBlockAppealPop()
	{
		// The appeal button stays open after a press (isNotCloseWindowButton1). Closing the dialog
		// without a choice performs a software reset. The dialog is returned so the caller can
		// keep a handle on it.
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(true);
		dialogBase.SetSize(DialogBase.Size.M);
		dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_IpBlock_003"));
		dialogBase.AddButton(DialogBase.ButtonType.Blue, true, Data.SystemText.Get("Nt_IpBlock_004"));
		dialogBase.isNotCloseWindowButton1 = true;
		dialogBase.SetPanelDepth(6000);
		dialogBase.SetPanelSortingOrder(2);
		NtOverseasIpBlockAppealUI ntOverseasIpBlockAppealUI = UnityEngine.Object.Instantiate<NtOverseasIpBlockAppealUI>(this.m_OverseasIpBlockAppealPrefab);
		dialogBase.SetObj(ntOverseasIpBlockAppealUI.gameObject);
		dialogBase.onCloseWithoutSelect += delegate()
		{
			SoftwareReset.exec(null);
		};
		dialogBase.onPushButton1 = delegate()
		{
			ntOverseasIpBlockAppealUI.OnClickAppealBtn();
		};
		return dialogBase;
	}

	public void HideTopPanelAndEffect()
	{
		Transform topPanelContent = base.transform.Find("TopPanelContent");
		if (topPanelContent != null)
		{
			UIPanel topPanel = topPanelContent.GetComponent<UIPanel>();
			if (topPanel != null)
			{
				// A sorting order of 0 drops the panel from its saved order, and
				// RevertTopPanelAndEffect restores that saved order later.
				topPanel.sortingOrder = 0;
			}
		}
		Transform effect = base.transform.Find("AnchorC/Effect");
		if (effect != null)
		{
			effect.gameObject.SetActive(false);
		}
	}

	public void RevertTopPanelAndEffect()
	{
		Transform topPanelContent = base.transform.Find("TopPanelContent");
		if (topPanelContent != null)
		{
			UIPanel topPanel = topPanelContent.GetComponent<UIPanel>();
			if (topPanel != null)
			{
				topPanel.sortingOrder = this.topPanelSortOrder;
			}
		}
		Transform effect = base.transform.Find("AnchorC/Effect");
		if (effect != null)
		{
			effect.gameObject.SetActive(true);
		}
	}

	public static void setNtTitle()
	{
		// Does nothing when no instance is registered. Each background root shows only for its own
		// variant, and the matching title BGM is played.
		if (Cute.Toolbox.TitleUI != null)
		{
			if (Cute.Toolbox.TitleUI._ntBgRoot != null)
			{
				Cute.Toolbox.TitleUI._ntBgRoot.SetActive(NtCurrentTitleType == TitleUI.NtTitleType.Special1);
			}
			if (Cute.Toolbox.TitleUI._ntBgRoot2 != null)
			{
				Cute.Toolbox.TitleUI._ntBgRoot2.SetActive(NtCurrentTitleType == TitleUI.NtTitleType.Special2);
			}
			if (NtCurrentTitleType == NtTitleType.Special1)
			{
				GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.TITLE_SPECIAL_1, 0f);
			}
			else if (NtCurrentTitleType == TitleUI.NtTitleType.Special2)
			{
				GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.TITLE_SPECIAL_2, 0f);
			}
		}
	}

	public static void setRandomTitleType(List<int> list)
	{
		// Picks only once until OnDestroy clears the flag. Examples: [0,1] gives Special1 or
		// Special2 at random, [1] gives Special2, and null or an empty list gives Special1. The
		// title is reapplied only if the pick differs from the current type.
		if (isSetRandomTitle)
		{
			return;
		}
		isSetRandomTitle = true;
		TitleUI.NtTitleType ntCurrentTitleType = NtCurrentTitleType;
		if (list != null && list.Count > 1)
		{
			// The upper bound of Next is exclusive, so every index from 0 to Count - 1 can be
			// chosen.
			int index = new System.Random().Next(0, list.Count);
			ntCurrentTitleType = (TitleUI.NtTitleType)list[index];
		}
		else if (list != null && list.Count == 1)
		{
			ntCurrentTitleType = (TitleUI.NtTitleType)list[0];
		}
		else
		{
			ntCurrentTitleType = TitleUI.NtTitleType.Special1;
		}
		if (NtCurrentTitleType != ntCurrentTitleType)
		{
			NtCurrentTitleType = ntCurrentTitleType;
			TitleUI.setNtTitle();
		}
	}
}
