/*
 * Drives a screen that lists competition rooms for joining or watching, plus a second schedule
 * view that ChangeView switches to. On first start, initUI asks for schedule data and, in a
 * separate chain, for friend info and then the room list page. It then gathers emblem, rank, skin
 * and background asset paths, loads them as one group, and lets updateUI filter, sort and show up
 * to MAX_ROOM_NUM room cells before the view is reported ready. Joining by a typed room ID or
 * through the detail popup fetches the room detail and checks its tables to decide whether the
 * player resumes a battle, re-enters, types a room code or goes to the watch hall. Those flows and
 * openOCPassInput share the static passWordDialog, and each closes the previous one before opening
 * its own. The schedule view builds one button per competition type, with an All button first when
 * there are several types, and groups entries by calendar day; onClose releases the loaded assets
 * and resets the list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using BrivoRix.Unity3d;

public class OCFastCompetitionWatchUI : UIBase
{
	/// <summary>
	/// Textures keyed by asset path, filled by GetTexture outside low battle quality and emptied in
	/// releaseResources.
	/// </summary>
	private Dictionary<string, Texture> loadTexsDic = new Dictionary<string, Texture>();
	/// <summary>
	/// Asset paths gathered by loadResources and loaded as one group. The list is only cleared on
	/// close, so repeated refreshes keep adding to it; the Distinct pass in loadResources removes
	/// the repeats.
	/// </summary>
	private List<string> abList = new List<string>();

	/// <summary>
	/// Main tab buttons. After initUI only index 0 keeps its UIButton enabled; the rest are greyed
	/// out.
	/// </summary>
	public GameObject[] TabGroup;
	public GameObject BtnSetting;
	public GameObject BtnNextRecommend;
	public GameObject BtnJoin;

	/// <summary>
	/// Root objects of the two views; ChangeView activates exactly one of them.
	/// </summary>
	public GameObject watch;
	public GameObject schedule;
	public GameObject BtnWatch;
	public GameObject BtnSchedule;
	public GameObject BtnAll;
	/// <summary>
	/// Prefab cloned by CreateButtonItem for each competition type button.
	/// </summary>
	public GameObject buttonItem;
	/// <summary>
	/// Grid holding one date group per day; it also carries the UIScrollView that CreateDateItem
	/// resets.
	/// </summary>
	public UIGrid view;
    /// <summary>
    /// Row of schedule type buttons. Its local position switches between originalPos and moveUpPos
    /// depending on how many types exist.
    /// </summary>
    public UIGrid buttons;
    public GameObject dateItem;
	public GameObject scheduleInfoItem;
    public GameObject btnCreateRoom;
    public GameObject btnRefresh;
    /// <summary>
    /// Scroll area and empty-schedule marker, shown alternately depending on whether allList has
    /// entries.
    /// </summary>
    public GameObject scroll;
    public GameObject noSchedule;

    // 组件
    public UIGrid Grid;
	/// <summary>
	/// Room cell prefab. It is cloned only when the Grid has fewer children than the cells needed.
	/// </summary>
	public OCFastCompetitionWatchItem Item;
	/// <summary>
	/// Detail popup prefab. It is instantiated once into objDetailPopup on first use and reused
	/// after that.
	/// </summary>
	public OCFastCompetitionWatchPopup PrefabDetail;
	private OCFastCompetitionWatchPopup objDetailPopup;

	public UITexture TexBG;
	public UILabel TxtSortType;

	// 状态
	private string BGName = "bg_mausoleum_1_1";
	/// <summary>
	/// Index into TabGroup; only initUI reads it.
	/// </summary>
	private int curTab = 0;
    /// <summary>
    /// Index into sortTypeList that also picks the filter in updateUI: 0 keeps every room, 1 keeps
    /// Standby rooms, 2 keeps official rooms, 3 keeps rooms with at least one friend.
    /// </summary>
    private int curSortType = 0;
    /// <summary>
    /// View id passed to ChangeView for the schedule view; the watch view uses watchView, which is
    /// 0.
    /// </summary>
    private int scheduleView = 1;
    /// <summary>
    /// Minimum seconds between room list refreshes in onClickNextRecommend. initUI overwrites it
    /// from system text.
    /// </summary>
    private int clickTimeLimit = 10;
    private List<string> sortTypeList;

    public GameObject nodataObj;
    /// <summary>
    /// Time.time of the last accepted refresh. Because it starts at 0, the first refresh is
    /// accepted only once Time.time passes clickTimeLimit.
    /// </summary>
    private float clickTime = 0;
    /// <summary>
    /// Minimum seconds between schedule refreshes, measured against Timer in real time.
    /// </summary>
    private float intervalTime = 5;
    /// <summary>
    /// Type-button row positions: originalPos is used when the All button is shown, moveUpPos when
    /// there is a single type button.
    /// </summary>
    private Vector3 originalPos = new Vector3(-470, 70, 0);
    private Vector3 moveUpPos = new Vector3(-470, 160, 0);
    /// <summary>
    /// Caps the shown room cells. It is also the fallback refresh limit and the length limit of the
    /// room code inputs.
    /// </summary>
    private const int MAX_ROOM_NUM = 10;

    private UISprite watchSprite;
    private UISprite scheduleSprite;
    private UIButton watchButton;
    private UIButton scheduleButton;

    // 页面(观战/赛程)枚举
    private int watchView = 0;

    /// <summary>
    /// Schedule type buttons in creation order. When the All button exists it sits at index 0, and
    /// OnClickRefresh relies on that when it keeps only index 0.
    /// </summary>
    List<GameObject> btns = new List<GameObject>();

    /// <summary>
    /// Date group objects from the last CreateDateItem call, destroyed before each rebuild.
    /// </summary>
    GameObject[] items;

    /// <summary>
    /// Never assigned here, so it stays 0. It names the All button, and onClickType checks a parsed
    /// button name against it.
    /// </summary>
    private int all;

    /// <summary>
    /// Time.realtimeSinceStartup when the last schedule refresh started.
    /// </summary>
    float Timer = 0.0f;

    /// <summary>
    /// Room code dialog and its input field from the onClickJoin flow. OnChangeCodeInput reads
    /// both, so they must be set before that callback runs.
    /// </summary>
    private DialogBase _dialogCodeInput;
    private UIInput _codeInput;

    // 初始化
    private void Awake()
	{
        // Labels for the sort drumroll. Their order must match the curSortType values checked in
        // updateUI.
        sortTypeList = new List<string>();
        sortTypeList.Add(Wizard.Data.SystemText.Get("Nt_Offline_062"));
		sortTypeList.Add(Wizard.Data.SystemText.Get("Nt_Offline_063"));
		sortTypeList.Add(Wizard.Data.SystemText.Get("Nt_Offline_064"));
		sortTypeList.Add(Wizard.Data.SystemText.Get("Nt_Offline_065"));
    }

	// 起動時
	public override void onFirstStart()
	{
		// Cached for ChangeView. That method dereferences these fields, so it must not run before
		// onFirstStart.
		watchSprite = BtnWatch.GetComponent<UISprite>();
        scheduleSprite = BtnSchedule.GetComponent<UISprite>();
        watchButton = BtnWatch.GetComponent<UIButton>();
        scheduleButton = BtnSchedule.GetComponent<UIButton>();

        // On IphoneX, the join button moves to local x 630 and the setting button takes its world
        // x. Both wide-screen branches widen the background to 1800.
        if (UIManager.IsIphoneX)
        {
            BtnJoin.transform.localPosition = new Vector3(630, BtnJoin.transform.localPosition.y, BtnJoin.transform.localPosition.z);
            BtnSetting.transform.position = new Vector3(BtnJoin.transform.position.x, BtnSetting.transform.position.y, BtnSetting.transform.position.z);
            TexBG.width = 1800;
        }
        else if (UIManager.IsBlow1_5Rate()){
            TexBG.width = 1800;
        }

        // Hides the footer and builds the top bar whose view-change parameter calls
        // MyPageMenu.Instance.GoToRoomMatch when the change finishes.
        IsShowFooterMenu = false;
		UIManager.GetInstance().ShowFooterMenu(false);
		UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
		param.MyPageMenuIndex = 2;
		param.OnFinishChangeView = delegate ()
		{
			MyPageMenu.Instance.GoToRoomMatch();
		};
		UIManager.GetInstance().CreateTopBar(this.gameObject, Wizard.Data.SystemText.Get("Nt_Offline_055"), UIManager.ViewScene.MyPage, false, param);

		// initUI calls onClickTab directly, so it can run before the click listeners are bound;
		// base.onFirstStart runs last.
		this.initUI();
		this.initEventListener();

		base.onFirstStart();
	}

	/// <summary>
	/// Releases this screen's asset group and resets OCFastRoomListLastPage, so the next opening
	/// passes page 0 to OCFastCompetitionRoomListTask.
	/// </summary>
	protected override void onClose()
	{
		base.onClose();

		this.releaseResources();
		// 重置列表起始位置
		OCFastCompetitionManager.GetInstance().OCFastRoomListLastPage = 0;
	}

	private void releaseResources()
	{
		// Removes the whole loaded group, empties the path list and texture cache, then asks Unity
		// to unload assets that are no longer referenced.
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this.abList);
		this.abList.Clear();
		this.loadTexsDic.Clear();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Returns the texture at path, caching it by path except in low battle quality, where every
	/// call loads again.
	/// </summary>
	public Texture GetTexture(string path)
	{
		if (Cute.Toolbox.QualityManager.IsLowBattleQuality())
		{
			return Cute.Toolbox.ResourcesManager.LoadObject(path, true, false) as Texture;
		}

		// A failed load returns null without caching, so a later call tries again.
		if (!this.loadTexsDic.ContainsKey(path))
        {
            var loadedObj = Cute.Toolbox.ResourcesManager.LoadObject(path, true, false);
            if (loadedObj == null) {
                return null;
            }
			this.loadTexsDic.Add(path, loadedObj as Texture);
		}

		return this.loadTexsDic[path];
	}

	/// <summary>
	/// Collects three asset paths per room in the manager's room list, plus the background, and
	/// loads them together before running callback.
	/// </summary>
	private void loadResources(Action callback)
	{
		List<OCFastCompetitionRoom> list = OCFastCompetitionManager.GetInstance().OCFastCompetitionRoomList;

		string path;
		for (int i = 0; i < list.Count; i++)
		{
			// Rank is formatted with two digits, so rank 5 becomes "05" in the rank icon path.
			OCFastCompetitionRoom info = list[i];
			// 主人徽章
			path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.owner_info.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S);
			this.abList.Add(path);
			// 主人排位段位
			path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.owner_info.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
			this.abList.Add(path);
			// 配合者角色
			path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.owner_info.skin_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail);
			this.abList.Add(path);
		}



		// The background path is added last; the same path is fetched from the cache later in
		// updateUI.
		path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(this.BGName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground);
		this.abList.Add(path);
		
		// Removes repeats, such as two rooms whose owners share an emblem, before the group load.
		abList = abList.Distinct().ToList();

		// callback runs only after the group load finishes, so updateUI can fetch the textures
		// from loaded assets.
		Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(this.abList, delegate
		{
			Cute.EventExtension.Call(callback);
		});
	}

	/// <summary>
	/// 请求数据
	/// </summary>
	private void requestData(Action callback)
	{
		// 请求好友信息
		base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new Wizard.FriendInfoTask(), delegate (Cute.NetworkTask.ResultCode a) {
            // The room list request starts only inside the friend info callback, so the two run in
            // order. Neither result code is checked, and callback runs either way.
            OCFastCompetitionRoomListTask OCTask = new OCFastCompetitionRoomListTask();
            OCTask.SetParameter(OCFastCompetitionManager.GetInstance().OCFastRoomListLastPage);
			base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(OCTask, delegate (Cute.NetworkTask.ResultCode b) {
				Cute.EventExtension.Call(callback);
			}));
		}));
	}

    // 初始化界面
    private void initUI()
	{
		// The schedule request runs on its own and does not wait for the room list chain below.
		RequestScheduleData();
		// On failure, TryParse leaves parsedLimit at 0, so the else branch sets the MAX_ROOM_NUM
		// fallback again.
		int parsedLimit = MAX_ROOM_NUM;
		if (int.TryParse(Wizard.Data.SystemText.Get("Nt_Offline_133"), out parsedLimit))
		{
			clickTimeLimit = parsedLimit;
		}
		else
		{
			clickTimeLimit = MAX_ROOM_NUM;
		}
		// Request, then asset load, then updateUI. The scene is reported ready only after the
		// first list is built.
		this.requestData(delegate ()
		{
			this.loadResources(delegate ()
			{
				this.updateUI();
				// 显示界面
				UIManager.GetInstance().OnReadyViewScene(true, null, null);
			});
		});
		// 执行Tab
		if (this.TabGroup.Length > 0)
		{
			// Applies the starting tab before the other tabs are disabled. With curTab at 0, no
			// dialog opens.
			this.onClickTab(this.TabGroup[this.curTab]);
		}
		// Every tab after the first gets its UIButton disabled and is drawn grey.
		for (int i = 0; i < this.TabGroup.Length; i++)
		{
			if (i > 0)
			{
				this.TabGroup[i].GetComponent<UIButton>().enabled = false;
				UIManager.SetObjectToGrey(this.TabGroup[i], true, true);
			}
		}
	}

	/// <summary>
	/// 初始化监听器
	/// </summary>
	private void initEventListener()
	{
		// 绑定Tab按钮
		for (int i = 0; i < this.TabGroup.Length; i++)
		{
			// All tabs share onClickTab, which finds the clicked tab by reference.
			UIEventListener.Get(this.TabGroup[i]).onClick = this.onClickTab;
		}
		UIEventListener.Get(this.BtnSetting).onClick = this.onClickSetting;
		UIEventListener.Get(this.BtnJoin).onClick = this.onClickJoin;
		UIEventListener.Get(this.BtnNextRecommend).onClick = this.onClickNextRecommend;
		UIEventListener.Get(this.BtnWatch).onClick = this.onClickWatch;
		UIEventListener.Get(this.BtnSchedule).onClick = this.onClickSchedule;
		UIEventListener.Get(this.btnRefresh).onClick = this.OnClickRefresh;
		// When OC_CREATE_ROOM_FLAG is enabled, a dialog offers a web view at the Nt_Url_027
		// address instead of room creation; otherwise the room creation screen opens.
		UIEventListener.Get(btnCreateRoom).onClick = delegate (GameObject g) {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            Wizard.SystemText system = Wizard.Data.SystemText;
            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.OC_CREATE_ROOM_FLAG))
            {
                var dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(DialogBase.Size.M);
                dialog.SetTitleLabel(system.Get("Nt_Offline_124"));
                dialog.SetText(system.Get("Nt_Offline_125"), false);
                dialog.AddButton(DialogBase.ButtonType.Blue, true, system.Get("Nt_Offline_126"));
                dialog.SetButtonDelegate(delegate () {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(system.Get("Nt_Url_027"));
                }, null, null, null, null);
            }
            else
            {
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionCreate, null, null);
            }
		};
	}

	/// <summary>
	/// 隐藏列表
	/// </summary>
	private void hideList()
	{
		// Deactivates every room cell without destroying it, so the cells can be reused.
		int count = this.Grid.transform.childCount;
		for (int i = 0; i < count; i++)
		{
            this.Grid.transform.GetChild(i).gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// 创建列表
	/// </summary>
	private void updateUI()
	{
		// The third argument is true here, while loadResources builds the same background path
		// without it.
		this.TexBG.mainTexture = this.GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(this.BGName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true));

		// The count taken before hiding the cells tells the loop below how many existing cells it
		// can reuse.
		int count = this.Grid.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			this.Grid.transform.GetChild(i).gameObject.SetActive(false);
		}

        // Copies the manager's list, so the filtering and sorting below leave the shared list
        // untouched.
        List<OCFastCompetitionRoom> list = new List<OCFastCompetitionRoom>(OCFastCompetitionManager.GetInstance().OCFastCompetitionRoomList);

        TxtSortType.text = sortTypeList[curSortType];
        // Walks backward so that RemoveAt does not shift entries not yet visited.
        if (curSortType != 0)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                OCFastCompetitionRoom info = list[i];
                if (curSortType == 1 && info.state != OCFastCompetitionManager.RoomStateType.Standby)
                {
                    list.RemoveAt(i);
                }
                else if (curSortType == 2 && !info.is_offcial)
                {
                    list.RemoveAt(i);
                }
                else if (curSortType == 3 && info.friend_num <= 0)
                {
                    list.RemoveAt(i);
                }
            }
        }

        // Official rooms come first. Within the same official flag, equal states order by larger
        // click_time first. Different states put Standby first; if neither room is Standby, larger
        // click_time goes first. Example: two official rooms, one Standby with click_time 10 and
        // one in another state with click_time 50, give the Standby room first.
        list.Sort(delegate (OCFastCompetitionRoom a, OCFastCompetitionRoom b)
        {
            // 优先匹配房间 true优先
            bool isOfficialA = a.is_offcial;
            bool isOfficialB = b.is_offcial;
            if (isOfficialA == isOfficialB)
            {
                // 优先状态 ，少数值优先
                OCFastCompetitionManager.RoomStateType stateA = a.state;
                OCFastCompetitionManager.RoomStateType stateB = b.state;
                // 最近发起 大数值优先
                int timeA = a.click_time;
                int timeB = b.click_time;
                if (stateA == stateB)
                {
                    if (timeA > timeB)
                    {
                        return -1;
                    }
                    else if (timeA < timeB)
                    {
                        return 1;
                    }
                    return 0;
                }
                else
                {
                    if (stateA == OCFastCompetitionManager.RoomStateType.Standby)
                    {
                        return -1;
                    }
                    else if (stateB == OCFastCompetitionManager.RoomStateType.Standby)
                    {
                        return 1;
                    }
                    if (timeA > timeB)
                    {
                        return -1;
                    }
                    else if (timeA < timeB)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            else
            {
                // Official flags differ here, so the official room goes first regardless of state
                // or time.
                if (isOfficialA)
                {
                    return -1;
                }
                return 1;
            }
        });


        // 目前控制10条数据
        for (int i = 0; i < list.Count && i < MAX_ROOM_NUM; i++)
        {
            // At most MAX_ROOM_NUM cells. For example, 14 rooms with 6 existing cells reuse 6
            // cells, add 4, and leave the last 4 rooms unshown.
            GameObject roomCell;
            // 已有子物体
            if (i < count)
            {
                roomCell = this.Grid.transform.GetChild(i).gameObject;
            }
            else
            {
                roomCell = NGUITools.AddChild(this.Grid.gameObject, this.Item.gameObject);
            }
            // Cells are renamed to their sorted index each rebuild.
            roomCell.name = i.ToString();
            roomCell.SetActive(true);
            OCFastCompetitionRoom info = list[i];
            roomCell.GetComponent<OCFastCompetitionWatchItem>().UpdateUI(this, info);
        }
        // Repositions after all cells are active, so hidden cells take no space.
        this.Grid.Reposition();

        // The no-data marker depends on the filtered list, so a filter can show it while the
        // manager still holds rooms.
        nodataObj.SetActive(list.Count <= 0);
    }

    /// <summary>
    /// 点击主Tab
    /// </summary>
    private void onClickTab(GameObject tab)
	{
		 // The sound plays on every click, including clicks on disabled tabs, which then do
		 // nothing more.
		 GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
		for (int i = 0; i < this.TabGroup.Length; i++)
		{
			UIButton button = TabGroup[i].GetComponent<UIButton>();
			// Only the clicked tab, and only while its UIButton is enabled, counts. Any tab other
			// than the first opens a small notice dialog at panel depth 500.
			if (this.TabGroup[i] == tab && button.enabled)
			{
                if (i != 0)
                {

                    SystemText system = Wizard.Data.SystemText;
                    var dialog = UIManager.GetInstance().CreateDialogClose(false);
                    dialog.SetSize(DialogBase.Size.S);
                    dialog.SetTitleLabel(system.Get("NtBinding_020"));
                    //ダブルバウンドを確認して下さい。
                    dialog.SetText(system.Get("Nt_Common_002"));
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
                    dialog.SetPanelDepth(500);
                }
                break;
			}
		}
	}
    /// <summary>
    /// 点击设置按钮
    /// </summary>
    private void onClickSetting(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        // The drumroll callback only updates this local. The confirm button copies it into
        // curSortType and rebuilds the list, so closing by other means keeps the old sort.
        int lastSortType = curSortType;

        Action<int> call = (int i) =>
        {
            lastSortType = i;
        };
        var d = DrumrollDialog.Create(sortTypeList, curSortType, call);

        d.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_061"));
        d.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        d.onPushButton1 = delegate ()
        {
            // 播放音效
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            curSortType = lastSortType;
            this.updateUI();
        };
    }

    /// <summary>
    /// 点击加入对战
    /// </summary>
    public static DialogBase passWordDialog;

    /// <summary>
    /// Opens the room ID entry dialog in the shared static slot. Its second button starts the QR
    /// scanner without closing the dialog.
    /// </summary>
    private void onClickJoin(GameObject btn)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Only one shared dialog may exist, so any previous one is closed first.
        if (passWordDialog != null)
        {
            passWordDialog.Close();
            passWordDialog = null;
        }
        passWordDialog = UIManager.GetInstance().CreateDialogClose(false);
        passWordDialog.SetSize(DialogBase.Size.XL);
        passWordDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_004"));
        passWordDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        passWordDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn_QRCodeJoin);
        passWordDialog.SetButtonIcon(new DialogBase.NTButtonIconType[] { DialogBase.NTButtonIconType.None, DialogBase.NTButtonIconType.QRCode });
        passWordDialog.NTSetButtonPos(new int[] { -264, -8, 8, 264 });
        // 按了按钮2不关闭窗口
        passWordDialog.isNotCloseWindowButton2 = true;
        // 房间号
        IDInput m_RoomInput = IDInput.Create(passWordDialog.gameObject);
        // The ID entry is bound to this dialog and limited to 9 digits.
        m_RoomInput.CurrentDialogBase = passWordDialog;
        m_RoomInput.InitInputID(9);
        passWordDialog.onPushButton1 = delegate ()
        {
            // An empty or non-numeric field does nothing; the entry widget is limited to 9 digits,
            // which fits in an int.
            int entryID;
            if (!int.TryParse(m_RoomInput.InputID, out entryID))
            {
                return;
            }
            OCFastCompetitionRoomInfoTask OCTask = new OCFastCompetitionRoomInfoTask();
            OCTask.SetParameter(entryID);
            /// 房间详情
            base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(OCTask, delegate (Cute.NetworkTask.ResultCode a) {
                // Reads the static room detail after the info task finishes; the result code is
                // not checked.
                OCFastCompetitionRoomDetail info = OCFastCompetitionRoomDetail.CurRoomDetail;
                OCFastCompetitionManager.RoomStateType state = info.state;
                // 0 means the player is in no relevant table. 1 means the player is in an
                // unfinished table and OCFastRoomNodeUrl is set. 2 means the player is in an
                // unfinished table with no node URL, or has won a finished table. The loop visits
                // every table, so the last matching table decides.
                int isRecover = 0;
                if (OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter != null)
                {
                    foreach (int key in OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter.Keys)
                    {
                        OCFastCompetitionTable table = OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter[key];
                        if (table.WinnerViewId == 0 && table.IsInTable(PlayerStaticData.UserViewerID))
                        {
                            isRecover = 1;
                            // 获取本地战斗信息renturl
                            if (string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl)) {
                                isRecover = 2;
                            }
                        }
                        else if (table.WinnerViewId != 0 && table.IsInTable(PlayerStaticData.UserViewerID) &&
                            table.WinnerViewId == PlayerStaticData.UserViewerID)
                        {
                            isRecover = 2;
                        }
                    }
                }
                // 开始加入房间 或是 观摩进入操作栏
                if (state == OCFastCompetitionManager.RoomStateType.Standby)
                {
                    // 房间有确认码 && 不在预约名单
                    if (info.has_passwd && !OCFastCompetitionRoomDetail.CurRoomDetail.reserve_players.ContainsKey(PlayerStaticData.UserViewerID))
                    {
                        // 输入确认码
                        this._dialogCodeInput = InputDialog.Create(MAX_ROOM_NUM, MAX_ROOM_NUM, UIInput.KeyboardType.NumberPad);

                        // 设置
                        this._dialogCodeInput.InputAreaObjs.labels[2].text = Wizard.Data.SystemText.Get("Nt_Offline_118");

                        // エラー文句を非表示にする
                        this._dialogCodeInput.InputAreaObjs.labels[3].text = "";

                        // ダイアログタイトル
                        this._dialogCodeInput.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_118"));

                        // UIInputの取得
                        this._codeInput = this._dialogCodeInput.GetComponentInChildren<UIInput>();

                        // 初期メッセージ
                        this._codeInput.defaultText = Wizard.Data.SystemText.Get("Nt_Offline_118");

                        // 文字数制限
                        this._codeInput.characterLimit = MAX_ROOM_NUM;

                        // 入力チェック用処理を破棄
                        this._codeInput.onChange.Clear();

                        // Drops the default buttons and adds two: yellow submits the code, gray
                        // pastes from the clipboard.
                        this._dialogCodeInput.SetButtonLayout(DialogBase.ButtonLayout.NONE);
                        // ボタンの追加
                        this._dialogCodeInput.AddButton(DialogBase.ButtonType.Yellow, true, Wizard.Data.SystemText.Get("Nt_Offline_117"));
                        this._dialogCodeInput.AddButton(DialogBase.ButtonType.Gray, true, Wizard.Data.SystemText.Get("Nt_Offline_119"));
                        // ボタンの処理
                        this._dialogCodeInput.SetButtonDelegate(delegate ()
                        {
                            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                            // An empty code does nothing, and the dialog stays open.
                            if (!string.IsNullOrEmpty(this._codeInput.value))
                            {
                                OCFastCompetitionManager.GetInstance().EnterOCFastRoom(info.id, this._codeInput.value);
                            }
                        }, delegate ()
                        {
                            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
                            // Pasted text has its newlines removed and replaces the field only
                            // when something remains.
                            string clipboardText = SdkU3d.GetStringFromClipboard();
                            clipboardText = clipboardText.Replace("\n", "");
                            if (!string.IsNullOrEmpty(clipboardText))
                            {
                                this._codeInput.value = clipboardText;
                            }
                        }, null, null, null);
                        // 按了按钮2不关闭窗口
                        this._dialogCodeInput.isNotCloseWindowButton2 = true;

                        // パネルをコード読み取りの上に配置
                        this._dialogCodeInput.SetPanelDepth(9999);

                        // Change時の処理を再定義
                        EventDelegate.Add(this._codeInput.onChange, new EventDelegate.Callback(this.OnChangeCodeInput));

                        // 「招待を受ける」ボタン
                        this._dialogCodeInput.SetButtonDisable(string.IsNullOrEmpty(this._codeInput.value), false, false, false);
                    }
                    else
                    {
                        // Rooms without a code, or where the player is already on the reserve
                        // list, are entered with an empty code.
                        OCFastCompetitionManager.GetInstance().EnterOCFastRoom(info.id, "");
                    }
                }
                else
                {
                    // Non-Standby room: isRecover 1 restores the saved room id, node URL and
                    // token, then resumes if a URL is present; 2 enters the room again; 0 goes to
                    // the watch hall.
                    if (isRecover > 0)
                    {
                        if (isRecover == 1)
                        {
                            // The recover node URL and token become the current ones before
                            // ocfastRecoverBack runs.
                            OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                            OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl = OCFastCompetitionManager.GetInstance().OCFastRoomRecoverNodeUrl;
                            OCFastCompetitionManager.GetInstance().OCFastToken = OCFastCompetitionManager.GetInstance().OCFastRecoverToken;
                            // 是否返回原战斗
                            if (OCFastCompetitionManager.GetInstance() != null &&
                                !string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                            {
                                OCFastCompetitionManager.GetInstance().ocfastRecoverBack();
                            }
                        }
                        else if (isRecover == 2)
                        {
                            OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                            // Re-entry uses the room id just stored on the manager and an empty
                            // code.
                            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(OCFastCompetitionManager.GetInstance().OCFastRoomId, "");
                        }
                    }
                    else
                    {
                        // Static, so it can run from this callback without touching instance
                        // state.
                        onWatchRoomHall();
                    }
                }


            }));
        };


        // Marks the scan as a watch entry before the scanner opens; closing the dialog clears the
        // flag.
        passWordDialog.onPushButton2 = delegate ()
        {
            Zenvalor.QRCodeMgr.RoomBattleIsWatch = true;
            SdkU3d.ntScannerQRCode("");
        };
        passWordDialog.OnClose = delegate ()
        {
            Zenvalor.QRCodeMgr.RoomBattleIsWatch = false;
        };
    }
	//输入内容变化时触发的函数
    private void OnChangeCodeInput()
    {
            // 「招待を受ける」ボタン
            this._dialogCodeInput.SetButtonDisable(string.IsNullOrEmpty(this._codeInput.value), false, false, false);
    }
			
	/// <summary>
	/// 点击随机匹配
	/// </summary>
	private void onClickNextRecommend(GameObject btn)
	{
		// The sound plays even when the click is rejected by the throttle.
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		// Example: with a limit of 10 and the last refresh at 100s, a click at 105s shows the wait
		// dialog, while a click at 111s refreshes. clickTime updates before the request, so clicks
		// during loading are rejected.
		if (Time.time - clickTime > clickTimeLimit)
		{
			clickTime = Time.time;
			// The loading overlay stays up until the chain has rebuilt the list.
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

			this.requestData(delegate ()
			{
				this.loadResources(delegate ()
				{
					this.updateUI();
					UIManager.GetInstance().closeInSceneCenterLoading(true, false);
				});
			});
		}
		else
		{
			// A small OK dialog at panel depth 3000 shows the wait text.
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_ChangeName_001"));
			dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_132"));
			dialog.SetTextAlignment(NGUIText.Alignment.Center);
			dialog.SetPanelDepth(3000);
			dialog.SetSize(DialogBase.Size.S);
		}

	}
	/// <summary>
	/// 预约后跳转大厅
	/// </summary>
	public static void onWatchRoomHall() {
        // Enters watch mode, updates the room info, fires the ROOM_INFO listener with null and
        // marks the info as ready. The hall screen opens only when RoomState is below 2.
        OCFastCompetitionManager mgr = OCFastCompetitionManager.GetInstance();
        mgr.IsWatchBattle = true;
        mgr.UpdateWatchRoomInfo();

        //等待与服务器同步后跳转界面
        mgr.callProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, null);
        mgr.InitedRoomInfo = true;

        // 如果游戏状态小于2则跳转界面
        if (mgr.RoomState < 2)
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall, null, null);
        }
    }

    /// <summary>
    /// Fetches one room's detail, then shows the reused popup in the shared dialog. The first
    /// button joins when the room is Standby and otherwise resumes, re-enters or watches, using the
    /// same isRecover rules as onClickJoin.
    /// </summary>
    public void OnClickDetailPopup(OCFastCompetitionRoom info)
    {
        OCFastCompetitionRoomInfoTask OCTask = new OCFastCompetitionRoomInfoTask();
        OCTask.SetParameter(info.id);
        /// 房间详情
        base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(OCTask, delegate (Cute.NetworkTask.ResultCode a) {
            // The popup is instantiated once and updated with the clicked room each time.
            if (this.objDetailPopup == null)
            {
                this.objDetailPopup = Instantiate(this.PrefabDetail).GetComponent<OCFastCompetitionWatchPopup>();
            }
            this.objDetailPopup.UpdateUI(this, info);

            // The popup becomes the content of a freshly created shared dialog, after any previous
            // one is closed.
            if (passWordDialog != null)
            {
                passWordDialog.Close();
                passWordDialog = null;
            }
            passWordDialog = UIManager.GetInstance().CreateDialogClose(false);
            passWordDialog.SetSize(DialogBase.Size.M);
            passWordDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_057"));
            passWordDialog.SetObj(this.objDetailPopup.gameObject);
            // 当前房间状态与用户的战斗状态
            OCFastCompetitionManager.RoomStateType state = OCFastCompetitionRoomDetail.CurRoomDetail.state;
            // Computed like in onClickJoin, once when the dialog opens. The button delegate uses
            // this value and the captured state, not values from click time.
            int isRecover = 0;
            if (OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter != null)
            {
                foreach (int key in OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter.Keys)
                {
                    OCFastCompetitionTable table = OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter[key];
                    if (table.WinnerViewId == 0 && table.IsInTable(PlayerStaticData.UserViewerID))
                    {
                        isRecover = 1;
                        // 获取本地战斗信息renturl
                        if (string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                        {
                            isRecover = 2;
                        }
                    }
                    else if (table.WinnerViewId != 0 && table.IsInTable(PlayerStaticData.UserViewerID) &&
                        table.WinnerViewId == PlayerStaticData.UserViewerID)
                    {
                        isRecover = 2;
                    }
                }
            }
            // The first button's label and colour depend on whether the room is Standby.
            if (state == OCFastCompetitionManager.RoomStateType.Standby)
            {
                passWordDialog.AddButton(DialogBase.ButtonType.Yellow, true, Wizard.Data.SystemText.Get("Nt_Offline_117"));
            }
            else
            {
                passWordDialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_Offline_109"));
            }
            // A close button is added after the first button, so the delegate below handles only
            // the first button.
            passWordDialog.AddButton(DialogBase.ButtonType.Close, true);
            passWordDialog.SetButtonDelegate(delegate ()
            {
                // 播放音效
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

                // 第一个按键处理
                if (state == OCFastCompetitionManager.RoomStateType.Standby)
                {
                    // 房间有确认码 && 不在预约名单
                    if (OCFastCompetitionRoomDetail.CurRoomDetail.has_passwd)
                    {
                        // The code and reserve list are read again from CurRoomDetail at click
                        // time. Reserved players join directly; others get the code dialog.
                        if (OCFastCompetitionRoomDetail.CurRoomDetail.reserve_players.ContainsKey(PlayerStaticData.UserViewerID))
                        {
                            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(info.id, "");
                        }
                        else
                        {
                            openOCPassInput(info.id);
                            
                        }
                    }
                    else
                    {
                        OCFastCompetitionManager.GetInstance().EnterOCFastRoom(info.id, "");
                    }
                }
                else
                {
                        // 是否返回原战斗
                        if (isRecover > 0) {
                            // Same recovery steps as onClickJoin, but using the room id from the
                            // detail.
                            if (isRecover == 1)
                            {
                                // 获取本地战斗信息renturl
                                OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                                OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl = OCFastCompetitionManager.GetInstance().OCFastRoomRecoverNodeUrl;
                                OCFastCompetitionManager.GetInstance().OCFastToken = OCFastCompetitionManager.GetInstance().OCFastRecoverToken;
                                if (OCFastCompetitionManager.GetInstance() != null &&
                                   !string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                                {
                                    OCFastCompetitionManager.GetInstance().ocfastRecoverBack();
                                }
                            }
                            else if (isRecover == 2)
                            {
                                OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                                OCFastCompetitionManager.GetInstance().EnterOCFastRoom(OCFastCompetitionManager.GetInstance().OCFastRoomId, "");
                            }

                        }
                        else
                        {
                            //等待与服务器同步后跳转界面
                            onWatchRoomHall();
                        }
                }
            }, null, null, null, null);
        }));
    }
    /// <summary>
    /// Static code dialog for a given room. It closes the shared dialog, and its closures capture
    /// local dialog and input variables, so it never touches the instance fields used by
    /// onClickJoin.
    /// </summary>
    public static void openOCPassInput(int room_id) {

        if (passWordDialog != null)
        {
            passWordDialog.Close();
            passWordDialog = null;
        }

        // 输入确认码
        DialogBase _dialogCodeInput = InputDialog.Create(MAX_ROOM_NUM, MAX_ROOM_NUM, UIInput.KeyboardType.NumberPad);

        // 设置
        _dialogCodeInput.InputAreaObjs.labels[2].text = Wizard.Data.SystemText.Get("Nt_Offline_118");

        // エラー文句を非表示にする
        _dialogCodeInput.InputAreaObjs.labels[3].text = "";

        // ダイアログタイトル
        _dialogCodeInput.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_118"));

        // UIInputの取得
        UIInput _codeInput = _dialogCodeInput.GetComponentInChildren<UIInput>();

        // 初期メッセージ
        _codeInput.defaultText = Wizard.Data.SystemText.Get("Nt_Offline_118");

        // 文字数制限
        _codeInput.characterLimit = MAX_ROOM_NUM;

        // 入力チェック用処理を破棄
        _codeInput.onChange.Clear();

        // Same two-button layout as in onClickJoin: yellow submits, gray pastes without closing.
        _dialogCodeInput.SetButtonLayout(DialogBase.ButtonLayout.NONE);
        // ボタンの追加
        _dialogCodeInput.AddButton(DialogBase.ButtonType.Yellow, true, Wizard.Data.SystemText.Get("Nt_Offline_117"));
        _dialogCodeInput.AddButton(DialogBase.ButtonType.Gray, true, Wizard.Data.SystemText.Get("Nt_Offline_119"));
        // ボタンの処理
        _dialogCodeInput.SetButtonDelegate(delegate ()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // An empty field does nothing and leaves the dialog open.
            if (!string.IsNullOrEmpty(_codeInput.value))
            {
                OCFastCompetitionManager.GetInstance().EnterOCFastRoom(room_id, _codeInput.value);
            }
        }, delegate ()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
            string clipboardText = SdkU3d.GetStringFromClipboard();
            // Newlines are removed from pasted text; an empty result leaves the field as it was.
            clipboardText = clipboardText.Replace("\n", "");
            if (!string.IsNullOrEmpty(clipboardText))
            {
                _codeInput.value = clipboardText;
            }
        }, null, null, null);
        // 按了按钮2不关闭窗口
        _dialogCodeInput.isNotCloseWindowButton2 = true;

        // パネルをコード読み取りの上に配置
        _dialogCodeInput.SetPanelDepth(9999);

        // Change時の処理を再定義
        EventDelegate.Add(_codeInput.onChange, delegate () {
                // 「招待を受ける」ボタン
            _dialogCodeInput.SetButtonDisable(string.IsNullOrEmpty(_codeInput.value), false, false, false);
        });

        // 「招待を受ける」ボタン
        _dialogCodeInput.SetButtonDisable(string.IsNullOrEmpty(_codeInput.value), false, false, false);
         
    }
    /// <summary>
    /// When COMPETITION_SCHEDULE_FLAG is off, both view toggles are hidden and nothing is
    /// requested. Otherwise it builds the type buttons and date groups from the schedule task's
    /// data.
    /// </summary>
    private void RequestScheduleData() {

        if (!Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.COMPETITION_SCHEDULE_FLAG))
        {
            BtnWatch.SetActive(false);
            BtnSchedule.SetActive(false);
            return;
        }

        base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new OCFastCompetitionScheduleTask(), delegate (Cute.NetworkTask.ResultCode r6)
        {
            // With several types, the All button goes first in btns and each type gets an unmasked
            // button.
            if (Data.OCFastCompetitionSchedule.competitionType.Count > 1)
            {
                BtnAll.SetActive(true);
                BtnAll.name = all.ToString();
                UIEventListener.Get(BtnAll).onClick = onClickType;
                btns.Add(BtnAll);
                foreach (int type in Data.OCFastCompetitionSchedule.competitionType)
                {
                    CreateButtonItem(type, false);
                }
            }
            else if (Data.OCFastCompetitionSchedule.competitionType.Count == 1)
            {
                // A single type gets one masked button, and the row moves up to where the All
                // button would be.
                CreateButtonItem(Data.OCFastCompetitionSchedule.competitionType[0], true);
                buttons.transform.localPosition = moveUpPos;
            }
            buttons.repositionNow = true;
            // With no entries at all, the scroll is hidden and the empty marker shown.
            if (Data.OCFastCompetitionSchedule.allList.Count > 0)
            {
                scroll.SetActive(true);
                noSchedule.SetActive(false);
                CreateDateItem(Data.OCFastCompetitionSchedule.allList);
            }
            else
            {
                scroll.SetActive(false);
                noSchedule.SetActive(true);
            }
            // Called after the new schedule objects are created.
            UIManager.GetInstance().AttachAtlas(this.schedule, true);
        }));
    }

    private void onClickWatch(GameObject go)
    {
        ChangeView(watchView);
    }

    private void onClickSchedule(GameObject go)
    {
        ChangeView(scheduleView);
    }

    /// <summary>
    /// Shows the Mask child only on the clicked button, then rebuilds the date groups for the type
    /// parsed from the button name.
    /// </summary>
    private void onClickType(GameObject go)
    {
        // 播放音效
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        foreach (GameObject btn in btns)
        {
            if (btn.transform.Find("Mask") != null)
            {
                btn.transform.Find("Mask").gameObject.SetActive(go == btn);
            }
        }

        int type;
        // A name that fails to parse changes only the masks.
        if (int.TryParse(go.name, out type))
        {
            // The All button carries the value of all, which selects the full list.
            if (type == all)
            {
                CreateDateItem(Data.OCFastCompetitionSchedule.allList);
            }
            else
            {
                for (int i = 0; i < Data.OCFastCompetitionSchedule.competitionType.Count; i++)
                {
                    // typeList is read at the same index as competitionType, so the two lists must
                    // stay in step.
                    if (type == Data.OCFastCompetitionSchedule.competitionType[i])
                    {
                        CreateDateItem(Data.OCFastCompetitionSchedule.typeList[i]);
                    }
                }
            }
        }
        UIManager.GetInstance().AttachAtlas(this.schedule, true);
    }
    /// <summary>
    /// 切换主界面
    /// </summary>
    public void ChangeView(int viewNumber)
    {
        // Each toggle gets its pressed sprite when selected and its disabled sprite otherwise. The
        // same name is stored as normalSprite so the button keeps it.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        watchSprite.spriteName = viewNumber == watchView ? watchButton.pressedSprite : watchButton.disabledSprite;
        watchButton.normalSprite = watchSprite.spriteName;
        watch.SetActive(viewNumber == watchView);

        scheduleSprite.spriteName = viewNumber == scheduleView ? scheduleButton.pressedSprite : scheduleButton.disabledSprite;
        scheduleButton.normalSprite = scheduleSprite.spriteName;
        schedule.SetActive(viewNumber == scheduleView);

        // Transform.Find with a plain name searches only direct children, so only a result object
        // directly under this screen is destroyed.
        Transform t = transform.Find("OCFastCompetitionResult(Clone)");
        if (t != null)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// 生成赛程类型按钮，并赋予onclick方法
    /// </summary>
    /// <param name="type">类型值</param>
    private void CreateButtonItem(int type, bool hasMask)
    {
        // Names the button with its type so onClickType can parse it back. Type 3 gets the sprite
        // "nt_offline_race_btn_event_3".
        GameObject typeButton = NGUITools.AddChild(buttons.gameObject, buttonItem);
        typeButton.name = type.ToString();
        typeButton.GetComponent<UISprite>().spriteName = "nt_offline_race_btn_event_" + type.ToString();
        UIEventListener.Get(typeButton).onClick = onClickType;
        typeButton.transform.Find("Mask").gameObject.SetActive(hasMask);
        btns.Add(typeButton);
    }

    /// <summary>
    /// 根据数据依次生成，传入对应数据列表，将列表根据日期生成对应子类，将子类放入对应日期父类中
    /// </summary>
    /// <param name="scheduleList">数据列表</param>
    private void CreateDateItem(List<OCFastCompetitonScheduleDetail> scheduleList)
    {
        // Old groups are detached before Destroy, which waits until the frame ends, so the grid
        // repositions without them.
        if (items != null && items.Length > 0)
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].transform.parent = null;
                Destroy(items[i]);
            }
            items = null;
        }
        // Days keep their first-seen order, not calendar order. Entries on day D2, D1, D2 give a
        // D2 group then a D1 group.
        List<string> dateList = new List<string>();

        foreach (OCFastCompetitonScheduleDetail vo in scheduleList)
        {
            // DateTime.Parse throws on a begin_time it cannot read.
            dateList.Add(DateTime.Parse(vo.begin_time).ToString("yyyy-MM-dd"));
        }
        dateList = dateList.Distinct().ToList();
        items = new GameObject[dateList.Count];

        // For each day, scans the whole list again and adds the entries whose begin_time falls on
        // that day.
        for (int i = 0; i < dateList.Count; i++)
        {
            items[i] = NGUITools.AddChild(view.gameObject, dateItem);
            OCFastCompetitionDateItem dateItemComponent = items[i].GetComponent<OCFastCompetitionDateItem>();

            UIGrid grid = dateItemComponent.gridScroll;
            int scheduleItemCount = 0; 
            foreach (OCFastCompetitonScheduleDetail vo in scheduleList)
            {
                if (DateTime.Parse(vo.begin_time).ToString("yyyy-MM-dd").CompareTo(dateList[i]) == 0)
                {
                    scheduleItemCount++;
                    CreateScheduleItem(grid.gameObject, vo);
                }
            }
            // Re-parses the day string into a month and day label, and passes the entry count.
            dateItemComponent.init(DateTime.Parse(dateList[i]).ToString("MM月dd日"), scheduleItemCount);
            // With fewer than 3 entries, the left and right buttons are hidden.
            if (scheduleItemCount < 3)
            {
                dateItemComponent.leftButton.SetActive(false);
                dateItemComponent.rightButton.SetActive(false);
            }
            grid.repositionNow = true;
        }
        // Both grids are marked for repositioning, and the scroll view returns to its start.
        view.repositionNow = true;
        view.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Adds one schedule entry under the given day grid and fills it from data.
    /// </summary>
    private void CreateScheduleItem(GameObject parent, OCFastCompetitonScheduleDetail data)
    {
        GameObject scheduleItem = NGUITools.AddChild(parent, scheduleInfoItem);
        scheduleItem.GetComponent<OCFastCompetitionScheduleInfoItem>().init(data);
    }

    /// <summary>
    /// Re-requests the schedule and rebuilds the type buttons and date groups, accepting at most
    /// one request per intervalTime seconds of real time.
    /// </summary>
    private void OnClickRefresh(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        if (Time.realtimeSinceStartup - Timer > intervalTime)
        {
            base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new OCFastCompetitionScheduleTask(), delegate (Cute.NetworkTask.ResultCode r6)
            {
                // With several buttons, only index 0 is kept; with one, it is destroyed and the
                // list emptied.
                if (btns.Count > 1)
                {
                    for (int i = 1; i < btns.Count; i++)
                    {
                        btns[i].transform.parent = null;
                        Destroy(btns[i]);
                    }
                    btns.RemoveRange(1, btns.Count - 1);
                }
                else if (btns.Count == 1)
                {
                    btns[0].transform.parent = null;
                    Destroy(btns[0]);
                    btns.Clear();
                }

                // If a button was kept, it is the All button and gets its mask shown; otherwise
                // the row returns to originalPos and the All button is set up.
                if (Data.OCFastCompetitionSchedule.competitionType.Count > 1)
                {
                    if (btns.Count > 0)
                    {
                        btns[0].transform.Find("Mask").gameObject.SetActive(true);
                    }
                    else
                    {
                        if(buttons.transform.localPosition != originalPos)
                        {
                            buttons.transform.localPosition = originalPos;
                        }
                        BtnAll.SetActive(true);
                        BtnAll.name = all.ToString();
                        UIEventListener.Get(BtnAll).onClick = onClickType;
                        btns.Add(BtnAll);
                    }
                    foreach (int type in Data.OCFastCompetitionSchedule.competitionType)
                    {
                        CreateButtonItem(type, false);
                    }
                }
                else if (Data.OCFastCompetitionSchedule.competitionType.Count == 1)
                {
                    // With one type, any kept button is hidden and dropped from the list, and the
                    // new single button is masked.
                    if (btns.Count > 0)
                    {
                        btns[0].SetActive(false);
                        btns.Clear();
                    }
                    else
                    {
                        buttons.transform.localPosition = moveUpPos;
                    }
                    CreateButtonItem(Data.OCFastCompetitionSchedule.competitionType[0], true);
                    // The row is forced to moveUpPos even when the hidden button was kept.
                    if (buttons.transform.localPosition == originalPos)
                    {
                        buttons.transform.localPosition = moveUpPos;
                    }
                }
                buttons.repositionNow = true;
                if (Data.OCFastCompetitionSchedule.allList.Count > 0)
                {
                    scroll.SetActive(true);
                    noSchedule.SetActive(false);
                    CreateDateItem(Data.OCFastCompetitionSchedule.allList);
                }
                else
                {
                    // With no entries, the first button is hidden and the list emptied before the
                    // empty marker is shown.
                    if (btns.Count > 0)
                    {
                        btns[0].SetActive(false);
                        btns.Clear();
                    }
                    scroll.SetActive(false);
                    noSchedule.SetActive(true);
                }
                UIManager.GetInstance().AttachAtlas(this.schedule, true);
            }));
            // Timer is set when the request starts, not when it finishes, so a slow reply still
            // blocks clicks for intervalTime seconds.
            Timer = Time.realtimeSinceStartup;
        }
        else
        {
            // A click too soon only shows a confirmation dialog.
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Nt_Offline_319"));
        }
    }
}
