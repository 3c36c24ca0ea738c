/*
 * Drives the table screen of a fast competition room. It pages through the competition tables four
 * per page and switches among the table view, a deck-ready view and a result view. It also runs a
 * countdown that can start automatic deck selection. Init, started from onOpen, registers button
 * handlers and OCFastCompetitionManager protocol listeners, waits on a lock counter for the
 * background, friend info and queued invites, then builds the UI; listener callbacks that arrive
 * before isInitFinish are queued by addDelay and replayed by delayCall. Most events funnel into
 * updateUI and stateChangeCallBack, which read room state from the manager singleton and release
 * the JpRoom once play moves past selection, while Update advances the countdown and shows a red
 * warning when the manager reports the network closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Cute;
using Wizard;
using Wizard.RoomMatch;

/// <summary>
/// OnClickSeatItem and OnClickTableItem are the public entry points; each table item receives this
/// instance through its Init call in updateUI, and all room data is read from the
/// OCFastCompetitionManager singleton rather than stored here.
/// </summary>
public class OCFastCompetitionMatchDraw16PlusUI : UIBase, OCFastCompetitionMatchTableInterface {
	
	public UITexture RoomBG;
	public GameObject BtnBack;
	public GameObject BtnRoom;
	public GameObject TimeObj;
	public UILabel TimeDescLabel;
	public UILabel mLabelBtnRoom;
	/// <summary>
	/// updateUI fills gridPage1 with the page before curPageNo (wrapping to the last page),
	/// gridPage2 with the current page, and gridPage3 starting at curPageNo's first index (or 0
	/// when that is past the end) with seat selection applied; with one page only gridPage2 is
	/// filled.
	/// </summary>
	public UIGrid gridPage1;
	public UIGrid gridPage2;
	public UIGrid gridPage3;
	/// <summary>
	/// Moved by the page-turn tweens to x = +980 or -980 and snapped back to zero when each tween
	/// finishes, just before updateUI redraws the grids.
	/// </summary>
	public GameObject pageParent;
	public GameObject BtnPrePage;
	public GameObject BtnNextPage;
	/// <summary>
	/// Receives drag events; the same onDragPage and onDragPageEnd handlers are also attached to
	/// every table item, so dragging over a table turns pages too.
	/// </summary>
	public GameObject BtnDragPage;
	public UILabel mLabelPage;
	public GameObject mPanelPage;
	[SerializeField] private UIButton mPageBtn = null;
	public UILabel TxtNum;
	public UILabel TxtRaceType;
	public UILabel TxtRaceRule;
	public UILabel TxtTalkType;
	
	const string bgName = "bg_mausoleum_1_1";
	
	/// <summary>
	/// Passed to SetSeatSelect on gridPage3 items; initPage resets it to 0 and nothing else in this
	/// class changes it.
	/// </summary>
	private int curChoose = 0;

	/// <summary>
	/// Zero-based page index; the page label shows curPageNo + 1, and every path that sets it wraps
	/// or resets it into 0..totalPageNo-1.
	/// </summary>
	private int curPageNo;
	private int totalPageNo;
	private int mTotalTableNum = 0;
	/// <summary>
	/// Holds the labels "1" to totalPageNo for the page drumroll; it stays empty when there is one
	/// page or none, which keeps OnClickPageBtn from opening the dialog.
	/// </summary>
	private List<string> pageIndexList;
	
	/// <summary>
	/// True while a page-turn tween runs; a second click during that time redraws at once instead
	/// of waiting for the first tween's finish callback.
	/// </summary>
	bool switchingPage = false;
	/// <summary>
	/// Ensures that one drag gesture turns at most one page; cleared only by onDragPageEnd.
	/// </summary>
	bool dragingPage = false;
	
	/// <summary>
	/// Tables shown per page; the page count is the ceiling of table count over this value.
	/// </summary>
	private int MAX_ITEM_PAGE = 4;
	
	[SerializeField] private UILabel m_SortToggleLabel = null;
	[SerializeField] private UIToggle m_SortToggle = null;
	/// <summary>
	/// Counts outstanding async loads and requests started in Init; Init polls IsLocked each frame
	/// and continues only after every Lock has been matched by an Unlock.
	/// </summary>
	private int _lockCnt = 0;
	/// <summary>
	/// Asset paths loaded by this screen, handed to RemoveAssetGroup in onClose.
	/// </summary>
	List<string> assetList = new List<string>();
	/// <summary>
	/// Parallel to delayCallParam: index i of one list pairs with index i of the other, so both
	/// must be added to and cleared together.
	/// </summary>
	List<OCDelayCall> delayCallAfterInitList = new List<OCDelayCall>();
	List<JsonData> delayCallParam = new List<JsonData>();


	/// <summary>
	/// Signature shared by the protocol listener callbacks, letting them be queued unchanged until
	/// Init finishes.
	/// </summary>
	public delegate void OCDelayCall(JsonData data);

	[SerializeField] private OCFastCompetitionMatchTableItem mTableItemPrefab=null;
	[SerializeField] private OCFastCompetitionMatchTableInfoPopup mTableInfoPrefab = null;
	[SerializeField] private OCFastCompetitionBottomDataUI m_BottomUIPrefab = null;
	private OCFastCompetitionBottomDataUI m_BottomUI;
	[SerializeField] private Transform m_BottomTransform = null; 

	[SerializeField]private UILabel _leftTimeLbl = null;
	[SerializeField]private GameObject _mainObj = null;
	[SerializeField]private GameObject _readySingleDeckPrefab = null;
	[SerializeField]private GameObject _readyMultiDeckPrefab = null;
	/// <summary>
	/// Instance of whichever deck-ready prefab initDeckReadView chose; while non-null the deck view
	/// is not rebuilt, and afterJpRoomClear destroys it and clears both UI references.
	/// </summary>
	private GameObject _readyDeckObj;
	private OCFastRoomReadyDeckUI _readySingleDeckUI;
	private OCFastRoomReadyMultiDeckUI _readyMultiDeckUI;
	
	[SerializeField]private GameObject messagePanel = null;
	[SerializeField]private UILabel messageLabel = null;
	[SerializeField] private GameObject logoObj = null;
	
	[SerializeField]private GameObject resultPanel = null;
	/// <summary>
	/// Created lazily by InitResultView; once set, showHideDeckReadyView no longer switches back to
	/// the main table view.
	/// </summary>
	private OCFastCompetitionResult _resultView;
	
	[SerializeField]private GameObject RedWarningObj = null;
	[SerializeField]private UILabel RedWarningLabel = null;
	/// <summary>
	/// Accumulates frame time so Update checks the network state only once per second.
	/// </summary>
	private float timePastRedWarning=0f;
	
	int autoDeckReadyTimeCountDown = 0;//자동덱레디 카운트다운

	[SerializeField] private GameObject tablePanel = null;
	[SerializeField] private GameObject treePanel = null;
	[SerializeField] Transform topRight=null;
	/// <summary>
	/// Created on demand by InitTreeView when the competition has one to four tables.
	/// </summary>
	private OCFastTreeUI _treeView;
	
	/// <summary>
	/// Set only at the end of Init; listener callbacks test it to decide between running now and
	/// being queued through addDelay.
	/// </summary>
	public bool isInitFinish=false;
	public bool isIniting = false;
	
	/// <summary>
	/// Toggles between the table view (_mainObj) and the deck-ready view, creating the deck view on
	/// first use and updating the room button label; in FINISH state the label is overwritten
	/// afterwards.
	/// </summary>
	private void showHideDeckReadyView() {
		setTopRight(true, true);
		if (_mainObj.activeSelf) {
			ShowDeckReadView();
			_mainObj.SetActive(false);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_205");
		} else if (_resultView == null) {
			hideDeckReadView();
			_mainObj.SetActive(true);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_206");
		}
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_224");
		}
	}
	
	/// <summary>
	/// Creates the deck view if needed, then brings it back to the origin, undoing the off-screen
	/// offset applied by hideDeckReadView.
	/// </summary>
	private void ShowDeckReadView() {
		initDeckReadView();
		if (_readyDeckObj != null) {
			_readyDeckObj.transform.localPosition = new Vector3(0, 0, 0);
			_readyDeckObj.SetActive(true);
		}
		
	}
	/// <summary>
	/// Builds the deck-ready view once: CompetitionRuleReal equal to 1 picks the single-deck
	/// prefab, any other value the multi-deck prefab, and the matching UI component is initialised.
	/// </summary>
	private void initDeckReadView() {
		if (_readyDeckObj == null) {
			if (OCFastCompetitionManager.GetInstance().CompetitionRuleReal == 1) {
				_readyDeckObj = NGUITools.AddChild(base.gameObject, _readySingleDeckPrefab);
				_readySingleDeckUI = _readyDeckObj.GetComponent<OCFastRoomReadyDeckUI>();
				// The recovery flag set by checkJpRoomRcover is passed on once and cleared, so
				// only the next created deck view starts in recovery mode.
				if (isJpRevcover) {
					_readySingleDeckUI.isRecoveryRoom = isJpRevcover;
					isJpRevcover = false;
				}
				_readySingleDeckUI.Initialize();
			} else {
				_readyDeckObj = NGUITools.AddChild(base.gameObject, _readyMultiDeckPrefab);
				_readyDeckObj.SetActive(true);
				_readyMultiDeckUI = _readyDeckObj.GetComponent<OCFastRoomReadyMultiDeckUI>();
				if (isJpRevcover) {
					_readyMultiDeckUI.isRecoveryRoom = isJpRevcover;
					isJpRevcover = false;
				}
				_readyMultiDeckUI.gameObject.SetActive(true);
				_readyMultiDeckUI.Initialize();
			}
		}
	}
	/// <summary>
	/// Moves the deck view to x = 2000 instead of deactivating it, so the object and its components
	/// stay alive and initDeckReadView will not rebuild it.
	/// </summary>
	private void hideDeckReadView() {
		if (_readyDeckObj != null) {
			_readyDeckObj.transform.localPosition = new Vector3(2000, 0, 0);
		}
	}


	/// <summary>
	/// One-time layout: on IsIphoneX it moves the corner buttons and timer outward, and on that
	/// device or a screen matching IsBlow1_5Rate it widens the background to 1800.
	/// </summary>
	public override void onFirstStart() {
		if (UIManager.IsIphoneX) {
			BtnBack.transform.localPosition = new Vector3(-630, BtnBack.transform.localPosition.y, BtnBack.transform.localPosition.z);
			BtnRoom.transform.localPosition = new Vector3(623, BtnRoom.transform.localPosition.y, BtnRoom.transform.localPosition.z);
			TimeObj.transform.localPosition = new Vector3(623, TimeObj.transform.localPosition.y, TimeObj.transform.localPosition.z);
			RoomBG.width = 1800;
		} else if (UIManager.IsBlow1_5Rate()) {
			RoomBG.width = 1800;
		}
		// If the system text is not a number, TryParse leaves the countdown at 0, so each
		// auto-ready countdown started later begins at zero.
		int.TryParse(Data.SystemText.Get("Nt_Offline_219"), out autoDeckReadyTimeCountDown);
		IsShowFooterMenu = false;
		UIManager.GetInstance ().ShowFooterMenu(false);
		RedWarningLabel.text = Data.SystemText.Get("Nt_Offline_244");
        // The logo prefab is instantiated under logoObj and reset to unit position and scale so it
        // takes the parent's placement.
        GameObject _logoObj = UnityEngine.Object.Instantiate<GameObject>(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastLogo", false, false));
        _logoObj.transform.parent = this.logoObj.transform;
        _logoObj.transform.localPosition = new Vector3(0, 0, 0);
        _logoObj.transform.localScale = new Vector3(1, 1, 1);
		UIManager.GetInstance().AttachAtlas(_logoObj);
		OCFastCompetitionManager.GetInstance().addOCFastNetStatus(topRight,Vector3.zero);
		
		base.onFirstStart();
	}

	/// <summary>
	/// StartCoroutine runs Init up to its first yield before the next lines run; the timer is then
	/// set from the manager's remaining seconds for the current room state.
	/// </summary>
	protected override void onOpen() {
		base.onOpen();
		
		StartCoroutine(Init());
		OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
		setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
	}
	
	/// <summary>
	/// Every Lock must be paired with exactly one Unlock, normally in a completion callback; an
	/// unmatched Lock leaves Init waiting forever.
	/// </summary>
	public void Lock()
	{
		_lockCnt += 1;
	}
	
	public void Unlock()
	{
		_lockCnt -= 1;
	}
	
	private bool IsLocked()
	{
		return 0 < _lockCnt;
	}
	
	/// <summary>
	/// Two-phase setup. First it starts the background load, the friend info request and one invite
	/// per queued friend, each guarded by Lock. It then waits until all have unlocked, builds the
	/// bottom UI and pages, applies room state, opens or releases the JpRoom, and replays queued
	/// callbacks. Last it starts the watch polling and the result check.
	/// </summary>
	private IEnumerator Init() {
		// Prevents a second concurrent Init when the screen is reopened while one is still
		// running.
		if (isIniting) {
			yield break;
		}
		isInitFinish = false;
		isIniting = true;
		
		initEventListener();
		m_SortToggleLabel.text = Data.SystemText.Get("Nt_Offline_242");
		m_SortToggle.value=OCFastCompetitionManager.GetInstance().IsSortTableOn;
		// Listener that writes the toggle state into the manager and redraws; OnChangeSortToggle
		// ignores changes that already match the manager value.
		EventDelegate.Add(m_SortToggle.onChange,()=>{
			OnChangeSortToggle();
		});
		
		// 배경.
		ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;
		string bgAssetPath = resMgr.GetAssetTypePath(bgName, ResourcesManager.AssetLoadPathType.StoryBackground);
		assetList.Add(bgAssetPath);
		// The load callback both assigns the texture and calls Unlock, so Init cannot pass its
		// wait before the background is set.
		Lock();
		resMgr.StartCoroutine_LoadAssetGroupAsync(bgAssetPath, delegate() {
			RoomBG.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(bgName, ResourcesManager.AssetLoadPathType.StoryBackground, true), true, false) as Texture;
			Unlock();
		});
		//取得友好信息
		FriendInfoTask task = new FriendInfoTask();
		task.SetParameter();
		Lock();
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,delegate (NetworkTask.ResultCode a) {
			Unlock();
		}, null, null, true, false, true, true));
		// The i-th queued friend is passed i + 2 as the second argument, so the first friend gets
		// 2 and the second 3; each Unlock comes from that invite's completion callback.
		for (int i = 0; i < OCFastCompetitionManager.GetInstance().inivteFriend.Count; i++) {
			Lock();
			UserFriend userFriend = OCFastCompetitionManager.GetInstance().inivteFriend[i];
			OCFastCompetitionManager.GetInstance().InviteCompetitor(userFriend.viewerId,i+2,true,delegate() {
				Unlock();
			});
			
		}
		// Emptied right after sending, so a later Init does not send the same invites again.
		OCFastCompetitionManager.GetInstance().inivteFriend.Clear();

		// Yields one frame at a time until _lockCnt drops back to zero.
		while (IsLocked()) {
			yield return null;
		}
		OCFastCompetitionBottomDataUI tBottomUI = GameObject.Instantiate (m_BottomUIPrefab);
		tBottomUI.transform.parent = m_BottomTransform;
		tBottomUI.transform.localPosition = Vector3.zero;
		tBottomUI.transform.localScale = Vector3.one;
		if (UIManager.IsIphoneX) {
			tBottomUI.transform.localPosition = new Vector3(-145, 0);
		}
		// The bottom UI's own Init coroutine finishes before the watch state is checked and the
		// pages are built.
		yield return StartCoroutine(tBottomUI.Init(true));
		OCFastCompetitionManager.GetInstance().checkWatchState();
		// initUI sets the page count and arrows, updateUI fills the grids and message, and
		// stateChangeCallBack applies timer, button and JpRoom handling for the current state, in
		// that order.
		initUI();
		updateUI();
		stateChangeCallBack();
		// With a live connect controller, a spectator or a player whose table has finished battle
		// releases the JpRoom; anyone else returns to the deck-ready view and, in SELECT state,
		// starts the auto-ready countdown.
		if (RoomBase.IsConnectControllerActive()) {
			OCFastCompetitionTable tableInfo = OCFastCompetitionManager.GetInstance().getTableInfoByViewId(PlayerStaticData.UserViewerID);
			if (OCFastCompetitionManager.GetInstance().IsWatchBattle
				|| (tableInfo != null && tableInfo.IsTableFinishBattle())
				) {
				// The connection is reset only for a player; a spectator goes straight to
				// releasing the room.
				if (!OCFastCompetitionManager.GetInstance().IsWatchBattle) {
					UIManager.GetInstance().StartCoroutine(RoomBase.ConnectController.ReSetConnectCoroutine());
				}
				OCFastCompetitionManager.GetInstance().releaseJpRoom();
				setTopRight(false, true);
			} else {
				// In SELECT state the full auto-ready countdown restarts; when it reaches zero
				// updateLeftTime starts automatic deck selection.
				if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT) {
					isNeedAutoReady = true;
					setLeftTime(autoDeckReadyTimeCountDown);
				}
				showHideDeckReadyView();
			}
		} else {
			if (OCFastCompetitionManager.GetInstance().IsWatchBattle) {
				setTopRight(false, true);
			}
		}
		
		// In FINISH state only the room button stays visible, with the finished label, and the
		// timer is hidden.
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			setTopRight(true, false);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_224");
		}
		UIManager.GetInstance().OnReadyViewScene();
		
		// From here on listener callbacks run immediately; delayCall then replays those that were
		// queued during setup.
		isInitFinish = true;
		delayCall();

		// The poll interval comes from system text, with 5 seconds used when that text is not a
		// number.
		int sec = 5;
		if (int.TryParse(Data.SystemText.Get("Nt_Offline_139"), out sec)) {
			watchUpdateTime = sec;
		} else {
			watchUpdateTime = 5;
		}
		// Polling starts only when the manager reports the player is not in the competition;
		// otherwise room updates arrive through the protocol listeners.
		if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()) {
			updateWatchCor = StartCoroutine(UpdateWatchData());
		}
		startCheckIsShowResult();

		OCFastEffectManager.GetInstance().effectDelayCall();

		isIniting = false;
	}

	/// <summary>
	/// Returns early when the toggle already matches the manager, so setting the value in Init does
	/// not cause a redraw.
	/// </summary>
	private void OnChangeSortToggle() {
		if (m_SortToggle.value == OCFastCompetitionManager.GetInstance().IsSortTableOn) {
			return;
		}
		OCFastCompetitionManager.GetInstance().IsSortTableOn = m_SortToggle.value;
		updateUICallBack();
	}
	
	/// <summary>
	/// Handle of the running poll loop; null means no loop is running, and the callbacks test it
	/// before starting or stopping one.
	/// </summary>
	Coroutine updateWatchCor=null;
	float watchUpdateTime = 5f;
	/// <summary>
	/// True between a pause and a resume of the countdown; refreshTimeDescLabel and
	/// OnApplicationPause check it.
	/// </summary>
	bool isPausing = false;
	
	/// <summary>
	/// Sends a room info request every watchUpdateTime seconds without waiting for the previous
	/// reply. A successful reply updates the manager and fires ROOM_INFO, and the loop stops once
	/// results exist in FINISH state. A failure or an error code stops the loop and shows a dialog.
	/// </summary>
	private IEnumerator UpdateWatchData() {
		while (true) {
			OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
			OCFastCompetitionRoomInfoTask task = new OCFastCompetitionRoomInfoTask();
			task.SetParameter(manager.OCFastRoomId, 0);
			task.SkipAllCuteResultCodeCheckErrorPopup();
			task.SkipCuteTimeOutPopup();
			task.SkipCuteHttpStatusErrorPopup();
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,delegate (NetworkTask.ResultCode a) {
				manager.UpdateWatchRoomInfo(false);
				manager.callProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, null);
				// Results are shown only when finish data exists, the room is in FINISH state, and
				// the loop is still active, so a late reply after the loop stopped does nothing.
				if (manager.OCFastCompetitorFinishDic.Keys.Count > 0 
					&& manager.RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH 
					&& updateWatchCor != null) {
					if (OCFastCompetitionManager.GetInstance().IsCanShowResult()) {
						showHideResult(true);
					}
					StopCoroutine(updateWatchCor);
					updateWatchCor = null;
				}
			},delegate(NetworkTask.ResultCode a) {
				if (updateWatchCor != null) {
					StopCoroutine(updateWatchCor);
					updateWatchCor = null;
					
					SystemText sysTxt = Data.SystemText;
					DialogBase d = UIManager.GetInstance().CreateDialogClose(false);
					d.SetTitleLabel(sysTxt.Get("Nt_Error_001"));
					d.SetText(sysTxt.Get("Nt_Offline_163"), false);
					d.AddButton(DialogBase.ButtonType.Blue, true, Data.SystemText.Get("Nt_Error_004"));
					d.AddButton(DialogBase.ButtonType.Gray, true, Data.SystemText.Get("Nt_Offline_162"));
					d.SetPanelDepth(9999);
					d.onPushButton1 += delegate() {
						if (updateWatchCor == null) {
							updateWatchCor = StartCoroutine(UpdateWatchData());
						}
					};
					d.onPushButton2 += delegate() {
						leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
					};
					d.OnClose = delegate() {
						if (updateWatchCor == null) {
							updateWatchCor = StartCoroutine(UpdateWatchData());
						}
					};
				}
			}, delegate(int code) {
				if (updateWatchCor != null) {
					StopCoroutine(updateWatchCor);
					updateWatchCor = null;
					var d = Wizard.ErrorDialog.Dialog.Create(code);
					d.OnClose = delegate() {
						if (code == 99701) {
							leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
						}
					};
				}
			},true, false, false, true));
			// The wait does not depend on the request, so slow replies can overlap with later
			// requests.
			yield return new WaitForSeconds(watchUpdateTime);
		}
	}

	private void startCheckIsShowResult() {
		StartCoroutine(checkIsShowResultCo());
	}
	
	/// <summary>
	/// Waits one second before asking the manager whether results can be shown, then opens them
	/// with force.
	/// </summary>
	private IEnumerator checkIsShowResultCo() {
		yield return new WaitForSeconds(1);
		if (OCFastCompetitionManager.GetInstance().IsCanShowResult()) {
			showHideResult(true);
		}
	}

	/// <summary>
	/// When showing, the panel is activated only if the result view could be created.
	/// </summary>
	private void ShowHideResultView(bool isShow) {
		if (isShow) {
			InitResultView();
			if (_resultView != null) {
				resultPanel.SetActive(true);
			}
		} else {
			resultPanel.SetActive(false);
		}
	}
	private void InitResultView() {
        if (_resultView == null) {
            GameObject resultObj = UnityEngine.Object.Instantiate<GameObject>(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastCompetitionResult", false, false));
            resultObj.transform.parent = resultPanel.transform;
            resultObj.transform.localPosition = new Vector3(0, 0, 0);
            resultObj.transform.localScale = new Vector3(1, 1, 1);
			_resultView = resultObj.GetComponent<OCFastCompetitionResult>();
		}
	}
	/// <summary>
	/// Shows results when the main view is active or showing is forced; otherwise hides results and
	/// restores the main view, swapping the room button label each way.
	/// </summary>
	private void showHideResult(bool isForceShow=false) {
		if (_mainObj.activeSelf || isForceShow) {
			ShowHideResultView(true);
			_mainObj.SetActive(false);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_205");
		} else {
			ShowHideResultView(false);
			_mainObj.SetActive(true);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_224");
		}
	}
	
	/// <summary>
	/// Loads and parents the tree prefab once under treePanel with unit position and scale.
	/// </summary>
	private void InitTreeView() {
		if (_treeView == null) {
            GameObject treeObj = UnityEngine.Object.Instantiate<GameObject>(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastTreeUI", false, false));
            treeObj.transform.parent = treePanel.transform;
            treeObj.transform.localPosition = new Vector3(0, 0, 0);
            treeObj.transform.localScale = new Vector3(1, 1, 1);
			_treeView = treeObj.GetComponent<OCFastTreeUI>();
		}
	}
	/// <summary>
	/// Replaces the table panel with the tree panel when the tree view exists; nothing here
	/// switches back.
	/// </summary>
	private void ShowTreeView() {
		InitTreeView();
		if (_treeView != null) {
			treePanel.SetActive(true);
			tablePanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Runs the queued callbacks in queue order, each with its saved JsonData, then empties both
	/// lists.
	/// </summary>
	private void delayCall() {
		if (delayCallAfterInitList != null && delayCallAfterInitList.Count > 0) {
			for (int i = 0; i < delayCallAfterInitList.Count; i++) {
				delayCallAfterInitList[i](delayCallParam[i]);
			}
		}
		delayCallAfterInitList.Clear();
		delayCallParam.Clear();
	}
	/// <summary>
	/// Skips a callback already in the queue: delegates to the same method on the same instance
	/// compare equal, so repeats keep only the first queued data.
	/// </summary>
	private void addDelay(OCDelayCall delayCall,JsonData param=null) {
		if (delayCallAfterInitList.IndexOf(delayCall) == -1) {
			delayCallAfterInitList.Add(delayCall);
			delayCallParam.Add(param);
		}
	}

	private void initUI() {
	  	initPage();
	}
	
	/// <summary>
	/// Page count is the ceiling of tables over MAX_ITEM_PAGE: 10 tables give 10/4 = 2 plus Min(1,
	/// 2) = 1, so 3 pages; 8 tables give 2 plus 0; 0 tables give 0.
	/// </summary>
	private void initPage() {
		curPageNo = 0;
		curChoose = 0;
		mTotalTableNum = OCFastCompetitionManager.GetInstance().GetTotalTableNum();
		totalPageNo = mTotalTableNum/MAX_ITEM_PAGE + Math.Min(1, mTotalTableNum % MAX_ITEM_PAGE);
		initPageIndexList();
		
		if (totalPageNo > 1) {
			BtnPrePage.SetActive(true);
			BtnNextPage.SetActive(true);
		} else {
			BtnPrePage.SetActive(false);
			BtnNextPage.SetActive(false);
		}
	}
	
	/// <summary>
	/// Rebuilds the list in place, so the drumroll labels always match the current page count.
	/// </summary>
	private void initPageIndexList()
	{
		if (pageIndexList == null) {
			pageIndexList = new List<string>();	
		}
		
		pageIndexList.Clear ();
		
		if (totalPageNo > 1) {
			for (int i = 1; i <= totalPageNo; ++i)
			{
				pageIndexList.Add (i.ToString());
			}
		}
	}
	
	/// <summary>
	/// Handlers are assigned with "=" and EventDelegate.Set, so calling this again replaces them
	/// rather than adding duplicates.
	/// </summary>
	private void initEventListener() {
		UIEventListener.Get(BtnPrePage).onClick = this.onClickPrevPage;
		UIEventListener.Get(BtnNextPage).onClick = this.onClickNextPage;
		UIEventListener.Get(BtnDragPage).onDrag = this.onDragPage;
		UIEventListener.Get(BtnDragPage).onDragEnd = this.onDragPageEnd;
		UIEventListener.Get(BtnBack).onClick=this.onClickBack;
		UIEventListener.Get(BtnRoom).onClick=this.onClickRoom;
		EventDelegate.Set(mPageBtn.onClick, () => {
			OnClickPageBtn();
		});
		// Room info, invite, match and competitor changes all go to updateUICallBack;
		// removeListener must unregister the same pairs.
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateUICallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.RECEIVE_INVITE, updateUICallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.RANDOM_MATCH, updateUICallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, updateUICallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, updateUICallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.CREATE_JP_ROOM, createJpRoomCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.ENTER_JP_ROOM, enterJpRoomCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.FINISH_OCFAST, finishOCFastCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, jpRoomDisconnectCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT, pauseTimeCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT, resumeTimeCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.FORCE_UPDATE_WATCHDATA, forceUpdateWatchDataCallBack);
		OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.FORCE_RELASE_JPROOM, forceCloseJpRoomCallBack);
		
		// Cleared again by removeListener.
		OCFastCompetitionManager.GetInstance().isOCFast16InitEvent = true;
	}
	
	/// <summary>
	/// After FINISH the player leaves at once; before that a confirmation dialog must be accepted
	/// first.
	/// </summary>
	private void onClickBack(GameObject btn) {
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
		} else {
			SystemText sysTxt = Data.SystemText;
			DialogBase d = UIManager.GetInstance().CreateDialogClose(false);
			d.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			d.SetText(sysTxt.Get("Nt_Offline_069"), false);
			d.onPushButton1 +=()=>{
				leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
			};
		}
	}

	/// <summary>
	/// Clears effects and sends RETIRE, then releases the JpRoom; the manager's LeaveRoom waits in
	/// startLeaveCor until the connect controller has shut down.
	/// </summary>
	private void leave(bool isNeedEmit = true) {
		OCFastEffectManager.GetInstance().ClearAllOCEffect (true);
		OCFastCompetitionManager.GetInstance().EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.RETIRE);
		releaseJpRoom();
		StartCoroutine(startLeaveCor(false));
	}

	/// <summary>
	/// Tells each deck UI to exit and close, hides the deck view, and schedules its destruction for
	/// after the controller goes inactive; nothing happens when no controller is active.
	/// </summary>
	private void releaseJpRoom() {
		isPausing = false;
		if(RoomBase.IsConnectControllerActive())
		{
			if (_readySingleDeckUI != null) {
				_readySingleDeckUI.ExitRoomNt();
				_readySingleDeckUI.onClose();
				_readySingleDeckUI = null;
			}
			if (_readyMultiDeckUI != null) {
				_readyMultiDeckUI.ExitRoomNt();
				_readyMultiDeckUI.onClose();
				_readyMultiDeckUI = null;
			}
			if (_readyDeckObj != null) {
				hideDeckReadView();
				StartCoroutine(afterJpRoomClear());
			}

			// Both references were just cleared above, so room info cleanup starts whenever a
			// controller was active.
			if (_readySingleDeckUI == null && _readyMultiDeckUI == null) {
				StartCoroutine(DestroyRoomInfoCo());
			}
		}
	}
	/// <summary>
	/// Waits for the manager to finish closing the room, then for the own controller's API call to
	/// end, before destroying the room info; isClosingRoom is reset on every path.
	/// </summary>
	private IEnumerator DestroyRoomInfoCo() {
		while (OCFastCompetitionManager.GetInstance().isClosingRoom) {
			yield return null;
		}
		// Checked again after the wait because a deck view may have been created in the meantime,
		// in which case the room info is kept.
		if (_readySingleDeckUI == null && _readyMultiDeckUI == null) {
			yield return new WaitWhile(()=>
			{
				return (RoomBase.IsConnectControllerActive() && RoomBase.ConnectController.OwnCtrl != null 
					&& RoomBase.ConnectController.OwnCtrl.IsConnectingAPI);
			});
			RoomBase.DestroyMyRoomInfo();
			// a battle room whose agent is already gone (destroyed when the table was decided) is dropped too
			if (RoomBase.IsConnectControllerActive() && RoomBase.ConnectController.NetworkAgent == null) {
				RoomBase.OnSoftwareReset();
			}
		}
		OCFastCompetitionManager.GetInstance().isClosingRoom = false;
		yield return null;
	}

	/// <summary>
	/// Destroys the deck object only after the connect controller goes inactive; without an active
	/// controller this runs at once, and the next initDeckReadView then builds a fresh view.
	/// </summary>
	private IEnumerator afterJpRoomClear() {
		while (true) {
			if (!RoomBase.IsConnectControllerActive()) {
				break;
			}
			yield return null;
		}
		if (_readyDeckObj != null) {
			UnityEngine.Object.Destroy(_readyDeckObj);
			_readyDeckObj = null;
			_readyMultiDeckUI = null;
			_readySingleDeckUI = null;
		}
	}
	
	/// <summary>
	/// Holds off LeaveRoom until the connect controller has gone, then clears effects again.
	/// </summary>
	private IEnumerator startLeaveCor(bool isNeedEmit = true) {
		while (true) {
			if (!RoomBase.IsConnectControllerActive()) {
				break;
			}
			yield return null;
		}
		OCFastCompetitionManager.GetInstance().LeaveRoom(isNeedEmit);
		OCFastEffectManager.GetInstance().ClearAllOCEffect (true);

	}

	/// <summary>
	/// In FINISH state the button toggles results; otherwise it toggles the deck view, first asking
	/// the manager for a JpRoom when no controller exists and toggling once that completes.
	/// </summary>
	private void onClickRoom(GameObject btn) {
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			showHideResult();
		} else {
			if (RoomBase.IsConnectControllerActive()) {
				showHideDeckReadyView();
			} else {
				OCFastCompetitionManager.GetInstance().JPRoom(showHideDeckReadyView);
			}
		}
	}
	/// <summary>
	/// Steps back one page, wrapping from 0 to the last page, then slides pageParent 980 to the
	/// right; the finish callback resets the position and redraws.
	/// </summary>
	private void onClickPrevPage(GameObject btn) {
		if (totalPageNo <= 1) return;
		
		curPageNo--;
		if (curPageNo < 0) curPageNo = totalPageNo - 1;
		// A click during a running tween redraws for the page the previous tween was heading to
		// before this tween restarts from zero.
		if (switchingPage) updateUI();

		switchingPage = true;
		
		pageParent.transform.localPosition = Vector3.zero;
		
		float duration = 0.3f;
		TweenPosition.Begin(pageParent, duration, new Vector3(980,0,0)).SetOnFinished(()=>
		{
			switchingPage = false;
			pageParent.transform.localPosition = Vector3.zero;
			updateUI();
		});

	}
	private void onClickNextPage(GameObject btn) {
		if (totalPageNo <= 1) return;

		curPageNo++;
		if (curPageNo >= totalPageNo) curPageNo = 0;
		if (switchingPage) updateUI();

		switchingPage = true;
		
		pageParent.transform.localPosition = Vector3.zero;
		
		float duration = 0.3f;
		TweenPosition.Begin(pageParent, duration, new Vector3(-980,0,0)).SetOnFinished(()=>
		{			
			switchingPage = false;
			pageParent.transform.localPosition = Vector3.zero;
			updateUI();
		});
	}
	
	/// <summary>
	/// Available only with two or more pages; the index reported by the drumroll is kept and
	/// applied through setPage when the decision button is pressed.
	/// </summary>
	private void OnClickPageBtn() {
        if ( pageIndexList != null && 1 < pageIndexList.Count)
		{
			int selectIndex = curPageNo;
			Action<int> onValueChanged = (i) =>
			{
				selectIndex = i;
			};
			var dialog = Wizard.DrumrollDialog.Create(this.pageIndexList, curPageNo, onValueChanged);
			dialog.SetTitleLabel (Data.SystemText.Get("Nt_Offline_216"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			dialog.onPushButton1 = ()=>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				this.setPage(selectIndex);
			};
		}
	}
	
	/// <summary>
	/// Does nothing with one page or none; an index outside 0..totalPageNo-1 falls back to the
	/// first page.
	/// </summary>
	private void setPage (int page)
	{
		if (totalPageNo <= 1) return;
		
		curPageNo = page;
		if (curPageNo >= totalPageNo || curPageNo < 0) curPageNo = 0;
		
		updateUI ();
	}
	
	/// <summary>
	/// A drag with negative x turns to the next page and any other drag to the previous one; later
	/// drag events are ignored until onDragPageEnd.
	/// </summary>
	private void onDragPage(GameObject btn, Vector2 delta)
	{
		if (dragingPage)
			return;

		dragingPage = true;
		
		if (delta.x < 0.0f)
		{
			onClickNextPage(null);
		}
		else
		{
			onClickPrevPage(null);
		}
	}
	
	private void onDragPageEnd(GameObject btn)
	{
		dragingPage = false;
	}
	
	/// <summary>
	/// Redraws and reapplies state once Init is done; earlier calls are queued so the grids are not
	/// built before initPage.
	/// </summary>
	void updateUICallBack(JsonData data = null){
		if (isInitFinish) {
			updateUI();
			stateChangeCallBack(data);
		} else {
			addDelay(updateUICallBack, data);
		}
	}

	/// <summary>
	/// Cancels auto-ready and closes the deck UIs; with a controller it toggles the view and waits
	/// for the controller to stop before destroying the deck object, without one it destroys it at
	/// once.
	/// </summary>
	void jpRoomDisconnectCallBack(JsonData data = null) {
		isNeedAutoReady = false;
		if(RoomBase.IsConnectControllerActive()){
			if (_readySingleDeckUI != null) {
				_readySingleDeckUI.ExitRoomNt();
				_readySingleDeckUI.onClose();
				_readySingleDeckUI = null;
			}
			if (_readyMultiDeckUI != null) {
				_readyMultiDeckUI.ExitRoomNt();
				_readyMultiDeckUI.onClose();
				_readyMultiDeckUI = null;
			}
			if (_readyDeckObj != null) {
				showHideDeckReadyView();
				StartCoroutine(afterJpRoomClear());
			}
		} else {
			StartCoroutine(afterJpRoomClear());
		}
	}

	/// <summary>
	/// Stops the deck UIs' automatic readiness, marks the countdown paused, zeroes the timer, and
	/// refreshes both labels to show the waiting text.
	/// </summary>
	void pauseTimeCallBack(JsonData data = null) {
		if(RoomBase.IsConnectControllerActive()){
			if (_readySingleDeckUI != null) {
				_readySingleDeckUI.setIsNeedAutoNt(false);
			}
			if (_readyMultiDeckUI != null) {
				_readyMultiDeckUI.setIsNeedAutoNt(false);
			}
		}
		
		isPausing = true;
		isNeedAutoReady = false;
		setLeftTime(0);
		refreshTimeDescLabel();
		refreshLabelBtnRoomSpecial();
	}
	/// <summary>
	/// Resuming restarts the full auto-ready countdown rather than the time left at the pause.
	/// </summary>
	void resumeTimeCallBack(JsonData data = null) {
		isPausing = false;
		isNeedAutoReady = true;
		setLeftTime(autoDeckReadyTimeCountDown);
		refreshTimeDescLabel();
	}
	/// <summary>
	/// Restarts polling only when no loop is running, so repeated events never start two loops.
	/// </summary>
	void forceUpdateWatchDataCallBack(JsonData data = null) {
		if (updateWatchCor == null) {
			updateWatchCor = StartCoroutine(UpdateWatchData());
		}
	}
	
	/// <summary>
	/// Releases through this screen when a deck UI exists, otherwise only through the manager.
	/// </summary>
	void forceCloseJpRoomCallBack(JsonData data = null) {
		if (_readySingleDeckUI != null || _readyMultiDeckUI != null) {
			releaseJpRoom();
		} else {
			OCFastCompetitionManager.GetInstance().releaseJpRoom();
		}
	}
	/// <summary>
	/// Results are checked one second later through checkIsShowResultCo.
	/// </summary>
	void finishOCFastCallBack(JsonData data = null) {
		startCheckIsShowResult();
	}
	/// <summary>
	/// Applies the current room state to the timer, the top-right controls and the on-screen chat.
	/// The local action releases the JpRoom and, if the deck view is showing, toggles back to the
	/// table view.
	/// </summary>
	void stateChangeCallBack(JsonData data = null) {
		Action a = delegate() {
			if (_readySingleDeckUI != null || _readyMultiDeckUI != null) {
				releaseJpRoom();
			} else {
				OCFastCompetitionManager.GetInstance().releaseJpRoom();
			}
			if (!_mainObj.activeSelf) {
				showHideDeckReadyView();
			}
		};
		// FINISH releases the room and shows only the room button with a zeroed timer; BATTLE
		// releases it, shows the manager's remaining time and hides the button.
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			a();
			setTopRight(true, false);
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_224");
			setLeftTime(0);
		} else if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.BATTLE) {
			a();
			OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
			setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
			setTopRight(false, true);
		} else {
			if (OCFastCompetitionManager.GetInstance().RoomState != (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT) {
				OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
				setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
			} else {
				// In SELECT state the timer is zeroed only for a message whose "url" field equals
				// the literal tested here; other messages leave the running countdown untouched.
				if (data != null && data.Keys.Contains("url") && data["url"].ToString() == "stateChage") {
					setLeftTime(0);
				}
			}
			// A player whose table round has finished is taken out of the room and loses the room
			// button; otherwise the button shows for players and is hidden for spectators.
			if (OCFastCompetitionManager.GetInstance().IsPlayerInTableAndRoundFinish(PlayerStaticData.UserViewerID)) {
				a();
				setTopRight(false, true);
			} else {
				setTopRight(!OCFastCompetitionManager.GetInstance().IsWatchBattle, true);
			}
		}

		// Spectators lose the timer unless the player's table has won, and get the chat UI only
		// while talk is allowed and the room is not finished; players have it removed except in
		// FINISH state.
		if (OCFastCompetitionManager.GetInstance().IsWatchBattle) {
			if (!OCFastCompetitionManager.GetInstance().IsPlayerInTableWin(PlayerStaticData.UserViewerID)) {
				TimeObj.SetActive(false);
			}

			if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen && OCFastCompetitionManager.GetInstance().RoomState != (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
				OCFastCompetitionDanmakuUI.LoadUI();
			} else {
				OCFastCompetitionDanmakuUI.RemoveUI();
			}
		} else {
			if (OCFastCompetitionManager.GetInstance().RoomState != (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
				OCFastCompetitionDanmakuUI.RemoveUI();
			}
		}
	}

	/// <summary>
	/// Every visibility change also refreshes the timer caption and the room button label, keeping
	/// them consistent with the current state.
	/// </summary>
	private void setTopRight(bool btnvisible, bool timeVisible = true) {
		BtnRoom.SetActive(btnvisible);
		TimeObj.SetActive(timeVisible);
		refreshTimeDescLabel();
		refreshLabelBtnRoomSpecial();
	}

	/// <summary>
	/// Overrides the room button label only when no deck view exists, the room is in SELECT state,
	/// the countdown is at zero and the manager says to show waiting; otherwise the label is left
	/// as it was.
	/// </summary>
	private void refreshLabelBtnRoomSpecial() {
		if (_readyDeckObj == null
			&& OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT
			&& timeLeftCount <= 0
			&& OCFastCompetitionManager.GetInstance().IsShowWaiting(PlayerStaticData.UserViewerID)
			) {
			mLabelBtnRoom.text=Data.SystemText.Get("Nt_Offline_272");
		}
	}

	/// <summary>
	/// While paused the waiting caption is shown; in SELECT state with the timer at zero it depends
	/// on IsShowWaiting, and any other case uses the default caption.
	/// </summary>
	private void refreshTimeDescLabel() {
		if (!isPausing) {
			if(OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT 
				&& timeLeftCount <= 0) {
				if (OCFastCompetitionManager.GetInstance().IsShowWaiting(PlayerStaticData.UserViewerID)) {
					TimeDescLabel.text=Data.SystemText.Get("Nt_Offline_264");
				} else {
					TimeDescLabel.text=Data.SystemText.Get("Nt_Offline_237");
				}
			} else {
				TimeDescLabel.text=Data.SystemText.Get("Nt_Offline_204");
			}
		} else {
			TimeDescLabel.text=Data.SystemText.Get("Nt_Offline_264");
		}
	}

	/// <summary>
	/// Opens the room view and starts the auto-ready countdown once Init is done; earlier calls are
	/// queued.
	/// </summary>
	void createJpRoomCallBack(JsonData data = null){
		if (isInitFinish) {
			onClickRoom(null);
			isNeedAutoReady = true;
			setLeftTime(autoDeckReadyTimeCountDown);
			
		} else {
			addDelay(createJpRoomCallBack, data);
		}
	}

	void enterJpRoomCallBack(JsonData data = null){
		if (isInitFinish) {
			onClickRoom(null);
			isNeedAutoReady = true;
			setLeftTime(autoDeckReadyTimeCountDown);
		} else {
			addDelay(enterJpRoomCallBack, data);
		}
	}
	
	/// <summary>
	/// Recomputes the page count from the manager, clamps curPageNo, fills the three grids, updates
	/// the page label, the message line and spectator timer, and shows the tree view for one to
	/// four tables.
	/// </summary>
	private void updateUI()
	{
		OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
		mTotalTableNum = manager.GetTotalTableNum();
		totalPageNo = mTotalTableNum/MAX_ITEM_PAGE + Math.Min(1, mTotalTableNum % MAX_ITEM_PAGE);
		initPageIndexList();

		TxtNum.text = manager.MaxCompetitor.ToString ();
		TxtRaceType.text = manager.GetCompetitionTypeString();
		
		TxtRaceRule.text = manager.GetCompetitionRuleString();
		TxtTalkType.text = manager.GetCompetitionTalkString();

		//  调整当前页码
		if (curPageNo < 0 || curPageNo >= totalPageNo) curPageNo = 0;
		
		// Example with 10 tables and curPageNo 0: gridPage1 gets (0-1)*4 = -4, which wraps to
		// (3-1)*4 = 8, so it shows tables 9 and 10.
		int pageDataFristIndex = 0;
		if(totalPageNo>1){ 
			int gridPage1ChildCount=gridPage1.transform.childCount;//  第一页 item数量
			for(int i=0;i<gridPage1ChildCount;i++){
				gridPage1.transform.GetChild(i).gameObject.SetActive(false);
			}
			pageDataFristIndex = (curPageNo-1)*MAX_ITEM_PAGE;
			if(pageDataFristIndex<0){
				pageDataFristIndex = (totalPageNo-1)*MAX_ITEM_PAGE;
			}
			// Existing grid children are reused by position and new ones are added only when the
			// grid is short; children past the filled count stay inactive, and items take the
			// 1-based table number.
			for(int i=0;i<MAX_ITEM_PAGE&&pageDataFristIndex<mTotalTableNum&&pageDataFristIndex>=0;i++,pageDataFristIndex++){
				OCFastCompetitionMatchTableItem tableItem;
				if(i<gridPage1ChildCount){
					tableItem=gridPage1.transform.GetChild(i).GetComponent<OCFastCompetitionMatchTableItem>();
				}else{
					tableItem=NGUITools.AddChild(gridPage1.gameObject,mTableItemPrefab.gameObject).GetComponent<OCFastCompetitionMatchTableItem>();
				}
				tableItem.gameObject.SetActive(true);
				tableItem.Init(this, pageDataFristIndex+1);
				tableItem.UpdateUI();

				tableItem.setDrag(onDragPage, onDragPageEnd);
			}
			gridPage1.Reposition();
		} 
		
		int gridPage2ChildCount=gridPage2.transform.childCount;//  第二页 item数量
		for(int i=0;i<gridPage2ChildCount;i++){
			gridPage2.transform.GetChild(i).gameObject.SetActive(false);

		}
		// The current page starts at curPageNo*4; with 10 tables, page 2 covers indexes 8 and 9
		// and stops at the table count.
		pageDataFristIndex = curPageNo*MAX_ITEM_PAGE;
		for(int i=0;i<MAX_ITEM_PAGE&&pageDataFristIndex<mTotalTableNum&&pageDataFristIndex>=0;i++,pageDataFristIndex++){
			OCFastCompetitionMatchTableItem tableItem;
			if(i<gridPage2ChildCount){
				tableItem=gridPage2.transform.GetChild(i).GetComponent<OCFastCompetitionMatchTableItem>();
				
			}else{
				tableItem=NGUITools.AddChild(gridPage2.gameObject,mTableItemPrefab.gameObject).GetComponent<OCFastCompetitionMatchTableItem>();
			}
			tableItem.gameObject.SetActive(true);
			tableItem.Init(this, pageDataFristIndex+1);
			tableItem.UpdateUI();

			tableItem.setDrag(onDragPage, onDragPageEnd);
		}
		gridPage2.Reposition ();

		if (totalPageNo > 1) {
			int gridPage3ChildCount=gridPage3.transform.childCount;//  第三页 item数量
			for(int i=0;i<gridPage3ChildCount;i++){
				gridPage3.transform.GetChild(i).gameObject.SetActive(false);
			}
			// An index at or past the table count falls back to the first table.
			pageDataFristIndex = curPageNo*MAX_ITEM_PAGE;
			if(pageDataFristIndex>=mTotalTableNum){
				pageDataFristIndex=0;
			}
			for(int i=0;i<MAX_ITEM_PAGE&&pageDataFristIndex<mTotalTableNum&&pageDataFristIndex>=0;i++,pageDataFristIndex++){
				OCFastCompetitionMatchTableItem tableItem;
				if(i<gridPage3ChildCount){
					tableItem=gridPage3.transform.GetChild(i).GetComponent<OCFastCompetitionMatchTableItem>();
				}else{
					tableItem=NGUITools.AddChild(gridPage3.gameObject,mTableItemPrefab.gameObject).GetComponent<OCFastCompetitionMatchTableItem>();
				}
				tableItem.gameObject.SetActive(true);
				tableItem.Init(this, pageDataFristIndex+1);
				tableItem.UpdateUI();
				
				tableItem.SetSeatSelect(curChoose,true);

				tableItem.setDrag(onDragPage, onDragPageEnd);
			}
			gridPage3.Reposition ();
		}
				
		// The page label takes the 1-based current page and the total as its two arguments.
		mLabelPage.text = Data.SystemText.Get("Nt_Common_006", "" + (curPageNo + 1), totalPageNo.ToString());
		
		mPageBtn.gameObject.SetActive (totalPageNo > 1);

		messagePanel.SetActive(true);
		// The table finish text is always shown; for a fighting, waiting or disconnected player,
		// or one in the competition who has not won, a status text follows after the spaces.
		OCFastCompetitor competitor = manager.GetCompetitor(PlayerStaticData.UserViewerID);
		if (competitor != null && competitor.PlayerState == (int)OCFastCompetitionManager.OCFAST_PLAYER_STATE.FIGHTING) {
			messageLabel.text = manager.GetCompetitionTableFinishStr() + "      " + Data.SystemText.Get("Nt_Offline_268");
		} else if (competitor != null && competitor.PlayerState == (int)OCFastCompetitionManager.OCFAST_PLAYER_STATE.WAITING) {
			messageLabel.text = manager.GetCompetitionTableFinishStr() + "      " + Data.SystemText.Get("Nt_Offline_274");
		} else if (competitor != null && competitor.PlayerState == (int)OCFastCompetitionManager.OCFAST_PLAYER_STATE.DISCONNECT) {
			messageLabel.text = manager.GetCompetitionTableFinishStr() + "      " + Data.SystemText.Get("Nt_Offline_273");
		} else if(manager.IsInCompetitionButNotWin()){
			messageLabel.text = manager.GetCompetitionTableFinishStr() + "      " + Data.SystemText.Get("Nt_Offline_233");
		} else {
			messageLabel.text = manager.GetCompetitionTableFinishStr();
		}
		if (OCFastCompetitionManager.GetInstance().IsWatchBattle
			&& !OCFastCompetitionManager.GetInstance().IsPlayerInTableWin(PlayerStaticData.UserViewerID)
			) {
			TimeObj.SetActive(false);
		}

		// With one to four tables the tree view replaces the table panel and is refreshed on each
		// redraw.
		if (OCFastCompetitionManager.GetInstance().GetTotalTableNum() > 0 && OCFastCompetitionManager.GetInstance().GetTotalTableNum() <= 4) {
			ShowTreeView();
			if (_treeView != null) {
				_treeView.UpdateUI();
			}
		}
	}

	/// <summary>
	/// Resets the manager's sort flag, stops voices and effects, frees this screen's assets and
	/// emblem and honour resources, and removes all protocol listeners before the base close runs.
	/// </summary>
	protected override void onClose()
	{
		OCFastCompetitionManager.GetInstance().IsSortTableOn=false;
		GameMgr.GetIns().GetSoundMgr().StopVoiceAll(0.5f);
		
		OCFastEffectManager.GetInstance().ClearAllOCEffect (true);

		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);

		Data.Master.EmblemMgr.UnloadEmblemResources();
		Data.Master.NtHonourMgr.UnloadResources();
		removeListener();
		updateWatchCor = null;
		OCFastCompetitionDanmakuUI.RemoveUI();
		
		base.onClose();
	}

	/// <summary>
	/// Removes the listeners again, so a screen destroyed without being closed leaves no callbacks
	/// on the manager.
	/// </summary>
	protected override void OnDestroy()
	{
		removeListener();
	}
	private void removeListener(){
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateUICallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.RECEIVE_INVITE, updateUICallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.RANDOM_MATCH, updateUICallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, updateUICallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, updateUICallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.CREATE_JP_ROOM, createJpRoomCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.ENTER_JP_ROOM, enterJpRoomCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.FINISH_OCFAST, finishOCFastCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, jpRoomDisconnectCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT, pauseTimeCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT, resumeTimeCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.FORCE_UPDATE_WATCHDATA, forceUpdateWatchDataCallBack);
		OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.FORCE_RELASE_JPROOM, forceCloseJpRoomCallBack);
		OCFastCompetitionManager.GetInstance().isOCFast16InitEvent = false;
	}
	
	/// <summary>
	/// Seats are numbered from 1 with two per table: seat 5 gives table (5-1)/2+1 = 3 and, since 4
	/// % 2 == 0, the left side; seat 6 gives table 3, right side. A full table opens the table
	/// info, and a half-filled table opens seat info only when the clicked side is occupied.
	/// </summary>
	public void OnClickSeatItem(int seatId) {
		int tableId = (seatId - 1)/2 + 1;
		OCFastCompetitionTable tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(tableId);
		if (tableInfo != null) {
			if(tableInfo.CompetitorLeft != null && tableInfo.CompetitorRight != null) {
				OnClickTableItem((seatId - 1)/2 + 1);
			} else if(((seatId - 1)%2 == 0 ? tableInfo.CompetitorLeft : tableInfo.CompetitorRight) != null) {
				ShowSeatInfo(seatId);
			}
		}
	}
	
	public void OnClickTableItem(int tableID) {
		ShowTableInfo(tableID);
	}
	
	/// <summary>
	/// The popup is built hidden behind a centre loading indicator; once the popup's resources have
	/// loaded, the dialog is shown and the indicator is closed.
	/// </summary>
	private void ShowTableInfo(int tableID) {
		OCFastCompetitionTable tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(tableID);
		if (tableInfo != null) {
            OCFastCompetitionMatchTableInfoPopup dpopup = UnityEngine.Object.Instantiate(mTableInfoPrefab) as OCFastCompetitionMatchTableInfoPopup;
			dpopup.SetTable(tableID, OCFastTreeItem.RoundType.Max);
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_250", new string[] { tableID.ToString() }));
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
			dialog.SetObj(dpopup.gameObject);
			dialog.gameObject.SetActive(false);
			UIManager.GetInstance().createInSceneCenterLoading();
			Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(dpopup.GetResourcesPaths(), delegate() { dialog.gameObject.SetActive(true); UIManager.GetInstance().closeInSceneCenterLoading(); });
		}
	}
	
	private void ShowSeatInfo(int seatId) {
	}

	/// <summary>
	/// timeLeftCount is the countdown in seconds, and timePastTotal is the frame time gathered
	/// since the last display update, which updateLeftTime subtracts.
	/// </summary>
	private float timeLeftCount = 0;
	private float timePastTotal = 0;
	public bool isNeedAutoReady = false;
	/// <summary>
	/// Updates the left time.
	/// </summary>
	/// <param name="isFloat">If set to <c>true</c> is float.</param>
	private void updateLeftTime(bool isFloat = false) {
		// The value before subtracting is kept so a drop from positive to zero can be detected
		// below; the count never goes below 0.
		float originLeftTime = timeLeftCount;
		timeLeftCount -= timePastTotal;
		if(timeLeftCount < 0) {
			timeLeftCount = 0;
		}
		if (isFloat) {
			_leftTimeLbl.text = "[ff0000]"+timeLeftCount.ToString("f1")+"[-]";
		} else {
			_leftTimeLbl.text = OCFastCompetitionManager.GetInstance().getLeftTimeString((int)timeLeftCount);
		}
		if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT 
				&& timeLeftCount <= 0) {
			_leftTimeLbl.text = "";
		}
		refreshTimeDescLabel();
		// Auto deck selection fires once, on the update where the count reaches zero from a
		// positive value, and only if auto-ready is armed and the red warning is hidden; the flag
		// is cleared first so it cannot repeat.
		if (isNeedAutoReady && timeLeftCount == 0 && originLeftTime > 0 && !RedWarningObj.activeSelf) {
			isNeedAutoReady = false;
			if (RoomBase.IsConnectControllerActive()) {
				if (_readySingleDeckUI != null) {
					_readySingleDeckUI.StartAutoReadyDeckSelect();
				}
				if (_readyMultiDeckUI != null) {
					_readyMultiDeckUI.StartAutoReadyDeckSelect();
				}
			}
		}
	}

	/// <summary>
	/// Counts of 5 or more re-arm the final countdown effect, so a restarted countdown plays it
	/// again.
	/// </summary>
	public void setLeftTime(int leftTime) {
		timeLeftCount = leftTime;
		if (timeLeftCount >= 5) {
			isPlayNumCountEffect = false;
		}
		updateLeftTime();
	}
	

	/// <summary>
	/// Guards the final countdown effect so it plays once per countdown.
	/// </summary>
	public bool isPlayNumCountEffect = false;
	private float redWarningTimeLeftCount = 0;
	private float redWarningTimePastTotal = 0;
	/// <summary>
	/// Above 10 seconds the timer display updates once a second, below that every 0.1 s in red with
	/// one decimal; for example 12 s left and 1.02 s gathered gives 10.98.
	/// </summary>
	public void Update() {
		if (timeLeftCount > 0) {
			timePastTotal += Time.deltaTime;
			if (timeLeftCount >= 10) {
				if (timePastTotal >= 1) {
					updateLeftTime();
					timePastTotal = 0;
				}
			} else {
				if (timePastTotal >= 0.1f) {
					updateLeftTime(true);
					timePastTotal = 0;
				}
			}
			// The countdown effect plays at 6 seconds or less only for a connected, non-spectating
			// player in SELECT state with auto-ready armed whose table has not already won.
			if (timeLeftCount <= 6 
					&& OCFastCompetitionManager.GetInstance().IsOCNetworkOpen()
					&& isNeedAutoReady 
					&& !isPlayNumCountEffect 
					&& !OCFastCompetitionManager.GetInstance().IsWatchBattle
					&& OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT 
					&& !OCFastCompetitionManager.GetInstance().IsPlayerInTableWin(PlayerStaticData.UserViewerID)
					) {
				isPlayNumCountEffect = true;
				OCFastEffectManager.GetInstance().playNumCountEffect(this.gameObject);
			}
		}
		// Outside FINISH the warning follows the network each second: it is hidden when the player
		// has neither a competitor entry nor a table, and otherwise shown exactly while the
		// network is closed.
		if (OCFastCompetitionManager.GetInstance().RoomState != (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.FINISH) {
			bool curRedWarningObjActive = RedWarningObj.activeSelf;
			timePastRedWarning += Time.deltaTime;
			if (timePastRedWarning >= 1) {
				timePastRedWarning = 0;
				bool isNetWorkOk = OCFastCompetitionManager.GetInstance().IsOCNetworkOpen();
				if (OCFastCompetitionManager.GetInstance().GetCompetitor(PlayerStaticData.UserViewerID) == null 
					&& OCFastCompetitionManager.GetInstance().getTableInfoByViewId(PlayerStaticData.UserViewerID) == null
					) {
					RedWarningObj.SetActive(false);
				} else {
					if (!isNetWorkOk != RedWarningObj.activeSelf) {
						RedWarningObj.SetActive(!isNetWorkOk);
					}
				}
			}
			// During deck selection the warning drives the pause: turning on this frame pauses the
			// countdown and loads the reconnect time, and turning off resumes it.
			if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT 
				&& _readyDeckObj != null
				) {
				if (RedWarningObj.activeSelf) {
					if (redWarningTimeLeftCount > 0) {
						redWarningTimePastTotal += Time.deltaTime;
						if (redWarningTimePastTotal >= 1) {
							updateRedWarningLeftTime();
							redWarningTimePastTotal = 0;
						}
					}
					// The warning state saved at the start of the frame tells whether it turned on
					// this frame, so the pause happens once per appearance.
					if (!curRedWarningObjActive) {
						pauseTimeCallBack();
						setRedWarningLeftTime(OCFastCompetitionManager.GetInstance().GetCompetitorLeftConnectTime(PlayerStaticData.UserViewerID));
					}
				} else {
					// Resume happens only when a deck UI exists and reports that it is not showing
					// its alive-check notice; if both exist, the multi-deck UI decides.
					if (curRedWarningObjActive) {
						bool isShowingAliveCheckNt = false;
						if (RoomBase.IsConnectControllerActive()) {
							if (_readySingleDeckUI != null) {
								isShowingAliveCheckNt = !_readySingleDeckUI.getIsShowingAliveCheckNt();
							}
							if (_readyMultiDeckUI != null) {
								isShowingAliveCheckNt = !_readyMultiDeckUI.getIsShowingAliveCheckNt();
							}
						}
						if (isShowingAliveCheckNt) {
							resumeTimeCallBack();
						}
					}
				}
			} else {
				RedWarningLabel.text = Data.SystemText.Get("Nt_Offline_244");
			}
		} else {
			RedWarningObj.SetActive(false);
		}
		// The message panel and the red warning are never visible together.
		messagePanel.SetActive(!RedWarningObj.activeSelf);
	}
	/// <summary>
	/// Sets the reconnect countdown; Update then lowers it once per second of gathered frame time
	/// while the warning shows.
	/// </summary>
	public void setRedWarningLeftTime(int leftTime) {
		redWarningTimeLeftCount = leftTime;
		updateRedWarningLeftTime();
	}
	
	private void updateRedWarningLeftTime() {
		redWarningTimeLeftCount -= redWarningTimePastTotal;
		if(redWarningTimeLeftCount < 0) {
			redWarningTimeLeftCount = 0;
		}
		if (RedWarningLabel != null) {
			RedWarningLabel.text = Data.SystemText.Get("Nt_Offline_260");
		}
	}
	
	/// <summary>
	/// startHTtime is when the app was paused and gameHTtime is how long the pause lasted, both in
	/// whole seconds of real time.
	/// </summary>
	int gameHTtime = 0;
	int startHTtime = 0;
	/// <summary>
	/// During SELECT the time spent in the background is taken off the countdown, since Update does
	/// not run while the app is paused; nothing is adjusted while the countdown is paused.
	/// </summary>
	public void OnApplicationPause(bool isPause){
		if (!isPausing) {
			if (isPause) {
				startHTtime = (int)Time.realtimeSinceStartup;
			} else {
				gameHTtime = (int)Time.realtimeSinceStartup - startHTtime;
				if (timeLeftCount > 0 && gameHTtime > 0) {
					if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT) {
						timeLeftCount -= gameHTtime;
						if (timeLeftCount < 0) {
							// Clamped to 1 instead of 0 so Update keeps counting; the next tick
							// then falls from a positive value to zero, which updateLeftTime
							// requires before starting auto-ready.
							timeLeftCount = 1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// When the manager holds a recovery room id and the room is in SELECT state, sets up the
	/// opponent's display data, prepares the room from the recovery data, reopens the deck view in
	/// recovery mode and clears the recovery data.
	/// </summary>
	public void checkJpRoomRcover() {
		if (OCFastCompetitionManager.GetInstance().RecoverJpRoomId != 0 
			&& OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.OCFAST_ROOM_STATE.SELECT) {
			OCFastCompetitionTable myCompetition = OCFastCompetitionManager.GetInstance().getTableInfoByViewId(PlayerStaticData.UserViewerID);
			OCFastCompetitor opponent = null;
			if (myCompetition != null) {
				// The opponent is whichever side of the player's table holds a viewer id that is
				// neither 0 nor the player's own.
				if (myCompetition.CompetitorLeftViewId != PlayerStaticData.UserViewerID && myCompetition.CompetitorLeftViewId != 0) {
					opponent = myCompetition.CompetitorLeft;
				} else if (myCompetition.CompetitorRightViewId != PlayerStaticData.UserViewerID && myCompetition.CompetitorRightViewId != 0) {
					opponent = myCompetition.CompetitorRight;
				}
				if (opponent != null) {
					RoomBase.SettingOpponentDispData(false, opponent.UserName, opponent.UserEmblemID, opponent.Degree, "", opponent.Rank, false, opponent.Rank, opponent.NtHonour);
				}
			}
			OCFastCompetitionManager.GetInstance().PrepareRoom(OCFastCompetitionManager.GetInstance().RecoverJpRoomMode,
				Wizard.Data.BattleRecoveryInfo.BattleParameterInstance,
			                                                   OCFastCompetitionManager.GetInstance().RecoverJpRoomId,
			                                                   OCFastCompetitionManager.GetInstance().RecoverJpRoomIsCanWatch,
			                                                   OCFastCompetitionManager.GetInstance().RecoverJpRoomIsCanWatch);
			if (opponent != null) {
				RoomBase.ConnectController.OppoCtrl.Target.ViewerId = opponent.ViewerId;
			}
			// The recovery flag is set just before the deck view opens, so initDeckReadView passes
			// it to the UI it creates.
			if (RoomBase.IsConnectControllerActive()) {
				isJpRevcover = true;
				showHideDeckReadyView();
			}
			OCFastCompetitionManager.GetInstance().ClearRecoverJpRoomData();
		}
	}
	/// <summary>
	/// Set by checkJpRoomRcover and consumed by the next deck view creation in initDeckReadView.
	/// </summary>
	bool isJpRevcover = false;

}
