/*
 * Drives a popup for one seat of a fast competition room, showing either the seated competitor's
 * profile or an invite panel for filling or swapping that seat. Show records the seat and
 * competitor and picks the mode and side, while Start wires the buttons, the ID input and the
 * manager protocol listeners; the isInited and hasData pair lets Show run before or after Start.
 * updateUI places the panels through updatePosition, then fills them through updateCompetitor or
 * updateInvite, which read friends from Data.FriendInfo and room competitors from
 * OCFastCompetitionManager. Invite, exchange and delete responses close the popup, room info
 * responses refresh it, and OnDestroy removes those listeners and releases loaded assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Cute;
using LitJson;

public class OCFastCompetitionRoomPopUp : MonoBehaviour
{
    public GameObject            BtnClose;

    public GameObject            InviteObj;
    public GameObject            InviteLeftParent;
    public GameObject            InviteRightParent;
    public UILabel               TxtTitle;
    public UILabel               TxtSeatID;

    public GameObject            TopObj1;
    public GameObject            BtnFriend;
    public GameObject            BtnNearBy;

    public GameObject            BtnSwitchToTop2;
    public GameObject            TopObj2;
    public GameObject            BtnSwitchToTop1;
    public GameObject            BtnInvite;
    public UIInput               InputFriendID;


    public GameObject            TopObj3;     
    public UIGrid                Grid;
    public GameObject            Item;

    public GameObject            CompetitorInfoObj;
    public GameObject            CompetitorInfoLeft;
    public GameObject            ArrowLeft;
    public GameObject            CompetitorInfoRight;
    public GameObject            ArrowRight;
    public UILabel               TxtUserID;
    public UITexture             TexHead;
    public UILabel               TxtName;
    public UITexture             TexDegree;

    public UITexture             Rotation_TexRank;
    public UILabel               Rotation_TxtBattlePoint;
    public UIProgressBar         Rotation_ProgressBP;
    public UILabel               Rotation_TxtMasterPoint;

    public UITexture             Unlimited_TexRank;
    public UILabel               Unlimited_TxtBattlePoint;
    public UIProgressBar         Unlimited_ProgressBP;
    public UILabel               Unlimited_TxtMasterPoint;

    public GameObject            BtnDelete;
    public GameObject            BtnExchange;

    /// <summary>
    /// Competitor in the current seat, or null for an empty seat. It is re-read from the manager on
    /// each room info update, so it can change or become null while the popup is open.
    /// </summary>
    private OCFastCompetitor     curCompetitor;

    /// <summary>
    /// Panel mode: 0 shows the competitor info panel, and any other value shows the invite panel.
    /// </summary>
    private int                  curIndex      = 0;
    /// <summary>
    /// Invite header: 0 is the friend and nearby tab bar, 1 is the ID search bar, and any other
    /// value is the list of competitors in other seats.
    /// </summary>
    private int                  curTop        = 0;
    /// <summary>
    /// Selected tab in the curTop 0 header; only 0 fills the grid with friends.
    /// </summary>
    private int                  curTopTab     = 0;
    /// <summary>
    /// Side the active panel is anchored to: 0 is the left parent, 1 the right parent.
    /// </summary>
    private int                  curPosition   = 0;

    /// <summary>
    /// Start sets isInited and Show sets hasData; whichever runs second triggers updateUI, so the
    /// UI is filled only once both the wiring and the data exist.
    /// </summary>
    private bool                 isInited      = false;
    private bool                 hasData       = false;
    private int                  curSeatID     = 0;
    private OCFastCompetitionRoomUI   mainScript    = null;

    /// <summary>
    /// Mirrors the ID input text; it is the substring filter in search mode and the value parsed as
    /// the viewer ID to invite.
    /// </summary>
    private string                  curViewID;

    /// <summary>
    /// Every asset path requested by updateCompetitor, kept without duplicates so OnDestroy can
    /// release the whole group at once.
    /// </summary>
    private List<string>            assetList = new List<string>();

    public UILabel                  noDataTxt;

    /// <summary>
    /// One-shot action run by hide and then cleared, so a later hide does not run it again.
    /// </summary>
    public Action                    hideCallBackOut = null;


    public UIGrid           buttonGrid = null;

    /// <summary>
    /// Show may already have been called before this first frame, and in that case its deferred
    /// updateUI runs here.
    /// </summary>
    void Start()
    {
        initUI();
        initEventListener();

        if (hasData == true) 
        {
            updateUI();
        }
        isInited = true;
    }

    /// <summary>
    /// Mirrors the four registrations in initEventListener and releases the asset group collected
    /// for the competitor panel.
    /// </summary>
    void OnDestroy() 
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.EXCHANGE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateInviteCallBack);
    }

    /// <summary>
    /// An occupied seat opens on the info panel with the exchange list header (curTop 2); an empty
    /// seat opens on the invite panel with the friend tab. The side choice only applies to empty
    /// seats: seatID modulo 4 equal to 1 or 2 puts the panel on the right, so seat 5 gives 1 and
    /// seat 6 gives 2, while seat 4 gives 0 and seat 7 gives 3 and stay left. Occupied seats always
    /// use the left side.
    /// </summary>
    public void Show(int seatID, OCFastCompetitor competitor, OCFastCompetitionRoomUI script)
    {
        curSeatID = seatID;
        mainScript = script;
        if (competitor != null)
        {
            curIndex  = 0;
            curTop    = 2;
            curCompetitor = competitor;

            // The room owner's own entry cannot be deleted, so the delete button is hidden for
            // that viewer ID.
            if (curCompetitor.ViewerId == OCFastCompetitionManager.GetInstance().OwnerViewID)
            {
                BtnDelete.SetActive(false);
            }else
            {
                BtnDelete.SetActive(true);
            }
        }else
        {
            curIndex       = 1;
            curTop         = 0;
            curTopTab      = 0;
        }

        if (competitor == null)
        {
            if (seatID %4 <3 && seatID %4 != 0 )
            {
                curPosition = 1;
            }else
            {
                curPosition = 0;
            }
        }
        else
        {
            curPosition = 0;
        }

        hasData = true; 
        gameObject.SetActive(true);

        // Before Start has run, updateUI is left to Start, which checks hasData.
        if (isInited == true)
        {
            updateUI();
        }

        // The seat label is set on every Show call, whether updateUI ran now or is still deferred.
        TxtSeatID.text = curSeatID.ToString();
    }

    /// <summary>
    /// Shared response handler for invite, exchange and delete, so any of those completing closes
    /// the popup; the payload is ignored.
    /// </summary>
    private void hideCallBack(JsonData data = null)
    {
      hide();
    }

	public void hide()
	{
		gameObject.SetActive(false);
        // Clearing the input keeps a stale ID from appearing the next time the popup opens.
        InputFriendID.value = "";
        if (hideCallBackOut != null)
        {
            hideCallBackOut.Call();
            hideCallBackOut = null;
        }
	}

    //----------init ui-------------------
    private void initUI()
    {
        curViewID = string.Empty;

        InputFriendID.defaultText = Data.SystemText.Get("Nt_Offline_025");
        TxtTitle.text = Data.SystemText.Get("Nt_Offline_202");
        noDataTxt.text = Data.SystemText.Get("Nt_Offline_201");
    }

    private void initEventListener()
    {
        UIEventListener.Get(BtnDelete).onClick = onClickDelete;
        UIEventListener.Get(BtnExchange).onClick = onClickExchange;
        UIEventListener.Get(BtnFriend).onClick = onClickMyFriend;
        UIEventListener.Get(BtnNearBy).onClick = onClickNearBy;
        UIEventListener.Get(BtnSwitchToTop1).onClick = onClickSwitchFriend;
        UIEventListener.Get(BtnSwitchToTop2).onClick = onClickSwitchSearch;
        UIEventListener.Get(BtnInvite).onClick = onClickInvite;
        UIEventListener.Get(BtnClose).onClick = onClickClose;
        // Clearing both input event lists before adding keeps the handlers from being registered
        // more than once on the UIInput.
        InputFriendID.onChange.Clear();
        InputFriendID.onSubmit.Clear();
        EventDelegate.Add(InputFriendID.onSubmit, OnSubmitIDInput);
        EventDelegate.Add(InputFriendID.onChange, OnChangeIDInput);

        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.INVITE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.EXCHANGE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.DELETE_COMPETITOR, hideCallBack);
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, updateInviteCallBack);

        // The nearby button is shown grey but its collider stays enabled, so a click still reaches
        // onClickNearBy, which only opens a message dialog.
        UIManager.SetObjectToGrey(BtnNearBy.gameObject,true,true);
        BtnNearBy.GetComponent<BoxCollider>().enabled = true;
    }

    //----------event--------------
    private void onClickClose(GameObject btn)
    {
        hide();
    }

     private void OnChangeIDInput()
    {
        // Each keystroke updates the filter and rebuilds the search results immediately.
        curViewID = InputFriendID.value;
        updateInvite();
    }

    /// <summary>
    /// Room info refresh: the seat's competitor is fetched again because the room may have changed.
    /// The invite list is rebuilt only while it is visible, and updateCompetitor returns early if
    /// the seat is now empty.
    /// </summary>
    private void updateInviteCallBack(JsonData data = null)
    {
        curCompetitor = OCFastCompetitionManager.GetInstance().GetCompetitorBySeatID(curSeatID);
        if (InviteObj.activeSelf)
        {
            updateInvite();
        }

        updateCompetitor();
    }

    private void OnSubmitIDInput()
    {
         updateInvite();
    }

    /// <summary>
    /// Asks for confirmation with a dialog showing the competitor's name and viewer ID; the
    /// deletion request goes through mainScript with this seat's ID.
    /// </summary>
    private void onClickDelete(GameObject btn)
    {
        if (curCompetitor == null)
        {
            return;
        }
        SystemText systemText = Data.SystemText;
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);

        string content =systemText.Get("Nt_Offline_031") + "\n\n" + "[FFD256FF]" + curCompetitor.UserName +"[-]" +"\n"+
        				systemText.Get("Battle_0470") + "  " + curCompetitor.ViewerId.ToString();

        dialog.SetButtonText(systemText.Get("Nt_Offline_203"), null);
        dialog.SetText(content, false);

        // curCompetitor is read when the button is pressed, not when the dialog opened. A room
        // update in between therefore changes which viewer ID is sent, and an emptied seat sends
        // nothing; the popup closes either way.
        dialog.onPushButton1 +=()=>{

        	if (curCompetitor != null)
        	{
        		mainScript.OnClickDeleteCompetitor(curSeatID, curCompetitor.ViewerId);
        	}
            hide();
        };

    }

    /// <summary>
    /// Exchange opens the invite panel next to the info panel, listing the competitors of other
    /// seats because Show set curTop to 2.
    /// </summary>
    private void onClickExchange(GameObject btn)
    {
        showInvite();
    }

    private void onClickMyFriend(GameObject btn)
    {
        // Only the friend tab is selectable; the nearby button never changes curTopTab.
        curTopTab = 0;
        updateInvite();
    }

    private void onClickNearBy(GameObject btn)
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.S);
        dialog.SetText(Data.SystemText.Get("Nt_Common_002"), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    }

    private void onClickSwitchSearch(GameObject btn)
    {
        curTop = 1;
        InputFriendID.value = "";
        updateInvite();
    }

    private void onClickInvite(GameObject btn)
    {
        // The invite is sent only when the input holds exactly nine characters, and the ID comes
        // from curViewID, which onChange keeps equal to the input text.
        if (InputFriendID.value.Length == 9)
        {
            OCFastCompetitionManager.GetInstance().InviteCompetitor(int.Parse(curViewID),curSeatID,false,null);
        }
    }

    private void onClickSwitchFriend(GameObject btn)
    {
        curTop = 0;
        updateInvite();
    }

    //------update ui-----------------

    private void updateUI()
    {
        // Panels must be placed and toggled before filling, since updateInvite and
        // updateCompetitor only populate their content.
        updatePosition();

        if (curIndex == 0)
        {
            updateCompetitor();
        }else
        {
            updateInvite();
        }
    }

    private void updatePosition()
    {
        // Info mode hides every invite container and reparents the info panel under the chosen
        // side's anchor; zeroing localPosition snaps it onto that anchor. Arrows are hidden here
        // and only turned on by showInvite.
        if (curIndex == 0)
        {
            CompetitorInfoObj.SetActive(true);
            InviteObj.SetActive(false);
            InviteLeftParent.SetActive(false);
            InviteRightParent.SetActive(false);

            if (curPosition == 0)
            {
                CompetitorInfoLeft.SetActive(true);

                ArrowLeft.SetActive(false);
                CompetitorInfoRight.SetActive(false);
                CompetitorInfoObj.transform.parent = CompetitorInfoLeft.transform;
                CompetitorInfoObj.transform.localPosition = Vector3.zero;
            }else
            {
                CompetitorInfoLeft.SetActive(false);
                CompetitorInfoRight.SetActive(true);

                ArrowRight.SetActive(false);
                CompetitorInfoObj.transform.parent = CompetitorInfoRight.transform;
                CompetitorInfoObj.transform.localPosition = Vector3.zero;
            }

            
        }else
        {
            // Invite mode does the reverse: the info containers are hidden and the invite panel is
            // reparented under the side given by curPosition.
            InviteObj.SetActive(true);
            CompetitorInfoObj.SetActive(false);
            CompetitorInfoLeft.SetActive(false);
            CompetitorInfoRight.SetActive(false);

            if (curPosition == 0)
            {
                InviteLeftParent.SetActive(true);
                InviteRightParent.SetActive(false);
                InviteObj.transform.parent = InviteLeftParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }else
            {
                InviteLeftParent.SetActive(false);
                InviteRightParent.SetActive(true);
                InviteObj.transform.parent = InviteRightParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }
        }
        

    }

    private void updateCompetitor()
    {
        // Nothing is shown for an empty seat, and the panel keeps its previous content.
        if (curCompetitor == null)
        {
            return;
        }

        if (curCompetitor.ViewerId == OCFastCompetitionManager.GetInstance().OwnerViewID)
        {
            BtnDelete.SetActive(false);
        }else
        {
            BtnDelete.SetActive(true);
        }

        TxtUserID.text = curCompetitor.ViewerId.ToString();
        TxtName.text = curCompetitor.UserName;

        // A master in a format shows master points only; otherwise the battle point text and
        // progress bar are shown, and the matching set is toggled off below.
        if (curCompetitor.isMaster(Format.Rotation))
        {
            Rotation_TxtMasterPoint.text = curCompetitor.MasterPoint.ToString();
        }else
        {
            Rotation_TxtBattlePoint.text = curCompetitor.BattlePoint.ToString();
            int init = curCompetitor.UserBattlePointEachRank;
            int total = curCompetitor.UserNextRankExp;
            // Progress is the share of points earned within the rank. With 300 earned and 700
            // still needed, the bar reads 300 / (300 + 700) = 0.3.
            Rotation_ProgressBP.value = (float)init/(float)(init + total);
        }

        Rotation_TxtMasterPoint.gameObject.SetActive(curCompetitor.isMaster(Format.Rotation));
        Rotation_ProgressBP.gameObject.SetActive(!curCompetitor.isMaster(Format.Rotation));
        Rotation_TxtBattlePoint.gameObject.SetActive(!curCompetitor.isMaster(Format.Rotation));

        if (curCompetitor.isMaster(Format.Unlimited))
        {
            Unlimited_TxtMasterPoint.text = curCompetitor.Unlimited_MasterPoint.ToString();
        }else
        {
            Unlimited_TxtBattlePoint.text = curCompetitor.Unlimited_BattlePoint.ToString();
            int init = curCompetitor.Unlimited_UserBattlePointEachRank;
            int total = curCompetitor.Unlimited_UserNextRankExp;
            Unlimited_ProgressBP.value = (float)init/(float)(init + total);
        }

        Unlimited_TxtMasterPoint.gameObject.SetActive(curCompetitor.isMaster(Format.Unlimited));
        Unlimited_ProgressBP.gameObject.SetActive(!curCompetitor.isMaster(Format.Unlimited));
        Unlimited_TxtBattlePoint.gameObject.SetActive(!curCompetitor.isMaster(Format.Unlimited));

        Cute.ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;

        // Four paths are requested: the emblem, both rank icons and the degree. Ranks are
        // formatted with two digits, so rank 7 becomes "07".
        List<string> loadAssetPaths = new List<string>();
        string emblemPath = resMgr.GetAssetTypePath(curCompetitor.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
        if (!assetList.Contains(emblemPath)) assetList.Add(emblemPath);
        loadAssetPaths.Add(emblemPath);

        string rankIconPath = resMgr.GetAssetTypePath(curCompetitor.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
        if (!assetList.Contains(rankIconPath)) assetList.Add(rankIconPath);
        loadAssetPaths.Add(rankIconPath);

        string unlimitedRankIconPath = resMgr.GetAssetTypePath(curCompetitor.Unlimited_Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
        if (!assetList.Contains(unlimitedRankIconPath)) assetList.Add(unlimitedRankIconPath);
        loadAssetPaths.Add(unlimitedRankIconPath);

        string degreelPath = resMgr.GetAssetTypePath(curCompetitor.Degree.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S);
        if (!assetList.Contains(degreelPath)) assetList.Add(degreelPath);
        loadAssetPaths.Add(degreelPath);

        // Runs once the asset group has loaded, then assigns the head emblem, both rank textures
        // and the degree texture from the loaded assets.
        Action callback = () =>
        {
            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, curCompetitor.UserEmblemID, Wizard.PlayerStaticData.EmblemTexSize.M);
            Rotation_TexRank.mainTexture= resMgr.LoadObject(resMgr.GetAssetTypePath(curCompetitor.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true)) as Texture;
            Unlimited_TexRank.mainTexture= resMgr.LoadObject(resMgr.GetAssetTypePath(curCompetitor.Unlimited_Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true)) as Texture;
            Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(TexDegree, curCompetitor.Degree, Wizard.PlayerStaticData.DegreeTexSize.S);
        };

        if (loadAssetPaths.Count > 0)
            resMgr.StartCoroutine_LoadAssetGroupAsync(loadAssetPaths, callback);
        else
            callback.Call();

        // Re-lays out buttonGrid after the delete button's visibility was set above.
        buttonGrid.Reposition();
    }

    /// <summary>
    /// In info mode the invite panel goes on the side opposite the info panel, with that side's
    /// arrow shown. The info panel stays active, so both panels appear together. In invite mode the
    /// panel simply uses curPosition's side.
    /// </summary>
    private void showInvite()
    {
        InviteObj.SetActive(true);
        if (curIndex == 0)
        {
            if (curPosition == 0)
            {
                InviteLeftParent.SetActive(false);
                InviteRightParent.SetActive(true);

                ArrowLeft.SetActive(true);
                InviteObj.transform.parent = InviteRightParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }else
            {
                InviteLeftParent.SetActive(true);
                InviteRightParent.SetActive(false);

                ArrowRight.SetActive(true);
                InviteObj.transform.parent = InviteLeftParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }
            
        }else
        {
            if (curPosition == 0)
            {
                InviteLeftParent.SetActive(true);
                InviteRightParent.SetActive(false);

                InviteObj.transform.parent = InviteLeftParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }else
            {
                InviteLeftParent.SetActive(false);
                InviteRightParent.SetActive(true);

                InviteObj.transform.parent = InviteRightParent.transform;
                InviteObj.transform.localPosition = Vector3.zero;
            }
        }
        updateInvite();
    }

    private void updateInvite()
    {
        // Every existing grid cell is hidden first. Cells are then reused by index, and new ones
        // are added from Item only when more rows are needed than children exist, so stale rows
        // from a previous list never stay visible.
        int childCount = Grid.transform.childCount;

        for (int i = 0; i < childCount; i ++)
        {
            Grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Keys of this dictionary are compared with viewer IDs below, so friends already in the
        // room are left out of both friend lists.
        Dictionary<int,OCFastCompetitor> curData = OCFastCompetitionManager.GetInstance().GetAllCompetitorDic();

        if (curTop == 0)
        {
            TopObj1.SetActive(true);
            TopObj2.SetActive(false);
            TopObj3.SetActive(false);

            UIButton friendButton = BtnFriend.GetComponent<UIButton>();
            UIButton nearByButton = BtnNearBy.GetComponent<UIButton>();

            // Friend tab: the friend button is disabled and held in the pressed state to mark it
            // as the selected tab.
            if (curTopTab == 0)
            {
                friendButton.enabled = false;
                friendButton.SetState(UIButtonColor.State.Pressed, true);
                nearByButton.enabled = true;
                nearByButton.SetState(UIButtonColor.State.Normal, true);

                List<UserFriend> localData = Data.FriendInfo.data.friendList;
                List<UserFriend> friendData = new List<UserFriend>();
                for (int i = 0; i < localData.Count; i ++)
                {
                    int vid = localData[i].viewerId;
                    if (!curData.ContainsKey(vid))
                    {
                        friendData.Add(localData[i]);
                    }
                }

                // Rows are filled in friend list order, and each item is given the friend and this
                // seat's ID.
                for (int i = 0; i < friendData.Count; i ++)
                {
                    GameObject cellSelect; 
                    if (i < childCount)
                    {
                        cellSelect = Grid.transform.GetChild(i).gameObject;
                    }else
                    {
                        cellSelect = NGUITools.AddChild(Grid.gameObject,Item);
                    }
                    cellSelect.SetActive(true);
                    cellSelect.GetComponent<OCFastCompetitionFriendItem>().UpdateUI(friendData[i], curSeatID, null);
                }
                Grid.Reposition();
                noDataTxt.gameObject.SetActive(friendData.Count <= 0);
            }else
            {
                // Any other tab value leaves the grid empty and returns the friend button to its
                // normal state.
                friendButton.enabled = true;
                friendButton.SetState(UIButtonColor.State.Normal, true);
            }
        }else if (curTop == 1)
        {
            TopObj1.SetActive(false);
            TopObj2.SetActive(true);
            TopObj3.SetActive(false);
                        

            List<UserFriend> localData =  Data.FriendInfo.data.friendList;
            List<UserFriend> curList = new List<UserFriend>();

            // Matching is by substring of the viewer ID's digits. An empty curViewID matches every
            // friend, since string.Contains with an empty string returns true.
            for (int i = 0; i < localData.Count; i ++)
            {
                int vid = localData[i].viewerId;
                if (vid.ToString().Contains(curViewID) && !curData.ContainsKey(vid))
                {
                    curList.Add(localData[i]);
                }
                    
            }

            for (int i = 0; i < curList.Count; i ++)
            {
                GameObject cellSelect; 
                if (i < childCount)
                {
                    cellSelect = Grid.transform.GetChild(i).gameObject;
                }else
                {
                    cellSelect = NGUITools.AddChild(Grid.gameObject,Item);
                }
                cellSelect.SetActive(true);
                cellSelect.GetComponent<OCFastCompetitionFriendItem>().UpdateUI(curList[i], curSeatID, null);
            }

            // The no-data label appears only when a non-empty search matched nothing, so an empty
            // search box shows no message.
            noDataTxt.gameObject.SetActive((curList.Count <= 0) && (string.IsNullOrEmpty(curViewID) == false));
            Grid.Reposition();
        }else
        {
            TopObj1.SetActive(false);
            TopObj2.SetActive(false);
            TopObj3.SetActive(true);

            // total counts the cells used for competitors in other seats and doubles as the index
            // for reusing grid children.
            int total = 0;

            foreach (OCFastCompetitor data in curData.Values)
            {
                if (data.SeatID != curSeatID)
                {
                    GameObject cell;
                    if (total < childCount)
                    {
                        cell = Grid.transform.GetChild(total).gameObject;
                    }else
                    {
                        cell = NGUITools.AddChild(Grid.gameObject,Item);
                    }
                    cell.SetActive(true);

                    OCFastCompetitionFriendItem cellController = cell.GetComponent<OCFastCompetitionFriendItem>();
                    // Cells are filled only while this seat has a competitor, and its viewer ID is
                    // passed alongside the seat ID.
                    if (cellController != null && curCompetitor != null)
                    {
                        cellController.UpdateUI(data, curSeatID, curCompetitor.ViewerId);
                    }

                    total ++;
                }
            }
            noDataTxt.gameObject.SetActive(total <= 0);
            Grid.Reposition();
        }
    }
}
