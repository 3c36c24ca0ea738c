/*
 * Builds and runs a paged seat screen for an offline competition room. When it opens, it loads the
 * logo, the detail popup, effect data, the background and friend info, and uses a lock counter to
 * wait until the async loads finish. It then slices the room's item data into pages of 16 seats,
 * each page a cloned grid. Protocol listeners registered with the competition manager redraw a
 * single seat by viewer id, or rebind every seat on a room-info update. A coroutine polls room
 * info while the player is not in a competition, and Update drives the page-tween guard, the
 * countdown label and the network warning. OnDestroy releases the loaded assets and removes the
 * listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using System;
using Wizard;
using LitJson;

namespace OfflineCompetition
{
	public class OCMallUI : UIBase
	{
        /// <summary>
        /// Resolved as a StoryBackground asset in Init, and its path is added to assetList so
        /// OnDestroy releases it.
        /// </summary>
        private const string bgName = "bg_mausoleum_1_1";
		// room background image
		public UITexture RoomBG;

		[SerializeField]
		private UIButton  btnBack;
		[SerializeField] private UIButton btnLeft;
		[SerializeField] private UIButton btnRight;
		[SerializeField] private UIGrid _radioIconsGrid;  // root obj to store page indicators
		[SerializeField] private UISprite _radioIcon;     // prefab to create page indicator
		[SerializeField] private OCMallItem _mallItem;
        [SerializeField] private UILabel _descLbl;

        [SerializeField]
		private BoxCollider mBoxCollinder;

        [SerializeField]
		private UIGrid mGrid;

		[SerializeField]
		private UIGrid mChildGridOriginal;

		// OC詳細情報パネル(表示/非表示)
		private OCMallCompetitionPopup mPlayerDetailInfo;

        [SerializeField]
        private GameObject detailPosObj;

        private int mCurrentPage = 0;
		/// <summary>
		/// The grid's local position, captured in Init before any paging. Page positions are
		/// offsets from it, and ResetPosition restores it.
		/// </summary>
		private Vector3 _moveOffset;
		private List<UISprite> _radioIconClones; // array of clone
		private Coroutine _loadCoroutine = null;

		[SerializeField]
		private OCFastCompetitionBottomDataUI m_BottomUIPrefab;
		// bottom UI
		private OCFastCompetitionBottomDataUI m_BottomUI;

		[SerializeField]
		private Transform m_BottomTransform;

		public UILabel mLabelPage;

		/// <summary>
		/// 中間部分
		/// </summary>
		public GameObject mPanelPage;

		/// <summary>
		/// Page change drumroll btn
		/// </summary>
		[SerializeField]
		private UIButton mPageBtn;

		/// <summary>
		/// Page Drumroll list
		/// </summary>
		private List<string> pageIndexList;
    
//sort toggle
		[SerializeField]
		private UILabel m_SortToggleLabel;

		[SerializeField]
		private UIToggle m_SortToggle;
//sort toggle

		[SerializeField]
		private UILabel _leftTimeLbl;

		[SerializeField]
		private GameObject _leftTimeObj;

		[SerializeField]
		private GameObject _logoObj;

		/// <summary>
		/// Set true before InitCommonEffect and cleared by that call's completion callback. Init
		/// yields one frame at a time until it is false.
		/// </summary>
		private bool isloadingEffect = false;

		/// <summary>
		/// One cloned grid per page, appended by SetPageData in page order.
		/// </summary>
		private List<UIGrid> MallPageList = new List<UIGrid>();

		private List<GameObject> _iTweenObjectList = new List<GameObject>();

		/// <summary>
		/// Every asset path this screen loads (background, emblems, rank icons), with icon paths
		/// added only once. OnDestroy hands it to RemoveAssetGroup.
		/// </summary>
		private List<string> assetList = new List<string>();


		[SerializeField]
		private GameObject WarningObj;

		[SerializeField]
		private GameObject RedWarningObj;

		[SerializeField]
		private UILabel RedWarningLabel;

		/// <summary>
		/// Accumulates deltaTime in Update. The network state is checked and the counter reset once
		/// it reaches 1 second.
		/// </summary>
		private float timePastRedWarning = 0;

		/// <summary>
		/// Seconds between room-info polls. Init replaces it with the parsed system text value, or
		/// 5 if parsing fails.
		/// </summary>
		private float watchUpdateTime = 1f;

		/// <summary>
		/// Page count, never below 1 after initMaxPage, which computes ceil(itemCount / 16).
		/// </summary>
		private int totalPageNo = 1;
		/// <summary>
		/// Per-page slices of item data, where index equals page number. Filled by AddTable.
		/// </summary>
		private List< List<OCMallItemData> > mPageItemList = new List< List<OCMallItemData> >();
		/// <summary>
		/// All seat objects in page order, so index i pairs with OCMallData's
		/// OCMallItemDataList[i]. The protocol handlers use a seat number to index both lists.
		/// </summary>
		private List<OCMallItem> mOCMallItemObjList = new List<OCMallItem>();

		/// <summary>
		/// Once fewer than this many seconds remain, the countdown switches to red tenths refreshed
		/// every 0.1 seconds.
		/// </summary>
		private float warningTime = 10;

		// network status parent
		[SerializeField]
		private Transform topRight;

		/// <summary>
		/// Handle of the polling coroutine, where null means polling is stopped. Network callbacks
		/// check it to drop late results, and the retry paths restart polling only while it is
		/// null.
		/// </summary>
		private Coroutine updateWatchCor = null;

		// drag page offset
		private const float DRAG_THRESHHOLD = 70f;

		/// <summary>
		/// The item whose detail popup is open. Clicking it again is ignored in OnClickItem.
		/// </summary>
		private OCMallItem curSeletItem = null;

		#region page data
		/// <summary>
		/// True while a page tween runs. ChangePage refuses new requests until Update has counted
		/// MOVE_PAGE_DURATION.
		/// </summary>
		private bool _isChangePage = false;
		private float _timeChangePage = 0.0f;
		/// <summary>
		/// Used both as the tween length and as the length of the ChangePage lock.
		/// </summary>
		private const float MOVE_PAGE_DURATION = 0.2f;
		/// <summary>
		/// Zero-based page index behind CurrentPage.
		/// </summary>
		private int _currentPage = 0;
		#endregion

		/// <summary>
		/// On iPhone X, moves the back button and the timer outward to x = ±630 and widens the
		/// background to 1800. It then hides the footer, fills the labels, instantiates the logo
		/// under _logoObj with its atlas attached, and adds the network status display under
		/// topRight before calling the base method.
		/// </summary>
		public override void onFirstStart()
		{
		    if(UIManager.IsIphoneX)
		    {
		        //boundaryToLeft
		        btnBack.gameObject.transform.localPosition = new Vector3(-630f,btnBack.gameObject.transform.localPosition.y,btnBack.gameObject.transform.localPosition.z);
		        //boundaryToRight
		        _leftTimeObj.transform.localPosition = new Vector3(630f,_leftTimeObj.transform.localPosition.y,_leftTimeObj.transform.localPosition.z);
		        RoomBG.width = 1800;
		    }

            IsShowFooterMenu = false;
            UIManager.GetInstance().ShowFooterMenu(false);

			_descLbl.text = Data.SystemText.Get("Nt_Offline_212");
			RedWarningLabel.text = Data.SystemText.Get("Nt_Offline_244");

			GameObject newLogo;
            GameObject effectPrefab = Toolbox.ResourcesManager.LoadObject<GameObject>(@"UI/OfflineCompetition/OCFastLogo");
			newLogo = Instantiate(effectPrefab) as GameObject;
			newLogo.transform.parent = _logoObj.transform;
			newLogo.transform.localPosition = new Vector3(0, 0, 0);
			newLogo.transform.localScale = new Vector3(1, 1, 1);
			UIManager.GetInstance().AttachAtlas(newLogo);

			OCFastCompetitionManager.GetInstance().addOCFastNetStatus(topRight, new Vector3(-110f,-32,0f), false);

			base.onFirstStart();
		}

		/// <summary>
		/// Init is started as a coroutine and not awaited, so the timer sync below runs before
		/// loading completes. The logo object is handed to the effect manager as its countdown
		/// target.
		/// </summary>
		protected override void onOpen()
		{
			base.onOpen();
			StartCoroutine(this.Init());

			OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
			setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);

			OCFastEffectManager.GetInstance().countDownObj = _logoObj;
		}

		/// <summary>
		/// Clearing updateWatchCor makes any in-flight poll callbacks ignore their results. If the
		/// start effect is still playing, its finish callbacks are run before all OC effects are
		/// cleared.
		/// </summary>
		protected override void onClose()
		{
			this.updateWatchCor = null;

			OCFastCompetitionDanmakuUI.RemoveUI();

			GameMgr.GetIns().GetEffectMgr().DisposeLatestMadeEffects();
			if (OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
			{
				OCFastEffectManager.GetInstance().DoEffectFinishCallBackList();
			}
			OCFastEffectManager.GetInstance().ClearAllOCEffect(false);

			base.onClose();
		}

		/// <summary>
		/// Each async load in Init increments the counter before it starts and decrements it on
		/// completion. Init waits until the count returns to zero.
		/// </summary>
		public void Lock()
		{
			++this._lockCnt;
		}
		public void Unlock()
		{
			--this._lockCnt;
		}
		private bool IsLocked()
		{
			return this._lockCnt > 0;
		}
		private int _lockCnt = 0;

		/// <summary>
		/// Runs in order: configure the sort toggle, create the detail popup, load the effect data,
		/// load the background and friend info in parallel, build the pages, start polling, and
		/// show the screen. Every wait is a coroutine yield, so the screen stays unbuilt until room
		/// info and the bottom UI are ready.
		/// </summary>
		IEnumerator Init()
		{
		    m_SortToggleLabel.text =  Data.SystemText.Get("Nt_Offline_242");
		    m_SortToggleLabel.color = Color.grey;
		    UIManager.SetObjectToGrey(m_SortToggle.gameObject);
		    // The sort toggle is shown greyed out and off. Its listener is only added near the end
		    // of Init, so this assignment never reaches OnChangeSortToggle.
		    m_SortToggle.value = false;

            GameObject detailInfo = GameObject.Instantiate<GameObject>(Toolbox.ResourcesManager.LoadObject<GameObject>(@"UI/OfflineCompetition/OCFastCompetitorInfo"));
			if(detailInfo != null)
			{
				detailInfo.transform.parent = detailPosObj.transform;
				// The popup sits at a fixed offset under detailPosObj and stays hidden until a
				// seat is clicked. Its close callback clears the current selection.
				detailInfo.transform.localPosition = new Vector3(-331.0f, 46f, 0.0f);
				detailInfo.transform.localScale = Vector3.one;
				UIManager.GetInstance().AttachAtlas(detailInfo);

				this.mPlayerDetailInfo = detailInfo.GetComponent<OCMallCompetitionPopup>();
                this.mPlayerDetailInfo.gameObject.SetActive(false);
				this.mPlayerDetailInfo.mClickCloseCallBack = new Action(OnClickClosePoupCallBack);
			}

            this.isloadingEffect = true;
            GameMgr.GetIns().GetEffectMgr().InitCommonEffect ("Json/NtOCFastEffectData", false, false, false, () => this.isloadingEffect = false);
            while(this.isloadingEffect)
            {
            	yield return null;
            }

            ResourcesManager resMgr = Toolbox.ResourcesManager;
            string bgPath = resMgr.GetAssetTypePath (bgName, ResourcesManager.AssetLoadPathType.StoryBackground);
            this.assetList.Add(bgPath);
            // Locked before the load starts and unlocked inside the completion callback, after the
            // texture is assigned.
            this.Lock ();
            resMgr.StartCoroutine_LoadAssetGroupAsync (bgPath, () => 
            {
                RoomBG.mainTexture = resMgr.LoadObject (resMgr.GetAssetTypePath (bgName, ResourcesManager.AssetLoadPathType.StoryBackground, true)) as Texture;
                this.Unlock ();
            });
            {
                FriendInfoTask task = new FriendInfoTask ();
                task.SetParameter ();
                this.Lock ();
                // Each of the three outcome callbacks (success, failure, error code) unlocks, so
                // the wait below ends however the request finishes.
                StartCoroutine (Toolbox.NetworkManager.Connect (task,
                (Cute.NetworkTask.ResultCode result) => { this.Unlock (); },
                (Cute.NetworkTask.ResultCode result) => { this.Unlock (); },
                (int errorcode) => { this.Unlock (); }, true, false, true, true));
            }

			// Waits for both the background load and the friend info request.
			while(IsLocked())
			{
                yield return null;
			}

			this._radioIconClones = new List<UISprite>();
			this._moveOffset = this.mGrid.transform.localPosition;
			initEventListener();

			// The templates are hidden. Clones made from them are switched on explicitly in
			// SetPageData.
			this._mallItem.gameObject.SetActive(false);
			this.mChildGridOriginal.gameObject.SetActive(false);
            MonoUtils.SetActive(this._radioIcon, false);

			OCMallData.GetInstance().InitData();
			// Waits until the manager reports that room info has been initialised.
			yield return new WaitWhile(() => { return !OCFastCompetitionManager.GetInstance().InitedRoomInfo; });

			// instant bottom ui
			OCFastCompetitionBottomDataUI temp = GameObject.Instantiate<OCFastCompetitionBottomDataUI>(this.m_BottomUIPrefab);
			temp.transform.parent = this.m_BottomTransform;
			temp.transform.localPosition = Vector3.zero;
			temp.transform.localScale = Vector3.one;
			// The bottom UI's own Init is awaited before item data is built.
			yield return this.StartCoroutine(temp.Init(true));

			// Fills OCMallItemDataList, which RefreshData then slices into pages.
			OCMallData.GetInstance().InitAllItemData();

            this.RefreshData ();

			// Polling runs only when the player is not currently in a competition.
			if(!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
			{
				this.updateWatchCor = StartCoroutine(UpdateWatchData());
			}

			if(OCFastCompetitionManager.GetInstance().CanTalkOnScreen)
			{
				OCFastCompetitionDanmakuUI.LoadUI();
			}
			else
			{
				OCFastCompetitionDanmakuUI.RemoveUI();
			}

			int serverUpdateTime = 5;
			// If the text parses, that number of seconds is used, for example "3" polls every 3
			// seconds. Otherwise the interval falls back to 5.
			if(int.TryParse(Data.SystemText.Get("Nt_Offline_139"), out serverUpdateTime))
			{
				watchUpdateTime = serverUpdateTime;
			}
			else
			{
				watchUpdateTime = 5;
			}

            // sort toggle event add
 			EventDelegate.Add(m_SortToggle.onChange, new EventDelegate.Callback(OnChangeSortToggle));


			// カーテンを開く
			UIManager.GetInstance().OnReadyViewScene();

			// ルームが解散された時の通知処理
			if(OCFastCompetitionManager.GetInstance().isReceiveRoomClose)
			{
				onLeaveRoom(OCFastCompetitionManager.GetInstance().receiveRoomCloseJsonData);
				OCFastCompetitionManager.GetInstance().isReceiveRoomClose = false;
				OCFastCompetitionManager.GetInstance().receiveRoomCloseJsonData = null;
			}

			// A pending error code is shown once and reset to 0.
			if(OCFastCompetitionManager.GetInstance().urlErrorCode != 0)
			{
				DialogBase errorDialog = Wizard.ErrorDialog.Dialog.Create(OCFastCompetitionManager.GetInstance().urlErrorCode);
				errorDialog.OnClose = () =>
				{
					errorDialog = null;
				};
				OCFastCompetitionManager.GetInstance().urlErrorCode = 0;
			}
		}

		/// <summary>
		/// Forces the toggle back off and shows a notice dialog with only an OK button.
		/// </summary>
		private void OnChangeSortToggle()
		{
		    m_SortToggle.value = false;	    //Disabled

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetText(Data.SystemText.Get("Nt_Offline_243"));
		}

		// 一定間隔で情報の更新
		IEnumerator UpdateWatchData()
		{
            while(true)
            {
            	yield return new WaitForSeconds(watchUpdateTime);
            	OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();

            	OCFastCompetitionRoomInfoTask task = new OCFastCompetitionRoomInfoTask();
				task.SetParameter(manager.OCFastRoomId, 0);
				task.SkipAllCuteResultCodeCheckErrorPopup();
				task.SkipCuteTimeOutPopup();
				task.SkipCuteHttpStatusErrorPopup();
				StartCoroutine(Toolbox.NetworkManager.Connect(task,
				(Cute.NetworkTask.ResultCode result) =>
				{
					// Results arriving after polling was stopped, or after the screen closed, are
					// dropped.
					if(this.updateWatchCor != null)
					{
						manager.UpdateWatchRoomInfo();
						manager.callProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO);
					}
				},
				(Cute.NetworkTask.ResultCode result) =>
				{
					// 失敗
					if(this.updateWatchCor != null)
					{
						StopCoroutine(this.updateWatchCor);
						this.updateWatchCor = null;
						SystemText st = Data.SystemText;
						DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
						dialog.SetTitleLabel(st.Get("Nt_Error_001"));
						dialog.SetText(st.Get("Nt_Offline_163"));
						dialog.AddButton(DialogBase.ButtonType.Blue, true, Data.SystemText.Get("Nt_Error_004"));
						dialog.AddButton(DialogBase.ButtonType.Gray, true, Data.SystemText.Get("Nt_Offline_162"));
						// Both the retry button and dialog close restart polling, but only while
						// the handle is null, so at most one new loop starts.
						dialog.onPushButton1 += () =>
						{
							if(this.updateWatchCor == null)
							{
								this.updateWatchCor = StartCoroutine(this.UpdateWatchData());
							}
						};
						dialog.onPushButton2 += ()=>
						{
							// Leaving emits to the server only when the player is not watching a
							// battle.
							leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
						};
						dialog.SetPanelDepth(9999);
						dialog.OnClose = () =>
						{
							if(this.updateWatchCor == null)
							{
								this.updateWatchCor = StartCoroutine(this.UpdateWatchData());
							}
						};
					}
				},
				(int code) =>
				{
					if(this.updateWatchCor != null)
					{
						StopCoroutine(this.updateWatchCor);
						this.updateWatchCor = null;
						// Code 99701 leaves the room once the error dialog closes. Other codes
						// only stop polling.
						Wizard.ErrorDialog.Dialog.Create(code).OnClose = () =>
						{
							// ルームが解散された場合
							if(code == 99701)
							{
								leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
							}
						};
					}
				}, true, false, false, true));
            }
		}

		/// <summary>
		/// EventDelegate.Set replaces existing button handlers. The drag handler is added to the
		/// page collider, and the protocol listeners mirror the removals in OnDestroy.
		/// </summary>
		private void initEventListener()
		{
			EventDelegate.Set(this.btnRight.onClick,new EventDelegate.Callback(NextPage));
			EventDelegate.Set(this.btnLeft.onClick,new EventDelegate.Callback(PrevPage));
			UIEventListener.Get(mBoxCollinder.gameObject).onDrag += OnDragPanel;
			EventDelegate.Set(this.btnBack.onClick, new EventDelegate.Callback(OnBack));
			EventDelegate.Set(this.mPageBtn.onClick, new EventDelegate.Callback(OnClickPageBtn));
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO,OnUpdateRoomInfo);
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR,OnInviteCompetitor);
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.RECEIVE_INVITE,OnEnterCompetitor);
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR,OnDeleteCompetitor);
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.LEAVE_ROOM,onLeaveRoom);
			OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.START_GAME,onStartGame);
		}

		/// <summary>
		/// Sets the flag Init reads to decide whether to load or remove the danmaku UI.
		/// </summary>
		private void OnSendScreenText()
		{
			OCFastCompetitionManager.GetInstance().CanTalkOnScreen = true;
		}

		private void OnStopScreenText()
		{
			OCFastCompetitionManager.GetInstance().CanTalkOnScreen = false;
		}

        /// <summary>
		/// On back button
		/// </summary>
		private void OnBack()
		{
			SystemText st = Data.SystemText;
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.SetText(st.Get("Nt_Offline_069"));
			dialog.onPushButton1 += ()=>
			{
				leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
			};			
		}

		/// <summary>
		/// Forwards isNeedEmit to the manager's LeaveRoom.
		/// </summary>
		private void leave(bool isNeedEmit = true)
		{
			OCFastCompetitionManager.GetInstance().LeaveRoom(isNeedEmit);
		}

        /// <summary>
        /// Registered as the LEAVE_ROOM listener and also called directly from Init with stored
        /// data. A "forceToLeave" uri selects a different message. All dialogs are cleared first,
        /// and leaving on close does not emit to the server.
        /// </summary>
        private void onLeaveRoom(JsonData data = null)
        {
        	string showText = "Nt_Offline_070";
			if(data != null && data.Keys.Contains("uri")&& data["uri"].ToString() == "forceToLeave")
			{
				showText = "Nt_Offline_270";
			}
			UIManager.GetInstance().dialogAllClear();
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.SetText(Data.SystemText.Get(showText));
			dialog.OnClose += ()=>
			{
				leave(false);
			};
        }

        private void onStartGame(JsonData data = null)
        {
        }

		/// <summary>
		/// Rebuilds the item data, then rebinds each existing seat object to the data at the same
		/// index. The page layout is not rebuilt, so the loop is bounded by the objects created in
		/// the first build.
		/// </summary>
		private void OnUpdateRoomInfo(JsonData data = null)
		{
			OCMallData.GetInstance().InitAllItemData();
			for(int i = 0; i < mOCMallItemObjList.Count; i++)
			{
				OCMallItemData itemData = OCMallData.GetInstance().OCMallItemDataList[i];
				UpdateItem(mOCMallItemObjList[i], itemData);
			}
		}

		/// <summary>
		/// Handles INVITE_COMPETITOR. The seat number from the viewer id indexes both the data list
		/// and the object list, so only that seat is redrawn.
		/// </summary>
		private void OnInviteCompetitor(JsonData data = null)
		{
			int viewerId = data["viewerId"].ToInt();
			OCMallData ocMallData = OCMallData.GetInstance();
			OCFastCompetitionManager ocFastManager = OCFastCompetitionManager.GetInstance();
			int seat = ocMallData.GetPlayerSeat(viewerId);
			OCMallItemData itemData = ocMallData.OCMallItemDataList[seat];
			itemData.Competitor = ocFastManager.GetAllKindCompetitor(viewerId);
			OCMallItem item = mOCMallItemObjList[seat];
			UpdateItem(item, itemData);
		}

		/// <summary>
		/// Handles RECEIVE_INVITE with the same lookup and redraw as OnInviteCompetitor.
		/// </summary>
		private void OnEnterCompetitor(JsonData data = null)
		{
			int viewerId = data["viewerId"].ToInt();
			OCMallData ocMallData = OCMallData.GetInstance();
			OCFastCompetitionManager ocFastManager = OCFastCompetitionManager.GetInstance();
			int seat = ocMallData.GetPlayerSeat(viewerId);
			OCMallItemData itemData = ocMallData.OCMallItemDataList[seat];
			itemData.Competitor = ocFastManager.GetAllKindCompetitor(viewerId);
			OCMallItem item = mOCMallItemObjList[seat];
			UpdateItem(item, itemData);
		}

		/// <summary>
		/// Nulling the competitor makes UpdateItem draw the seat as empty.
		/// </summary>
		private void OnDeleteCompetitor(JsonData data = null)
		{
			int viewerId = data["viewerId"].ToInt();
			OCMallData ocMallData = OCMallData.GetInstance();
			OCFastCompetitionManager.GetInstance();
			int seat = ocMallData.GetPlayerSeat(viewerId);
			OCMallItemData itemData = ocMallData.OCMallItemDataList[seat];
			itemData.Competitor = null;
			OCMallItem item = mOCMallItemObjList[seat];
			UpdateItem(item, itemData);
		}

		/// <summary>
		/// Compares the drag delta of a single event against ±70. Dragging right goes to the
		/// previous page and dragging left to the next; smaller deltas are ignored. Repeated drag
		/// events during a tween are rejected by ChangePage.
		/// </summary>
		private void OnDragPanel(GameObject obj, Vector2 dir)
		{
			if(dir.x >= DRAG_THRESHHOLD)
			{
				PrevPage();
			}
			else if(dir.x <= -DRAG_THRESHHOLD)
			{
				NextPage();
			}
		}

		/// <summary>
		/// The slide sound plays only when ChangePage accepts the move, meaning no tween is running
		/// and the target page is in range.
		/// </summary>
		private void NextPage()
		{
			if(ChangePage(this._currentPage + 1, false))
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			}
		}

		private void PrevPage()
		{
			if(ChangePage(this._currentPage - 1, false))
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			}
		}
		/// <summary>
		/// Orders transforms by their names parsed as integers, so "2" sorts before "10" (returns
		/// -1). If either name fails to parse, the pair compares as equal (0).
		/// </summary>
		public static int SortUiGridCustom(Transform a, Transform b)
		{
			int aIntName;
			int bIntName;
			if(int.TryParse(a.name, out aIntName) && int.TryParse(b.name, out bIntName))
			{
				if(aIntName > bIntName)
				{
					return 1;
				}
				else if(aIntName < bIntName)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
			return 0;
		}
		/// <summary>
		/// The clone keeps the template's inactive state until SetPageData activates it.
		/// </summary>
		private OCMallItem CreateItem(OCMallItemData itemData)
		{
			OCMallItem newMallItem = Instantiate(this._mallItem) as OCMallItem;
			UpdateItem(newMallItem, itemData);
			return newMallItem;
		}

		/// <summary>
		/// An empty seat hides the head, rank, name, flag and self marker, shows the no-one text
		/// and drops its click callback. An occupied seat loads its emblem and rank icons, then
		/// shows them in the completion action. Name, flag, id, data and click callback are set
		/// immediately. The self marker shows for the local viewer id, and offline competitors are
		/// drawn grey.
		/// </summary>
		private void UpdateItem(OCMallItem itemObj, OCMallItemData itemData)
		{
			if(itemData.IsExistCompetitor() == false)
			{
			    itemObj.slcImgFlag.gameObject.SetActive(false);
			    itemObj.texHead.gameObject.SetActive(false);
                itemObj.isMyselfObj.SetActive(false);
			    itemObj.texRank.gameObject.SetActive(false);
			    itemObj.txtName.gameObject.SetActive(false);
                itemObj.ObjHeadBg.SetActive(false);
				itemObj.txtNoOne.text = Data.SystemText.Get("Nt_Offline_234");
				itemObj.mClickCallBack = null;
			}
			else
			{
			    ResourcesManager resMgr = Toolbox.ResourcesManager;

				var assetPathList = new List<string>();
				// The emblem path is always part of this request. It is added to assetList only
				// when not already present, so the path is released once.
				var emblemAPath = resMgr.GetAssetTypePath (itemData.TexUserEmblem.ToString (), ResourcesManager.AssetLoadPathType.Emblem_S);
				if (!this.assetList.Contains (emblemAPath))
                {
					this.assetList.Add(emblemAPath);
				}
				assetPathList.Add(emblemAPath);
				// The rank is formatted with two digits, for example rank 7 becomes "07". Its path
				// is requested only the first time it appears in assetList.
				var rankIconAPath = resMgr.GetAssetTypePath (itemData.TexRank.ToString ("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
                if (!this.assetList.Contains (rankIconAPath))
                {
                    this.assetList.Add(rankIconAPath);
					assetPathList.Add(rankIconAPath);
				}

				Action allEndAction = () =>
					{
					    Data.Master.EmblemMgr.SetEmblemTextureOrMaterial (itemObj.texHead, itemData.TexUserEmblem, PlayerStaticData.EmblemTexSize.S);
						itemObj.texRank.mainTexture = resMgr.LoadObject (resMgr.GetAssetTypePath (itemData.TexRank.ToString ("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true)) as Texture;

						itemObj.texHead.gameObject.SetActive(true);
						itemObj.texRank.gameObject.SetActive(true);
                        itemObj.ObjHeadBg.gameObject.SetActive(true);
					};
				if (assetPathList.Count > 0) {
					resMgr.StartCoroutine_LoadAssetGroupAsync (assetPathList, allEndAction);
				} else {
					allEndAction.Call ();
				}

				itemObj.txtName.text = itemData.TxtName;
				itemObj.txtName.gameObject.SetActive(true);
				itemObj.txtNoOne.text = "";

				itemObj.slcImgFlag.gameObject.SetActive(itemData.IsImgFlag);
				itemObj.mId = itemData.ViewerId;
				itemObj.mOCMallItemData = itemData;
				itemObj.mClickCallBack = OnClickItem;

                itemObj.isMyselfObj.SetActive(itemData.ViewerId == PlayerStaticData.UserViewerID);
				// online or offline
				if(!itemData.Competitor.IsOnline)
				{
					itemObj.txtName.color = Color.grey;
					UIManager.SetObjectToGrey(itemObj.texHead.gameObject);

				}
				else
				{
					itemObj.txtName.color = Color.white;
					UIManager.SetObjectToGrey(itemObj.texHead.gameObject, false);
				}
			}
			// Items have their own colliders, so the drag listener is attached to each one as
			// well, letting drags that start on a seat still change pages.
			UIEventListener.Get(itemObj.mBoxCollinder.gameObject).onDrag += OnDragPanel;
		}

		/// <summary>
		/// Re-clicking the selected item is ignored. The popup side depends on the item's x
		/// position: with a cellWidth of 200, an item at x = 150 opens on the left and one at x =
		/// 400 on the right. If the popup is open, any other click closes it rather than switching,
		/// and empty seats never open it.
		/// </summary>
		private void OnClickItem(OCMallItem item)
        {
        	if(item == this.curSeletItem)
			{
				return;
			}

			bool isItemRight = true;
			if(item.gameObject.transform.localPosition.x <= this.mChildGridOriginal.cellWidth)
			{
				isItemRight = false;
			}

			if(this.curSeletItem != null)
			{
				this.curSeletItem.setSelected(false);
			}

			if(!this.mPlayerDetailInfo.isShow() && item.mOCMallItemData.Competitor != null)
			{
				this.mPlayerDetailInfo.Show(item.mOCMallItemData.Competitor, isItemRight);
				item.setSelected(true);
				this.curSeletItem = item;
			}
			else
			{
				this.curSeletItem = null;
				this.mPlayerDetailInfo.Hide();
			}
        }

        // detail popup close callback
		private void OnClickClosePoupCallBack()
		{
			if(this.curSeletItem != null)
			{
				this.curSeletItem.setSelected(false);
			}
			this.curSeletItem = null;
		}


		private void Update()
		{
			//Page Move
			if(this._isChangePage)
			{
				// Releases the page-change lock once the tween duration has passed.
				this._timeChangePage += Time.deltaTime;
				if(this._timeChangePage >= MOVE_PAGE_DURATION)
				{
					this._isChangePage = false;
					this._timeChangePage = 0.0f;
				}
			}

			// left time
			if(this.timeLeftCount > 0)
			{
				this.timePastTotal += Time.deltaTime;
				if(timeLeftCount >= this.warningTime)
				{
					if(timePastTotal >= 1.0f)
					{
						updateLeftTime();
						timePastTotal = 0.0f;
					}
				}
				else
				{
					if(timePastTotal >= 0.1f)
					{
						updateLeftTime(true);
						timePastTotal = 0.0f;
					}
				}

				// The number countdown effect plays once when 6 or fewer seconds remain.
				// setLeftTime re-arms it.
				if(timeLeftCount <= 6 && !isPlayNumCountEffect)
				{
					isPlayNumCountEffect = true;
					OCFastEffectManager.GetInstance().playNumCountEffect(_logoObj);
				}
			}

			// ネットワークが切断された時の表示
			timePastRedWarning += Time.deltaTime;
			// Toggles the warnings only when the network state differs from what is displayed. The
			// red warning shows while the network is closed, and WarningObj shows exactly when the
			// red one is hidden.
			if(timePastRedWarning >= 1.0f)
			{
				timePastRedWarning = 0;
				bool isOpen = OCFastCompetitionManager.GetInstance().IsOCNetworkOpen();
				if(isOpen == RedWarningObj.activeSelf)
				{
					RedWarningObj.SetActive(!isOpen);
					WarningObj.SetActive(!RedWarningObj.activeSelf);
				}
			}
		}

		/// <summary>
		/// Valid pages are 0 to totalPageNo - 1.
		/// </summary>
		private bool IsValidPage(int page)
		{
			int maxPage = totalPageNo;

			return (maxPage > 0 && page >= 0 && page < maxPage);
		}

		/// <summary>
		/// Setting this animates the move (isImmediate is false) and is ignored while a tween runs
		/// or when the page is out of range.
		/// </summary>
		public int CurrentPage
		{
			get
			{
				return this._currentPage;
			}
			set
			{
				this.ChangePage(value);
			}
		}

		/// <summary>
		/// The target position is the offset minus cellWidth × page, for example cellWidth 1280 and
		/// page 2 gives offset.x - 2560. An immediate move uses a zero-length tween and sets no
		/// lock. The arrows follow the existence of neighbouring pages, the label reads
		/// current/total, and the page button shows only with more than one page. Returns true when
		/// the move is accepted.
		/// </summary>
		private bool ChangePage(int page, bool isImmediate = false)
		{
			if(this._isChangePage)
			{
				return false;
			}
			if(!IsValidPage(page))
			{
				return false;
			}
			this._currentPage = page;
			Vector3 pos = this._moveOffset + Vector3.left * this.mGrid.cellWidth * page;
			TweenPosition.Begin(mGrid.gameObject, isImmediate ? 0.0f : MOVE_PAGE_DURATION, pos);
			if(!isImmediate)
			{
				this._isChangePage = true;
			}

			bool isNextExist = IsValidPage(page + 1);
			bool isPrevExist = IsValidPage(page - 1);

			this.btnRight.gameObject.SetActive(isNextExist);
			this.btnLeft.gameObject.SetActive(isPrevExist);

			_radioIconsGrid.gameObject.SetActive(false);

			this.mLabelPage.text = Data.SystemText.Get("Nt_Common_006", this.CurrentPage + 1 + "", this.totalPageNo + "");
			this.mPageBtn.gameObject.SetActive(this.totalPageNo > 1);

			return true;
		}


		/// <summary>
		/// Clones the template grid under mGrid, adds an item named "list" + index for each slice
		/// entry, then adds one indicator dot per page before repositioning the grids.
		/// </summary>
		private List<OCMallItem> SetPageData(int pageId, List<OCMallItemData> list)
		{
			List<OCMallItem> objList = new List<OCMallItem>();
			UIGrid grid = Instantiate<UIGrid>(this.mChildGridOriginal);
			this.mGrid.AddChild(grid.transform);
			MallPageList.Add(grid);
			grid.transform.localScale = Vector3.one;

			for(int i = 0; i < list.Count; i++)
			{
				OCMallItem mtItem = CreateItem(list[i]);
				Transform t = mtItem.transform;
				grid.AddChild(t);

				t.name = "list" + i;
				t.localScale = Vector3.one;
				t.gameObject.SetActive(true);
				objList.Add(mtItem);
			}

			UISprite dot;
			// add one radio button per list
            dot = Instantiate(this._radioIcon) as UISprite;
            this._radioIconClones.Add(dot);
            _radioIconsGrid.AddChild(dot.transform);
            dot.gameObject.SetActive(true);
			dot.transform.localScale = Vector3.one;

			grid.gameObject.SetActive(true);
            grid.Reposition();
			this.mGrid.Reposition();

			_radioIconsGrid.Reposition();

			return objList;
		}
		
		/// <summary>
		/// Snaps the pager back to page 0's position without updating _currentPage or the buttons.
		/// </summary>
		public void ResetPosition()
		{
			this.mGrid.transform.localPosition = this._moveOffset;
		}
		
		/// <summary>
		/// For example, 33 items give ceil(2.06) = 3 pages, and 0 items give 0, which is raised to
		/// 1.
		/// </summary>
		private void initMaxPage(int totalCount)
		{
			this.totalPageNo = (int)Math.Ceiling((1.0f * totalCount / 16f));
			this.totalPageNo = this.totalPageNo == 0 ? 1 : totalPageNo;
			initPageIndexList();
		}

		/// <summary>
		/// Page n takes items from n × 16 up to the smaller of (n + 1) × 16 and the item count. For
		/// 20 items, page 0 holds 0–15 and page 1 holds 16–19. Finally it snaps to CurrentPage
		/// without animation.
		/// </summary>
		private void AddTable()
		{
			List<OCMallItemData> itemDataList = OCMallData.GetInstance().OCMallItemDataList;
			initMaxPage(itemDataList.Count);

			for(int pageNo = 0; pageNo < totalPageNo; pageNo++)
			{
				this.mPageItemList.Add(new List<OCMallItemData>());
                var i = pageNo * 16;
                int limit;
                List<OCMallItem> itemObjList;
				{
					limit = Math.Min((pageNo + 1) * 16, itemDataList.Count);

					for(; i < limit; i++)
					{
						this.mPageItemList[pageNo].Add(itemDataList[i]);
	                }
				}
				itemObjList = SetPageData(pageNo, mPageItemList[pageNo]);
				this.mOCMallItemObjList.AddRange(itemObjList);
	        }
	        ChangePage(this.CurrentPage, true);
		}

		/// <summary>
		/// 画面生成
		/// </summary>
		private void RefreshData()
		{
			this.mPageItemList.Clear();
			AddTable();
		}

		/// <summary>
		/// GetComponentsInChildren includes the root transform itself, so each grid's own transform
		/// is skipped before destroying the rest.
		/// </summary>
		private void Clear()
		{
			this.mPageItemList.Clear();

			Transform[] transforms = mGrid.GetComponentsInChildren<Transform>();
			for(int i = 0; i < transforms.Length; i++)
			{
				if(this.mGrid.transform != transforms[i])
				{
					mGrid.RemoveChild(transforms[i]);
					Destroy(transforms[i].gameObject);
				}
			}

			transforms = this._radioIconsGrid.GetComponentsInChildren<Transform>();
			for(int i = 0; i < transforms.Length; i++)
			{
				if(this._radioIconsGrid.transform != transforms[i])
				{
					Destroy(transforms[i].gameObject);
				}
			}

			this.mGrid.Reposition();
		}
		
		/// <summary>
		/// Disabling this screen destroys its object, which triggers the OnDestroy cleanup.
		/// </summary>
		private void OnDisable()
		{
			if(this.gameObject != null)
			{
                Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// Releases every path in assetList and removes the six listeners added in
		/// initEventListener.
		/// </summary>
		protected override void OnDestroy()
		{
            base.OnDestroy();
            Toolbox.ResourcesManager.RemoveAssetGroup(this.assetList);

            OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO,OnUpdateRoomInfo);
			OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR,OnInviteCompetitor);
			OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.RECEIVE_INVITE,OnEnterCompetitor);
			OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR,OnDeleteCompetitor);
			OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.LEAVE_ROOM,onLeaveRoom);
			OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.START_GAME,onStartGame);
		}

		/// <summary>
		/// Opens only when the list holds more than one entry. The drumroll starts at the current
		/// index, and its callback updates the captured selectIndex, which setPage receives on
		/// decide. Entry "1" sits at index 0.
		/// </summary>
		private void OnClickPageBtn()
		{
			if ( null != this.pageIndexList && 1 < this.pageIndexList.Count )
			{
    			int selectIndex = this.CurrentPage;
    			Action<int> selectAction = (i) => { selectIndex = i; };
    			DialogBase drumDialog = DrumrollDialog.Create(pageIndexList, selectIndex, selectAction);
			
    			drumDialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_216"));
    			drumDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
    			
     			drumDialog.onPushButton1 = () =>
    			{
    				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    
    				this.setPage (selectIndex);
    			};
			}
		}

        /// <summary>
        /// A single-page screen ignores the request. A value above totalPageNo or below 1 becomes
        /// 0, and the move is then applied without animation.
        /// </summary>
        private void setPage(int page)
		{
			if(this.totalPageNo <= 1)
			{
				return;
			}
			
			int selectPage = page;
			if(selectPage > this.totalPageNo || selectPage < 1)
			{
				selectPage = 0;
			}
			
			ChangePage(selectPage, true);
		}

        /// <summary>
        /// Fills labels "1" through totalPageNo only when there is more than one page. Otherwise
        /// the list stays empty, which disables OnClickPageBtn.
        /// </summary>
        private void initPageIndexList()
		{
			if ( null == this.pageIndexList )
			{
				this.pageIndexList = new List<string>();
			}
			this.pageIndexList.Clear ();

			if ( 1 < this.totalPageNo )
			{
    			for(int i = 1; i <= this.totalPageNo; i++)
    			{
                    this.pageIndexList.Add(""+i);
    			}
			}
		}

		/// <summary>
		/// refresh left time
		/// </summary>
		private void updateLeftTime(bool isFloat = false)
		{
			this.timeLeftCount -= this.timePastTotal;
			if(this.timeLeftCount < 0)
			{
				this.timeLeftCount = 0;
			}
			if(isFloat)
			{
                this._leftTimeLbl.text = "[ff0000]" + timeLeftCount.ToString("f1") + "[-]";
			}
			else
			{
				this._leftTimeLbl.text = OCFastCompetitionManager.GetInstance().getLeftTimeString((int)timeLeftCount);
			}
		}

		// paint left time 
		public void setLeftTime(int leftTime)
		{
			timeLeftCount = leftTime;
			if(this.timeLeftCount >= 5)
			{
				isPlayNumCountEffect = false;
			}
		}

		private float timeLeftCount = 0;
		private float timePastTotal = 0;
		private bool isPlayNumCountEffect = false;

		/// <summary>
		/// On regaining focus, re-reads the remaining time from the manager, replacing the locally
		/// decremented count.
		/// </summary>
		private void OnApplicationFocus(bool focus)
		{
			if(focus)
			{
				OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
				setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
			}
		}
    }
}
