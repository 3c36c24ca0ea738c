/*
 * Builds the detail popup for one competition table: its number, score, status text, a replay
 * button and a panel for each of the two seats. SetTable has to be called before Start and before
 * GetResourcesPaths, because both look the table up through TableId and RoundType in the shared
 * competition manager. RoundType.Max selects the regular table list, and any other round selects
 * the bracket-tree table. GetResourcesPaths collects the emblem, degree and rank image paths of
 * the seated players into Paths, and OnDestroy releases that same list. The replay button opens a
 * dialog hosting the replay chooser popup, and the seat buttons lead to watching a live room or
 * sending a friend request.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;

public class OCFastCompetitionMatchTableInfoPopup : MonoBehaviour
{

    [SerializeField]
    private UILabel mLabelTableStatus; // 说明文字
    [SerializeField]
    private UILabel mLabelScore; // 比分
    [SerializeField]
    private UIButton mBtnReplay; // 牌谱按钮
    [SerializeField]
    private NguiObjs mCompetitorLeft; // 左席
    [SerializeField]
    private NguiObjs mCompetitorRight; // 右席
    [SerializeField]
    OCFastCompetitionMatchReplayInfoPopup mRelplayInfoPopupPrefab; // 回放列表弹框
    [SerializeField]
    NguiObjs mReplayItemPrefab; // 回放列表item

    /// <summary>
    /// Table id set by SetTable. It is looked up again in Start, in UpdateSeat, in
    /// GetResourcesPaths and in ShowTableReplay, so those always read the manager's current data.
    /// </summary>
    private int TableId;
    public OCFastTreeItem.RoundType RoundType = OCFastTreeItem.RoundType.Max;//标识是否32,64强战桌

    [SerializeField]
    private GameObject centerPartPrefab;
    [SerializeField]
    private GameObject centerPartPos;
    OCFastCompetitionMatchCenterPart centerPartUI;
    [SerializeField]
    private UILabel TableIdLabel;
    // 图片
    private List<string> Paths = new List<string>();

    /// <summary>
    /// If no table matches TableId in the chosen list, Start returns before creating the center
    /// part or filling any labels.
    /// </summary>
    void Start()
    {
        OCFastCompetitionTable tableInfo = null;
        if (RoundType == OCFastTreeItem.RoundType.Max)
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(TableId);
        }
        else
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetTreeCompetition(RoundType,TableId);
        }
        
        if (tableInfo == null) return;

        // The center part has to exist before UpdateTable, which only refreshes it when
        // centerPartUI is non-null.
        centerPartUI = NGUITools.AddChild(centerPartPos, centerPartPrefab).GetComponent<OCFastCompetitionMatchCenterPart>();

        // checkState is called before the table is read, so CompetitionState is current when the
        // status text and the watch button are chosen.
        tableInfo.checkState();
        UpdateTable(tableInfo);
        UpdateSeat(mCompetitorLeft, tableInfo.CompetitorLeft);
        UpdateSeat(mCompetitorRight, tableInfo.CompetitorRight);

        // 图片
        UIManager.GetInstance().AttachAtlas(this.gameObject);
    }

    /// <summary>
    /// Fills the table number, score, replay button and status text, then passes the table on to
    /// the center part.
    /// </summary>
    private void UpdateTable(OCFastCompetitionTable tableInfo)
    {
        //把桌号设置为真实的
        TableIdLabel.text = tableInfo.TableID.ToString();
        mLabelScore.text = tableInfo.GetCompetitionScore();

        //点击事件
        OCFastCompetitionTable t_OCFastPlayerTable = OCFastCompetitionManager.GetInstance().getTableInfoByViewId(PlayerStaticData.UserViewerID);
        // The replay button is allowed when the local player has no table, when the player's table
        // has a non-zero winner who is not the player, or when the manager reports that the
        // player's round has finished. In every other case it stays off.
        bool isEnable = false;
        if (t_OCFastPlayerTable == null)
        {
            isEnable = true;
        }
        else if(t_OCFastPlayerTable.WinnerViewId != 0 && (t_OCFastPlayerTable.WinnerViewId != PlayerStaticData.UserViewerID))
        {
            isEnable = true;
        }
        else if (OCFastCompetitionManager.GetInstance().IsPlayerInTableAndRoundFinish(PlayerStaticData.UserViewerID))
        {
            isEnable = true;
        }
        else
        {
            isEnable = false;
        }

        // The button is greyed when there are no replays or replays are not allowed, and in that
        // case no click handler is attached at all. Otherwise a click opens the replay list.
        if (tableInfo.CompetitionReplayList == null || tableInfo.CompetitionReplayList.Count == 0 || !isEnable)
            UIManager.SetObjectToGrey(mBtnReplay.gameObject, true);
        else
            UIEventListener.Get(mBtnReplay.gameObject).onClick = (g) => ShowTableReplay(tableInfo.TableID);

        // 说明文字
        var text = "";
        // Only Ready, Battle and BattleFinish have a status text. Any other state leaves the label
        // empty.
        switch (tableInfo.CompetitionState)
        {
            case OCFastCompetitionTable.TableType.Ready:
                text = Wizard.Data.SystemText.Get("Nt_Offline_102");
                break;
            case OCFastCompetitionTable.TableType.Battle:
                text = Wizard.Data.SystemText.Get("Nt_Offline_112");
                break;
            case OCFastCompetitionTable.TableType.BattleFinish:
                text = Wizard.Data.SystemText.Get("Nt_Offline_104");
                break;
        }

        mLabelTableStatus.text = text;

        if(centerPartUI != null)
        {
            centerPartUI.UpdateUI(tableInfo);
        }
    }

    /// <summary>
    /// Fixed slot layout of a seat's NguiObjs: four textures, eight labels, two progress bars,
    /// buttons with info at 0 and watch at 1, and objects add, delete, player info and empty
    /// placeholder at 0 to 3. The prefab has to keep this order.
    /// </summary>
    private void UpdateSeat(NguiObjs objs, OCFastCompetitor competitor)
    {
        UITexture mHeadIcon = objs.textures[0];
        UITexture mDegreeIcon = objs.textures[1];
        UITexture mRankIcon = objs.textures[2];
        UITexture unlimited_mRankIcon = objs.textures[3];
        
        UILabel mLabelId = objs.labels[0];
        UILabel mLabelName = objs.labels[1];
        UILabel mLabelRank = objs.labels[2];
        UILabel unlimited_mLabelRank = objs.labels[3];
        UILabel mLabelDP = objs.labels[4];
        UILabel unlimited_mLabelDP = objs.labels[5];
        UILabel mLabelRP = objs.labels[6];
        UILabel unlimited_mLabelRP = objs.labels[7];       
        UIProgressBar mRPProgress = objs.progressBars[0];
        UIProgressBar unlimited_mRPProgress = objs.progressBars[1];
        UIButton mBitWatch = objs.buttons[1];
        UIButton mBtnInfo = objs.buttons[0];
        GameObject add = objs.objs[0];
        GameObject delete = objs.objs[1];
        GameObject playerInfo = objs.objs[2];
        GameObject nullobj = objs.objs[3];

        // An empty seat shows the placeholder and the fixed rank texts, greys out and disables the
        // info and watch buttons, hides delete, and stops before any competitor data is read.
        if (competitor == null)
        {
            nullobj.SetActive(true);
            playerInfo.SetActive(false);
            mLabelRank.text = Data.SystemText.Get("Nt_Offline_208");
            unlimited_mLabelRank.text = Data.SystemText.Get("Nt_Offline_209");
            mBtnInfo.enabled = false;
            UIManager.SetObjectToGrey(mBtnInfo.gameObject, true);
            mBitWatch.enabled = false;
            UIManager.SetObjectToGrey(mBitWatch.gameObject, true);
            delete.SetActive(false);
            return;
        }
        else
        {
            nullobj.SetActive(false);
            playerInfo.SetActive(true);
        }

        mLabelId.text = competitor.ViewerId.ToString();
        mLabelName.text = competitor.UserName;

        // For the Rotation format a master-ranked player shows master points only. Anyone else
        // shows battle points and a bar for progress toward the next rank. The three SetActive
        // calls below keep exactly one of these displays visible.
        if (competitor.isMaster(Format.Rotation))
        {
            mLabelRP.text = competitor.MasterPoint.ToString();
        }
        else
        {
            mLabelDP.text = competitor.BattlePoint.ToString();
            var current = competitor.UserBattlePointEachRank;
            var next = competitor.UserNextRankExp;
            // The bar is the share of points already earned in the current rank. With 300 earned
            // and 700 still needed, the value is 300 / (300 + 700) = 0.3.
            mRPProgress.value = (float)current / (current + next);
        }
        mLabelRP.gameObject.SetActive(competitor.isMaster(Format.Rotation));
        mRPProgress.gameObject.SetActive(!competitor.isMaster(Format.Rotation));
        mLabelDP.gameObject.SetActive(!competitor.isMaster(Format.Rotation));

        //无制
        if (competitor.isMaster(Format.Unlimited))
        {
            unlimited_mLabelRP.text = competitor.Unlimited_MasterPoint.ToString();
        }
        else
        {
            unlimited_mLabelDP.text = competitor.Unlimited_BattlePoint.ToString();
            var current = competitor.Unlimited_UserBattlePointEachRank;
            var next = competitor.Unlimited_UserNextRankExp;
            unlimited_mRPProgress.value = (float)current / (current + next);
        }
        unlimited_mLabelRP.gameObject.SetActive(competitor.isMaster(Format.Unlimited));
        unlimited_mRPProgress.gameObject.SetActive(!competitor.isMaster(Format.Unlimited));
        unlimited_mLabelDP.gameObject.SetActive(!competitor.isMaster(Format.Unlimited));

        // 头像图片
        Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(mHeadIcon, competitor.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
        // 探员图片
        Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(mDegreeIcon, competitor.Degree, PlayerStaticData.DegreeTexSize.M);
        // rank
        mRankIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(competitor.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S));
        unlimited_mRankIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(competitor.Unlimited_Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S));

        bool isWatchBattle = OCFastCompetitionManager.GetInstance().IsWatchBattle;
        OCFastCompetitionTable tableInfo = null;
        if (RoundType == OCFastTreeItem.RoundType.Max)
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(TableId);
        }
        else
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetTreeCompetition(RoundType, TableId);
        }
        OCFastCompetitionTable.TableType tableStatus = tableInfo.CompetitionState;

        // Watching is offered only when the manager is in watch mode, the table is Ready or in
        // Battle, and BattleRoomId is non-zero. Otherwise the button is greyed and disabled.
        if (!isWatchBattle ||
            (isWatchBattle && (tableStatus != OCFastCompetitionTable.TableType.Battle && tableStatus != OCFastCompetitionTable.TableType.Ready)) ||
            tableInfo.BattleRoomId == 0)
        {
            mBitWatch.enabled = false;
            UIManager.SetObjectToGrey(mBitWatch.gameObject, true);
        }
        else
        {
            mBitWatch.enabled = true;
            UIManager.SetObjectToGrey(mBitWatch.gameObject, false);
            // The watch request passes this table's room and this seat's viewer id, so each seat's
            // button watches from that player's side.
            UIEventListener.Get(mBitWatch.gameObject).onClick = (g) => OCFastCompetitionManager.GetInstance().WatchRoom(tableInfo.BattleRoomId, competitor.ViewerId);
        }

        // For another player, add is shown when they are not in the friend list and delete when
        // they are. Only the not-yet-friend case enables the info button and attaches the friend
        // request to add.
        if (competitor.ViewerId != PlayerStaticData.UserViewerID)
        {
            var friend = Data.FriendInfo.data.friendList.Find(x => x.viewerId == competitor.ViewerId);
            add.SetActive(friend == null);
            delete.SetActive(friend != null);

            if (friend == null)
            {
                mBtnInfo.enabled = true;
                UIManager.SetObjectToGrey(mBtnInfo.gameObject, false);
                UIEventListener.Get(add).onClick = (g) => AddFriend(competitor.ViewerId);
            }
        }
        else
        {
            // The local player's own seat keeps add visible but has no click handler on it, and
            // its info button is disabled and greyed.
            add.SetActive(true);
            delete.SetActive(false);
            mBtnInfo.enabled = false;
            UIManager.SetObjectToGrey(mBtnInfo.gameObject, true);
        }
    }

    /// <summary>
    /// 设置显示对战卓
    /// </summary>
    /// <param name="tableId"></param>
    public void SetTable(int tableId,OCFastTreeItem.RoundType roundType = OCFastTreeItem.RoundType.Max)
    {
        // Stores the table key for Start and the other lookups. Leaving roundType at Max keeps the
        // regular table list.
        TableId = tableId;
        RoundType = roundType;
    }

    // 获取对战卓的图片路径
    public List<string> GetResourcesPaths()
    {
        // Clearing first means repeated calls return only the current table's paths. Each seated
        // competitor adds four: emblem, degree, rotation rank and unlimited rank.
        Paths.Clear();
        OCFastCompetitionTable tableInfo = null;
        if (RoundType == OCFastTreeItem.RoundType.Max)
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(TableId);
        }
        else
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetTreeCompetition(RoundType,TableId);
        }                                                                   

        OCFastCompetitor left = tableInfo.CompetitorLeft;
        if (left != null)
        {
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(left.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(left.Degree.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(left.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(left.Unlimited_Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));
        }

        OCFastCompetitor right = tableInfo.CompetitorRight;
        if (right != null)
        {
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(right.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(right.Degree.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(right.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));
            Paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(right.Unlimited_Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));
        }

        return Paths;
    }

    void OnDestroy()
    {
        // Releases the asset group listed by the last GetResourcesPaths call. If that method was
        // never called, Paths is empty.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(Paths);
    }

    private void WatchBattle(int matchId, int viewerId)
    {

    }

    // 回放列表
    private void ShowTableReplay(int tableId)
    {
        OCFastCompetitionTable tableInfo = null;
        if (RoundType == OCFastTreeItem.RoundType.Max)
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetCompetition(TableId);
        }
        else
        {
            tableInfo = OCFastCompetitionManager.GetInstance().GetTreeCompetition(RoundType,TableId);
        }

        // The dialog is built only when the table exists and has at least one replay code.
        if (tableInfo == null) return;

        List<long> mReppalyCodeList = tableInfo.CompetitionReplayList;

        if (mReppalyCodeList == null || mReppalyCodeList.Count == 0) return;

        var prefab = Instantiate(mRelplayInfoPopupPrefab);
        var dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetSize(DialogBase.Size.M);
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_111"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.SetObj(prefab.gameObject);
        // The chooser's scroll panel gets depth 201, one above the dialog's 200, so NGUI draws the
        // replay list on top of the dialog body.
        dialog.SetPanelDepth(200);
        prefab.scrollView.GetComponent<UIPanel>().depth = 201;

        // Passing the dialog lets the chooser bind its OK button to start the selected replay.
        prefab.SetReplayDialog(tableInfo, dialog);
        
    }

    // 加好友
    private void AddFriend(int viewerId)
    {
        OCFastCompetitionManager.GetInstance().ApplyFriend(viewerId);
    }
}
