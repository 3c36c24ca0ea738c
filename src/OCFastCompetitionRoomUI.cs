/*
 * Drives the waiting room screen of a fast competition. Before it builds the seat pages, it loads
 * effects, assets, friend data and pending invites, and then keeps the pages in sync with server
 * events from OCFastCompetitionManager. Seats are shown four per page across three grids that hold
 * the previous, current and next page, so a page turn can slide; curPageNo, seatNum and
 * totalPageNo are shared by the paging, drumroll and updateUI code. Update runs a countdown, timed
 * warning banners, start effects, a random-match cooldown mask and an offline banner. Listeners
 * are added only after Init completes and are removed on both close and destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Cute;
using UnityEngine.Assertions;
using Wizard;
using Wizard.RoomMatch;

public class OCFastCompetitionRoomUI : UIBase
{
    private const string bgName = "bg_mausoleum_1_1";

    public UITexture RoomBG;
    public GameObject BtnBack;
    public GameObject BtnStart; //战斗开始
    public GameObject BtnRandom;    //随机匹配

    [SerializeField]
    private UISprite BtnRandomSendMask;
    public UIGrid gridPage1;
    public UIGrid gridPage2;
    public UIGrid gridPage3;
    public GameObject pageParent;
    public OCFastCompetitionRoomItem itemPage1;
    public OCFastCompetitionRoomItem itemPage2;
    public OCFastCompetitionRoomItem itemPage3;

    // 页码
    public GameObject BtnPrePage;
    public GameObject BtnNextPage;
    public GameObject BtnDragPage;
    public UILabel mLabelPage;
    public GameObject mPanelPage;
    [SerializeField]
    private UIButton mPageBtn;
    private List<string> pageIndexList;

    [SerializeField]
    private UILabel m_SortToggleLabel;
    [SerializeField]
    private UIToggle m_SortToggle;

    public OCFastCompetitionRoomPopUp PopUpPanel;

    /// <summary>
    /// Seats per page; it is also the number of items each of the three grids fills.
    /// </summary>
    private int MAX_ITEM_PAGE = 4;

    private int curChoose = 0; //当前选中框
    private int curPageNo = 1;
    private int totalPageNo = 1;
    /// <summary>
    /// The default is replaced in initPage by half of MaxCompetitor, rounded up.
    /// </summary>
    private int seatNum = 50;
    /// <summary>
    /// True while a slide tween runs; a second page turn during the tween refreshes the grids at
    /// once instead of waiting.
    /// </summary>
    private bool switchingPage = false;
    /// <summary>
    /// Limits a drag gesture to a single page turn until onDragPageEnd clears it.
    /// </summary>
    private bool dragingPage = false;
    private int _lockCnt = 0; //データ更新待機荷重

    private List<string> assetList = new List<string>();

    [SerializeField]
    private GameObject _readyDeckPrefab;

    private GameObject _readyDeckObj;
    private OCFastRoomReadyDeckUI _readyDeckUI;

    [SerializeField]
    private GameObject _mainObj;

    [SerializeField]
    private UILabel _leftTimeLbl;
    [SerializeField]
    private GameObject _leftTimeObj;

    [SerializeField]
    private OCFastCompetitionBottomDataUI m_BottomUIPrefab;
    [SerializeField]
    private Transform m_BottomTransform;

    private OCFastCompetitionBottomDataUI m_BottomUI;

    [SerializeField]
    private GameObject WarningObject;
    [SerializeField]
    private UILabel WarningLabel;

    [SerializeField]
    private GameObject RedWarningObj;
    [SerializeField]
    private UILabel RedWarningLabel;

    private float timePastRedWarning = 0;

    /// <summary>
    /// Below this many seconds left, the countdown ticks every 0.1 s and shows one decimal in red.
    /// </summary>
    private float warningTime = 10;
    /// <summary>
    /// Seconds left at which the start button effect plays; onFirstStart replaces it from system
    /// text and falls back to 10.
    /// </summary>
    private float timeStartBtnEffect = 10;

    private bool isloadingEffect = true;

    [SerializeField]
    private Transform topRight;

    /// <summary>
    /// ランダムマッチの送信間隔（s）
    /// </summary>
    readonly float RANDOM_INTERVAL = 5.0f;
    /// <summary>
    /// Taken from Time.realtimeSinceStartup, so the cooldown is not affected by time scale.
    /// </summary>
    private float startCoolTime;
    private bool enableCooldown;

    public override void onFirstStart()
    {
        // Wider screens move the edge buttons outward and widen the background to 1800 to fill the
        // extra width.
        if (UIManager.IsIphoneX)
        {
            BtnBack.transform.localPosition = new Vector3(-630, BtnBack.transform.localPosition.y, BtnBack.transform.localPosition.z);
            BtnRandom.transform.localPosition = new Vector3(623, BtnRandom.transform.localPosition.y, BtnRandom.transform.localPosition.z);
            _leftTimeObj.transform.localPosition = new Vector3(623, _leftTimeObj.transform.localPosition.y, _leftTimeObj.transform.localPosition.z);
            RoomBG.width = 1800;
        }
        else if (UIManager.IsBlow1_5Rate())
        {
            RoomBG.width = 1800;
        }

        IsShowFooterMenu = false;
        UIManager.GetInstance().ShowFooterMenu(false);

        RedWarningLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_244");

        int t;
        string warningTimeString = Wizard.Data.SystemText.Get("Nt_Offline_253");
        string waringLastTimeString = Wizard.Data.SystemText.Get("Nt_Offline_254");
        string btnEffectString = Wizard.Data.SystemText.Get("Nt_Offline_255");

        // The thresholds come from one '#'-separated text, and any entry that does not parse
        // becomes 0. For example, "300#60#30" gives {300, 60, 30}; updateLeftTime uses the first
        // entry that is lower than the time left.
        var splitWarningTime = warningTimeString.Split('#');
        warningTimeArr = new int[splitWarningTime.Length];
        for (int i = 0; i < splitWarningTime.Length; i++)
        {
            if (int.TryParse(splitWarningTime[i], out t))
            {
                warningTimeArr[i] = t;
            }
            else
            {
                warningTimeArr[i] = 0;
            }
        }

        // The number of seconds a warning banner stays visible after its threshold is crossed, or
        // 0 if the text is not a number.
        if (int.TryParse(waringLastTimeString, out t))
        {
            warningLastTime = int.Parse(waringLastTimeString);
        }
        else
        {
            warningLastTime = 0;
        }

        float ft;
        ft = 0;
        if (float.TryParse(btnEffectString, out ft))
        {
            timeStartBtnEffect = float.Parse(btnEffectString);
        }
        else
        {
            timeStartBtnEffect = 10;
        }

        // Attaches the network status indicator to the top-right anchor.
        OCFastCompetitionManager.GetInstance().addOCFastNetStatus(topRight, Vector3.zero);

        base.onFirstStart();
    }

    /// <summary>
    /// 開く
    /// </summary>
    protected override void onOpen()
    {
        base.onOpen();

        // Init runs as a coroutine, so the UI fills in over later frames, but the timer is seeded
        // right away.
        StartCoroutine(Init());
        OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
        setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
    }

    /// <summary>
    /// Lock and Unlock count pending async jobs in Init, and IsLocked lets it wait until every
    /// callback has returned; each Lock must be paired with exactly one Unlock.
    /// </summary>
    public void Lock()
    {
        _lockCnt++;
    }

    public void Unlock()
    {
        _lockCnt--;
    }

    private bool IsLocked()
    {
        return _lockCnt > 0;
    }

    private IEnumerator Init()
    {
        // The sort toggle is shown greyed and off; OnChangeSortToggle forces it back to false and
        // shows a message, so it can never stay on.
        m_SortToggleLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_242");
        m_SortToggleLabel.color = Color.grey;
        UIManager.SetObjectToGrey(m_SortToggle.gameObject);
        m_SortToggle.value = false;

        isloadingEffect = true;
        // The completion callback clears isloadingEffect, and the loop below yields frames until
        // it does.
        GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/NtOCFastEffectData", false, false, false, () =>
        {
            isloadingEffect = false;
        });
        while (isloadingEffect)
        {
            yield return null;
        }

        var res = Cute.Toolbox.ResourcesManager;
        string bg = res.GetAssetTypePath(bgName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground);
        // The same assetList is released in OnDestroy, so both paths must be recorded here.
        assetList.Add(bg);
        assetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_btl_other_up", Cute.ResourcesManager.AssetLoadPathType.Effect2D));

        Lock();
        // Lock before starting the load so that the Unlock in the callback cannot run before it.
        res.StartCoroutine_LoadAssetGroupAsync(assetList, delegate () {
            RoomBG.mainTexture = res.LoadObject(res.GetAssetTypePath(bgName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true), true, false) as Texture;
            Unlock();
        });

        FriendInfoTask friendTask = new FriendInfoTask();
        friendTask.SetParameter();
        Lock();
        // The success, failure and error callbacks all Unlock, so the wait below ends whatever the
        // friend request returns.
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(friendTask, delegate (Cute.NetworkTask.ResultCode code) {
            Unlock();
        }, delegate (Cute.NetworkTask.ResultCode code) {
            Unlock();
        }, delegate (int code) {
            Unlock();
        }));

        // Each friend queued on the manager is invited to seat i + 2, so the first queued friend
        // goes to seat 2. The list is cleared afterwards so the invites are not sent again on the
        // next open.
        for (int i = 0; i < OCFastCompetitionManager.GetInstance().inivteFriend.Count; i++)
        {
            Lock();
            UserFriend friend = OCFastCompetitionManager.GetInstance().inivteFriend[i];
            OCFastCompetitionManager.GetInstance().InviteCompetitor(friend.viewerId, i + 2, true, delegate () {
                Unlock();
            });
            
        }
        OCFastCompetitionManager.GetInstance().inivteFriend.Clear();

        // Waits for the background, the friend request and all invite callbacks.
        while (IsLocked())
        {
            yield return null;
        }

        // WaitWhile on the negated flag waits until the manager reports that room info has
        // arrived.
        yield return new WaitWhile(() => !OCFastCompetitionManager.GetInstance().InitedRoomInfo);

        OCFastCompetitionBottomDataUI bottomUI = UnityEngine.Object.Instantiate(m_BottomUIPrefab);
        bottomUI.transform.parent = m_BottomTransform;
        bottomUI.transform.localPosition = Vector3.zero;
        bottomUI.transform.localScale = Vector3.one;
        if (UIManager.IsIphoneX)
        {
            bottomUI.transform.localPosition = new Vector3(-152f, 0f);
        }
        // The bottom panel's own Init must finish before the seat pages are built.
        yield return StartCoroutine(bottomUI.Init(true));

        initUI();
        updateUI();

        // Listeners are registered only after the grids exist, so server callbacks cannot reach
        // updateUI before the UI is built.
        initEventListener();

        EventDelegate.Add(m_SortToggle.onChange, OnChangeSortToggle);

        // Removes any existing danmaku UI first, so there is at most one, and loads it again only
        // when on-screen talk is allowed.
        OCFastCompetitionDanmakuUI.RemoveUI();
        if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen)
        {
            OCFastCompetitionDanmakuUI.LoadUI();
        }

        UIManager.GetInstance().OnReadyViewScene(true);
    }

    private void initUI()
    {
        initPage();

        MonoUtils.SetActive(BtnRandomSendMask, false);

        PopUpPanel.gameObject.SetActive(false);
    }

    private void initPage()
    {
        curPageNo = 1;
        curChoose = 0;
        // Seats are half of MaxCompetitor rounded up, and pages are seats divided by four rounded
        // up. For example, MaxCompetitor 20 gives 10 seats and 10/4 + min(1, 2) = 3 pages;
        // MaxCompetitor 7 gives 4 seats and 1 page.
        seatNum = OCFastCompetitionManager.GetInstance().MaxCompetitor / 2 + OCFastCompetitionManager.GetInstance().MaxCompetitor % 2;
        totalPageNo = seatNum / MAX_ITEM_PAGE + Math.Min(1, seatNum % MAX_ITEM_PAGE);
        initPageIndexList();

        // The page arrows appear only when there is more than one page.
        if (totalPageNo > 1)
        {
            BtnPrePage.SetActive(true);
            BtnNextPage.SetActive(true);
        }
        else
        {
            BtnPrePage.SetActive(false);
            BtnNextPage.SetActive(false);
        }
    }


    private void initEventListener()
    {
        UIEventListener.Get(BtnPrePage).onClick = onClickPrevPage;
        UIEventListener.Get(BtnNextPage).onClick = onClickNextPage;
        UIEventListener.Get(BtnDragPage).onDrag = onDragPage;
        UIEventListener.Get(BtnDragPage).onDragEnd = onDragPageEnd;

        UIEventListener.Get(BtnBack).onClick = onClickBack;
        UIEventListener.Get(BtnRandom).onClick = onClickRandom;
        UIEventListener.Get(BtnStart).onClick = onClickStartGame;

        // EventDelegate.Set replaces earlier handlers, whereas the UIEventListener assignments
        // above overwrite single delegates, so calling this more than once does not stack click
        // handlers.
        EventDelegate.Set(mPageBtn.onClick, OnClickPageBtn);

        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateUICallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.RANDOM_MATCH, updateUICallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.EXCHANGE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.LEAVE_ROOM, onLeaveRoom);
    }

    private void OnChangeSortToggle()
    {
        m_SortToggle.value = false;
        var dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_243"));
    }

    // ページ選択時にページドラム起動
    private void OnClickPageBtn()
    {
        // The drumroll opens only with two or more pages, because initPageIndexList leaves the
        // list empty for a single page.
        if (pageIndexList != null && pageIndexList.Count > 1)
        {
            // selectIndex is zero-based and follows the roll through onActiveIndex; the decide
            // button turns it back into a one-based page number.
            int selectIndex = curPageNo - 1;
            System.Action<int> onActiveIndex = delegate (int i)
            {
                selectIndex = i;
            };

            DialogBase dialog = DrumrollDialog.Create(
                pageIndexList,
                selectIndex,
                onActiveIndex, null, null, "");
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_216"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.onPushButton1 = delegate ()
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                setPage(selectIndex + 1);
            };

        }
    }
    // ページ設定
    private void setPage(int page)
    {
        // Page values outside 1..totalPageNo fall back to page 1 instead of being clamped.
        if (totalPageNo <= 1)
        {
            return;
        }
        curPageNo = page;
        if (curPageNo > totalPageNo || curPageNo < 1)
        {
            curPageNo = 1;
        }
        updateUI();
    }

    // コンスト表作製
    private void initPageIndexList()
    {
        if (pageIndexList == null)
        {
            pageIndexList = new List<string>();
        }
        pageIndexList.Clear();
        // Holds "1".."N" as strings for the drumroll, and stays empty when there is only one page.
        if (totalPageNo > 1)
        {
            for (int i = 1; i <= totalPageNo; i++)
            {
                pageIndexList.Add(i.ToString());
            }
        }
    }


    // ゲーム開始
    private void onClickStartGame(GameObject btn)
    {
        // The effect manager is given the start button before startFight so the countdown effect
        // can attach to it.
        OCFastEffectManager.GetInstance().countDownObj = BtnStart;
        OCFastCompetitionManager.GetInstance().startFight();
    }

    private void onClickRandom(GameObject btn)
    {
        // Clicks are ignored while the cooldown mask runs.
        if (!enableCooldown)
        {
            OCFastCompetitionManager.GetInstance().RandomMatch();
        }
    }

    /// <summary>
    /// Starts the mask at full fill; Update shrinks fillAmount to 0 over RANDOM_INTERVAL seconds
    /// and then hides the mask and clears enableCooldown.
    /// </summary>
    private void StartRandomSendCooldown()
    {
        MonoUtils.SetActive(BtnRandomSendMask, true);
        BtnRandomSendMask.fillAmount = 1;
        enableCooldown = true;
        startCoolTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Switches between the seat view and the ready-deck view by swapping which of the two objects
    /// is active.
    /// </summary>
    private void showHideDeckReadView()
    {
        if (_mainObj.activeSelf)
        {
            ShowDeckReadView();
            _mainObj.SetActive(false);
        }
        else
        {
            hideDeckReadView();
            _mainObj.SetActive(true);
        }
    }

    private void ShowDeckReadView()
    {
        // The ready-deck UI is created and initialized once, then only shown or hidden afterwards.
        if (_readyDeckObj == null)
        {
            _readyDeckObj = NGUITools.AddChild(this.gameObject, _readyDeckPrefab);
            _readyDeckUI = _readyDeckObj.GetComponent<OCFastRoomReadyDeckUI>();
            _readyDeckUI.Initialize();
        }
        if (_readyDeckObj != null)
        {
            _readyDeckObj.SetActive(true);
        }
    }
    private void hideDeckReadView()
    {
        if (_readyDeckObj != null)
        {
            _readyDeckObj.SetActive(false);
        }
    }

    //戻るを押した時。
    private void onClickBack(GameObject btn)
    {
        var sText = Wizard.Data.SystemText;

        var aDialog = UIManager.GetInstance().CreateDialogClose();
        aDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        aDialog.SetText(sText.Get("Nt_Offline_019"));
        aDialog.onPushButton1 += delegate ()
        {
            // Spectators leave without emitting the leave request; players do emit it.
            leave(!OCFastCompetitionManager.GetInstance().IsWatchBattle);
        };
    }

    private void leave(bool isNeedEmit = true)
    {
        // Tells the ready-deck UI it is leaving, but only if that UI was ever created.
        if (_readyDeckUI != null)
        {
            _readyDeckUI.ExitRoomNt();
        }
        OCFastCompetitionManager.GetInstance().LeaveRoom(isNeedEmit);
    }

    /// <summary>
    /// Runs when the server sends LEAVE_ROOM. It closes every open dialog, shows a notice, and on
    /// OK leaves without emitting, since the server already ended the stay.
    /// </summary>
    private void onLeaveRoom(JsonData data = null)
    {
        UIManager.GetInstance().dialogAllClear();
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetSize(DialogBase.Size.S);
        dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_070"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.onPushButton1 = delegate ()
        {
            leave(false);
        };
    }

    private void onClickPrevPage(GameObject btn)
    {
        if (totalPageNo <= 1)
        {
            return;
        }
        // Moves back one page and wraps from page 1 to the last page.
        --curPageNo;
        if (curPageNo <= 0)
        {
            curPageNo = totalPageNo;
        }
        if (switchingPage)
        {
            updateUI();
        }
        switchingPage = true;
        // Resets to the centre before the tween so the grids slide 980 units right. On finish they
        // snap back and updateUI redraws, so the middle grid then shows the new current page.
        pageParent.transform.localPosition = Vector3.zero;
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(980, 0, 0)).SetOnFinished(delegate ()
        {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });
    }

    private void onClickNextPage(GameObject btn)
    {
        if (totalPageNo <= 1)
        {
            return;
        }
        // Moves forward one page and wraps from the last page to page 1; the slide goes left.
        ++curPageNo;
        if (curPageNo > totalPageNo)
        {
            curPageNo = 1;
        }

        if (switchingPage)
        {
            updateUI();
        }
        switchingPage = true;
        pageParent.transform.localPosition = Vector3.zero;
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(-980, 0, 0)).SetOnFinished(delegate ()
        {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });
    }

    public void onDragPage(GameObject btn, Vector2 delta)
    {
        if (!dragingPage)
        {
            dragingPage = true;
            // Dragging left turns to the next page and dragging right to the previous one, on the
            // first drag event only.
            if (delta.x < 0)
            {
                onClickNextPage(null);
            }
            else
            {
                onClickPrevPage(null);
            }
        }
    }

    public void onDragPageEnd(GameObject btn)
    {
        dragingPage = false;
    }

    // 他プレイヤー削除
    public void OnClickDeleteCompetitor(int seatID, int viewId)
    {
        OCFastCompetitionManager.GetInstance().DeleteCompetitor(seatID, viewId);
    }

    // マス目がクリックされた場合
    public void OnClickChoose(int seatID, OCFastCompetitor competitor)
    {
        // Highlights the chosen seat, then clears the choice and redraws when the popup hides. A
        // new hide handler is added on each click.
        curChoose = seatID;
        updateUI();

        PopUpPanel.Show(seatID, competitor, this);
        PopUpPanel.hideCallBackOut += delegate
        {
            curChoose = 0;
            updateUI();
        };
    }

    /// <summary>
    /// サーバーからのコールバックでページの表示を更新する。
    /// </summary>
    private void updateUICallBack(JsonData data = null)
    {
        // Updates that arrive while the start effect plays are dropped, so the grids are not
        // redrawn under it.
        if (OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
        {
            return;
        }

        // A playerEnter event records the entering viewer id, which updateUI passes only to the
        // current-page grid for one redraw.
        if (data != null && data.Keys.Contains("uri") && data["uri"].ToString() == "playerEnter")
        {
            if (data.Keys.Contains("playerInfo"))
            {
                enterPlayerId = data["playerInfo"]["viewerId"].ToInt();
            }
            isPlayerEnter = true;
        }
        // Each roomInfo event resynchronizes the countdown with the manager's remaining room time.
        if (data != null && data.Keys.Contains("uri") && data["uri"].ToString() == "roomInfo")
        {
            setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
        }

        updateUI();

    }

    bool isPlayerEnter = false;
    int enterPlayerId = 0;


    /// <summary>
    /// ページの表示情報を更新する。
    /// </summary>
    void updateUI()
    {
        OCFastCompetitionManager manaInst = OCFastCompetitionManager.GetInstance();
        // All children are hidden first; the loops below reuse the first children and add more
        // from the item template only when fewer than four exist.
        int child = gridPage1.transform.childCount;
        for (int i = 0; i < child; i++)
        {
            gridPage1.transform.GetChild(i).gameObject.SetActive(false);
        }
        // gridPage1 shows the previous page. On page 1 it wraps to the last page's first seat:
        // with seatNum 10, 10 % 4 = 2, so the start is 10 - 2 = 8 and it shows seats 9 and 10.
        int seatID = (curPageNo - 2) * MAX_ITEM_PAGE;

        if (seatID < 0)
        {
            seatID = seatNum - (seatNum % MAX_ITEM_PAGE == 0 ? MAX_ITEM_PAGE : seatNum % MAX_ITEM_PAGE);
        }

        for (int i = 0; i < MAX_ITEM_PAGE && seatID < seatNum && seatID >= 0; i++, seatID++)
        {
            OCFastCompetitionRoomItem item;
            if (i < child)
            {
                item = gridPage1.transform.GetChild(i).GetComponent<OCFastCompetitionRoomItem>();
            }
            else
            {
                item = NGUITools.AddChild(gridPage1.gameObject, itemPage1.gameObject).GetComponent<OCFastCompetitionRoomItem>();
            }
            item.gameObject.SetActive(true);
            item.InitUI(this);
            // Items take one-based seat numbers, so zero-based index 0 is seat 1.
            item.UpdateUI(seatID + 1, curChoose, 0);
        }
        gridPage1.Reposition();

        child = gridPage2.transform.childCount;
        for (int i = 0; i < child; i++)
        {
            gridPage2.transform.GetChild(i).gameObject.SetActive(false);
        }

        // gridPage2 shows the current page. With page 2 and seatNum 10 it shows seats 5 to 8.
        seatID = (curPageNo - 1) * MAX_ITEM_PAGE;
        for (int i = 0; i < MAX_ITEM_PAGE && seatID < seatNum; i++, seatID++)
        {
            OCFastCompetitionRoomItem item;
            if (i < child)
            {
                item = gridPage2.transform.GetChild(i).GetComponent<OCFastCompetitionRoomItem>();
            }
            else
            {
                item = NGUITools.AddChild(gridPage2.gameObject, itemPage2.gameObject).GetComponent<OCFastCompetitionRoomItem>();
            }
            item.gameObject.SetActive(true);
            item.InitUI(this);
            // Only the current page is given the entering player's id, and only on the redraw
            // right after a playerEnter event.
            if (isPlayerEnter == true)
            {
                item.UpdateUI(seatID + 1, curChoose, enterPlayerId);
            }
            else
            {
                item.UpdateUI(seatID + 1, curChoose, 0);
            }
        }
        gridPage2.Reposition();

        child = gridPage3.transform.childCount;
        for (int i = 0; i < child; i++)
        {
            gridPage3.transform.GetChild(i).gameObject.SetActive(false);
        }

        // gridPage3 shows the next page. From the last page it wraps to seat 1: with page 3 and
        // seatNum 10, 12 ≥ 10 resets the start to 0.
        seatID = curPageNo * MAX_ITEM_PAGE;

        if (seatID >= seatNum)
        {
            seatID = 0;
        }
        for (int i = 0; i < MAX_ITEM_PAGE && seatID < seatNum; i++, seatID++)
        {
            OCFastCompetitionRoomItem item;
            if (i < child)
            {
                item = gridPage3.transform.GetChild(i).GetComponent<OCFastCompetitionRoomItem>();
            }
            else
            {
                item = NGUITools.AddChild(gridPage3.gameObject, itemPage3.gameObject).GetComponent<OCFastCompetitionRoomItem>();
            }
            item.gameObject.SetActive(true);
            item.InitUI(this);
            item.UpdateUI(seatID + 1, curChoose, 0);
        }
        gridPage3.Reposition();

        // Shows the "current / total" page label; the page button is visible only when there are
        // several pages.
        mLabelPage.text = Wizard.Data.SystemText.Get("Nt_Common_006", new string[2] { curPageNo.ToString(), totalPageNo.ToString() });
        mPageBtn.gameObject.SetActive(totalPageNo > 1);
        // Clears the entry flag, so only one redraw passes the entering player's id.
        isPlayerEnter = false;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    protected override void onClose()
    {
        GameMgr.GetIns().GetSoundMgr().StopVoiceAll(0.5f);
        GameMgr.GetIns().GetEffectMgr().DisposeLatestMadeEffects();
        // If the start effect is still playing on close, its pending finish callbacks run before
        // all effects are cleared.
        if (OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
        {
            OCFastEffectManager.GetInstance().DoEffectFinishCallBackList();
        }
        OCFastEffectManager.GetInstance().ClearAllOCEffect(false);
        OCFastCompetitionDanmakuUI.RemoveUI();
        base.onClose();
        // Listeners are removed here and again in OnDestroy, so a closed screen receives no server
        // updates.
        removeListener();
    }

    protected override void OnDestroy()
    {
        removeListener();
        base.OnDestroy();
        // Releases the background and effect assets that Init loaded.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
    }

    private void removeListener()
    {
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateUICallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.RANDOM_MATCH, updateUICallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.EXCHANGE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, updateUICallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.LEAVE_ROOM, onLeaveRoom);
    }

    // 現在の時間更新
    void updateLeftTime(bool isFloat = false)
    {

        // warningLastTimeCount is the time left on the current warning banner. It is reduced by
        // the time since the last tick, timePastTotal, and clamped at 0.
        if (warningLastTimeCount > 0)
        {
            warningLastTimeCount -= timePastTotal;
            if (warningLastTimeCount < 0) warningLastTimeCount = 0;
        }

        bool isWarning = false;
        string strReadable = "";

        if (warningLastTimeCount <= 0)
        {
            waningShowTimeInt = 0;
            // When no banner is showing, the first threshold lower than the time left is chosen,
            // so array order decides which one applies.
            for (int i = 0; i < warningTimeArr.Length; i++)
            {
                if (timeLeftCount > warningTimeArr[i])
                {
                    isWarning = true;
                    waningShowTimeInt = warningTimeArr[i];
                    break;
                }
            }

            // A banner starts only when this tick crosses the threshold. For example, with
            // threshold 60 and 60.4 s left, a 1 s tick gives 59.4 < 60, so the banner is shown for
            // warningLastTime seconds.
            if (isWarning && (timeLeftCount - timePastTotal) < waningShowTimeInt)
            {
                warningLastTimeCount = warningLastTime;
                if (waningShowTimeInt < 60)
                {
                    strReadable = waningShowTimeInt.ToString() + "秒";
                }
                else
                {
                    // Thresholds of 60 or more are shown as minutes and seconds; 90 becomes 1
                    // minute 30 seconds.
                    int second = waningShowTimeInt % 60;
                    strReadable = (waningShowTimeInt / 60).ToString() + "分钟" + second + "秒";
                }
            }
        }
        else
        {
            // While a banner is up, its remaining time is worked out again from the clock, which
            // also covers joining the room partway through.
            if (waningShowTimeInt > 0)
            {
                //中途入室の場合
                if (waningShowTimeInt < (timeLeftCount - timePastTotal))
                {
                    warningLastTimeCount = 0;
                    waningShowTimeInt = 0;
                }
                else if ((waningShowTimeInt - (timeLeftCount - timePastTotal)) < warningLastTime)
                {
                    // The time since crossing is threshold minus time left; with threshold 60, 58
                    // s left and a 5 s display, 60 - 58 = 2, so 3 s of banner remain.
                    warningLastTimeCount = warningLastTime - (waningShowTimeInt - (timeLeftCount - timePastTotal));
                    if (waningShowTimeInt < 60)
                    {
                        strReadable = waningShowTimeInt.ToString() + Wizard.Data.SystemText.Get("Nt_Offline_258");
                    }
                    else
                    {
                        int second = waningShowTimeInt % 60;
                        string p2 = second > 0 ? (second + Wizard.Data.SystemText.Get("Nt_Offline_258")) : "";
                        strReadable = (waningShowTimeInt / 60).ToString() + Wizard.Data.SystemText.Get("Nt_Offline_257") + p2;
                    }
                }
                else
                {
                    warningLastTimeCount = 0;
                    waningShowTimeInt = 0;
                }
            }
        }

        // The displayed time falls by the real elapsed time gathered in Update and is clamped at
        // 0.
        timeLeftCount -= timePastTotal;
        if (timeLeftCount < 0) timeLeftCount = 0;

        if (isFloat)
        {
            // Under warningTime, NGUI color tags show one decimal in red.
            _leftTimeLbl.text = "[ff0000]" + timeLeftCount.ToString("f1") + "[-]";
        }
        else
        {
            _leftTimeLbl.text = OCFastCompetitionManager.GetInstance().getLeftTimeString((int)timeLeftCount);
        }

        if (warningLastTimeCount > 0)
        {
            WarningObject.SetActive(true);
            WarningLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_251", new string[] { "[ff0000]" + strReadable + "[-]" });
        }
        else
        {
            // With no banner time left, the warning state is reset and the label is emptied; the
            // offline check in Update relies on that empty label.
            waningShowTimeInt = 0;
            WarningObject.SetActive(false);
            WarningLabel.text = "";
        }
    }

    int[] warningTimeArr;
    int warningLastTime = 0;

    float warningLastTimeCount = 0;

    int waningShowTimeInt = 0; //現在の警告状態

    /// <summary>
    /// Sets the countdown in seconds; calls come from onOpen, roomInfo events and focus regain.
    /// </summary>
    public void setLeftTime(int leftTime)
    {
        timeLeftCount = leftTime;
    }

    private float timeLeftCount = 0f;
    /// <summary>
    /// Real time gathered since the last countdown tick; it is reset after each tick.
    /// </summary>
    private float timePastTotal = 0;

    private bool isPlayNumCountEffect = false;
    private bool isPlayStartBtnEffect = false;

    public void Update()
    {

        if (timeLeftCount > 0)
        {
            // The tick runs every 1 s until warningTime, then every 0.1 s, and each tick subtracts
            // the full gathered time, so the rate does not cause drift.
            timePastTotal += Time.deltaTime;

            if (timeLeftCount >= warningTime)
            {
                if (timePastTotal >= 1f)
                {
                    updateLeftTime();
                    timePastTotal = 0;
                }
            }
            else
            {
                if (timePastTotal >= 0.1f)
                {
                    updateLeftTime(true);
                    timePastTotal = 0;
                }
            }

            // Each effect plays once, when its threshold is first reached: the number countdown at
            // 6 s and the button effect at timeStartBtnEffect; the flags keep them from playing
            // again.
            if (timeLeftCount <= 6f && !isPlayNumCountEffect)
            {
                isPlayNumCountEffect = true;
                OCFastEffectManager.GetInstance().playNumCountEffect(BtnStart);
            }

            if (timeLeftCount <= timeStartBtnEffect && !isPlayStartBtnEffect)
            {
                isPlayStartBtnEffect = true;
                OCFastEffectManager.GetInstance().playStartBtnEffect(BtnStart);
            }

        }
        if (enableCooldown)
        {
            float maximum = RANDOM_INTERVAL;
            // The fill is the remaining cooldown divided by RANDOM_INTERVAL; 2 s into a 5 s
            // cooldown gives 3 / 5 = 0.6.
            float cooldown = maximum - (Time.realtimeSinceStartup - startCoolTime);
            if (cooldown <= 0f)
            {
                MonoUtils.SetActive(BtnRandomSendMask, false);
                enableCooldown = false;
            }
            else
            {
                float fillAmoutn = cooldown / maximum;
                BtnRandomSendMask.fillAmount = fillAmoutn;
            }
        }

        // Network state is checked once per second.
        timePastRedWarning += Time.deltaTime;
        if (timePastRedWarning >= 1)
        {
            timePastRedWarning = 0;
            bool isNetWorkOpen = OCFastCompetitionManager.GetInstance().IsOCNetworkOpen();

            // It acts only when the offline banner disagrees with the network state. Showing the
            // banner hides the timed warning; clearing it restores the warning only if the warning
            // still has text.
            if ((isNetWorkOpen == RedWarningObj.activeSelf))
            {
                RedWarningObj.SetActive(!isNetWorkOpen);
                if (RedWarningObj.activeSelf)
                {
                    WarningObject.SetActive(!RedWarningObj.activeSelf);
                }
                else
                {
                    if (!string.IsNullOrEmpty(WarningLabel.text))
                    {
                        WarningObject.SetActive(!RedWarningObj.activeSelf);
                    }
                }

            }
        }
    }

    /// <summary>
    /// On regaining focus, the timer is resynchronized from the manager, because Update does not
    /// run while the app is in the background.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            OCFastCompetitionManager.GetInstance().setTimeLeftSecondRoomState();
            setLeftTime(OCFastCompetitionManager.GetInstance().OCFastRoomStateTimeLeft);
        }
    }
}
