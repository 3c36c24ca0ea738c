/*
 * Shows one row of the competition table list: a table number, a center part and two seat panels,
 * with clicks and drags passed on to the owning OCFastCompetitionMatchTableInterface. Init fixes
 * the row from a 1-based table number and must run first. UpdateUI can be called again later to
 * pick the table shown by that row, which comes from the manager's sorted order when sorting is
 * on, and to redraw it from OCFastCompetitonTableDic. Seat images load asynchronously, and their
 * paths are gathered in assetList so OnDestroy can release them.
 */
using UnityEngine;
using Wizard;
using Cute;
using System.Collections.Generic;

public class OCFastCompetitionMatchTableItem : MonoBehaviour
{
    [SerializeField]
    private GameObject BtnClickLeft;
    [SerializeField]
    private GameObject BtnClickRight;
    [SerializeField]
    private GameObject BtnClickTable;
    [SerializeField]
    private NguiObjs LeftSeatObjs;
    [SerializeField]
    private NguiObjs RightSeatObjs;
    [SerializeField]
    private UILabel TxtTableId;

    [SerializeField]
    private GameObject centerPartPrefab;
    [SerializeField]
    private GameObject centerPartPos;
    OCFastCompetitionMatchCenterPart centerPartUI;

    private OCFastCompetitionMatchTableInterface mainScript;

    private int tabelIndex;//第几行桌子从0开始

    private int tabelRealId; //桌子真实编号

    private int TableId; //桌子显示编号

    private int LeftId;//左边桌子真实编号
    private int RightId;//右边桌子真实编号

    /// <summary>
    /// Every emblem and rank path this row has requested, each stored once, kept for release in
    /// OnDestroy.
    /// </summary>
    private List<string> assetList = new List<string>();

    /// <summary>
    /// tableID is 1-based. The row index is tableID - 1, and the seat ids are 2n-1 and 2n, so table
    /// 3 has seats 5 and 6.
    /// </summary>
    public void Init(OCFastCompetitionMatchTableInterface script, int tableID)
    {
        mainScript = script;
        tabelIndex = tableID - 1;
        tabelRealId = tableID;
        TableId = tableID;

        LeftId = TableId * 2 - 1;
        RightId = TableId * 2;

        // The handlers read LeftId, RightId and TableId when the click happens, so after UpdateUI
        // reassigns the row they report the table currently shown.
        UIEventListener.Get(BtnClickLeft).onClick = (a) => mainScript.OnClickSeatItem(LeftId);
        UIEventListener.Get(BtnClickRight).onClick = (a) => mainScript.OnClickSeatItem(RightId);
        UIEventListener.Get(BtnClickTable).onClick = (a) => mainScript.OnClickTableItem(TableId);
        // objs[0] of each seat is its selection marker. It starts hidden and is switched later by
        // SetSeatSelect.
        LeftSeatObjs.objs[0].SetActive(false);
        RightSeatObjs.objs[0].SetActive(false);

        // The null check keeps a repeated Init from adding a second center part.
        if(centerPartUI == null)
        {
            centerPartUI = NGUITools.AddChild(centerPartPos, centerPartPrefab).GetComponent<OCFastCompetitionMatchCenterPart>();
        }

        UpdateUI();

        // 图片
        UIManager.GetInstance().AttachAtlas(this.gameObject);
    }

    /// <summary>
    /// Gives the three click targets the caller's drag handlers, so a drag that starts on a seat or
    /// the table still reaches the caller.
    /// </summary>
    public void setDrag(UIEventListener.VectorDelegate dragF,UIEventListener.VoidDelegate dragEndF)
    {
        UIEventListener.Get(BtnClickLeft).onDrag = dragF;
        UIEventListener.Get(BtnClickRight).onDrag = dragF;
        UIEventListener.Get(BtnClickTable).onDrag = dragF;

        UIEventListener.Get(BtnClickLeft).onDragEnd = dragEndF;
        UIEventListener.Get(BtnClickRight).onDragEnd = dragEndF;
        UIEventListener.Get(BtnClickTable).onDragEnd = dragEndF;

    }

    public void UpdateUI()
    {
        // With sorting on, the row index is mapped through the manager's sorted order. Otherwise
        // the row keeps its own number, and the seat ids are recomputed from whichever table id
        // results.
        if (OCFastCompetitionManager.GetInstance().IsSortTableOn)
        {
            TableId = OCFastCompetitionManager.GetInstance().getSortTableId(tabelIndex);
        }
        else
        {
            TableId = tabelRealId;
        }
        LeftId = TableId * 2 - 1;
        RightId = TableId * 2;
        // With no entry for the table, both seats show as empty with their seat numbers, and
        // UpdateTable(null) leaves the table number label unchanged while still passing null to
        // the center part.
        if (OCFastCompetitionManager.GetInstance().OCFastCompetitonTableDic.ContainsKey(TableId))
        {
            var tableInfo = OCFastCompetitionManager.GetInstance().OCFastCompetitonTableDic[TableId];
            tableInfo.checkState();

            var state = tableInfo.CompetitionState;

            SetClickListener(state);

            UpdateTable(tableInfo);
            UpdateSeat(LeftSeatObjs, tableInfo.CompetitorLeft, tableInfo, LeftId);
            UpdateSeat(RightSeatObjs, tableInfo.CompetitorRight, tableInfo, RightId);
        }
        else
        {
            UpdateSeat(LeftSeatObjs, null, null, LeftId);
            UpdateSeat(RightSeatObjs, null, null, RightId);
            
            UpdateTable(null);
        }
    }

    // 桌子信息
    private void UpdateTable(OCFastCompetitionTable tableInfo)
    {
        if (tableInfo != null)
        {
            TxtTableId.text = tableInfo.TableID.ToString();
        }

        if(centerPartUI != null)
        {
            centerPartUI.UpdateUI(tableInfo);
        }
    }

    /// <summary>
    /// Seat layout in NguiObjs: objs 1 to 3 are the empty icons, the occupied panel and the self
    /// marker; textures are header, rank and flag; sprites are sex, watch tag and offline; labels
    /// are id, name and two status lines.
    /// </summary>
    private void UpdateSeat(NguiObjs objs, OCFastCompetitor seatInfo, OCFastCompetitionTable tableInfo, int seatId)
    {
        GameObject mPlayerIcons = objs.objs[1];
        GameObject mHaveCompetitor = objs.objs[2];
        GameObject mIsSelf = objs.objs[3];
        UITexture TexHeader = objs.textures[0];
        UITexture TexRank = objs.textures[1];
        UITexture mFlagBox = objs.textures[2];
        UISprite mSex = objs.sprites[0];
        UISprite mAnimate = objs.sprites[1];
        UISprite mOffLine = objs.sprites[2];
        UILabel mLabelId = objs.labels[0];
        UILabel mLabelName = objs.labels[1];
        UILabel mStatus = objs.labels[2];
        UILabel mStatus2 = objs.labels[3];

        // An empty seat shows the seat number where the viewer id would go and returns before
        // touching any player fields, so tableInfo may be null only in this case.
        if (seatInfo == null)
        {
            mPlayerIcons.SetActive(true);
            mHaveCompetitor.SetActive(false);

            mLabelId.text = seatId.ToString();
            mIsSelf.SetActive(false);
            return;
        }
        else
        {
            mPlayerIcons.SetActive(false);
            mHaveCompetitor.SetActive(true);
        }
        mLabelName.text = seatInfo.UserName;

        mIsSelf.SetActive(seatInfo.ViewerId ==  PlayerStaticData.UserViewerID);

        MonoUtils.SetActive(mOffLine, !seatInfo.IsOnline);

        // An offline player's header is greyed. PlayerState 3 below also greys it, whatever the
        // online state.
        if (!seatInfo.IsOnline)
            TexHeader.color = Color.gray;
        else
            TexHeader.color = Color.white;

        if (!OCFastCompetitionManager.GetInstance().IsWatchBattle)
        {
            MonoUtils.SetActive(mAnimate, false);
        }
        else
        {
            mAnimate.spriteName = "nt_offline_race_tag_02";//恢复观战框
            MonoUtils.SetActive(mAnimate, true);
        }
        
        // The winner gets one of two texts depending on whether RoomState equals 4, and the second
        // status line is hidden. For other players PlayerState 3 shows the second line instead.
        if (tableInfo.WinnerViewId == seatInfo.ViewerId)
        {
            if (OCFastCompetitionManager.GetInstance().RoomState == 4)
            {
                mStatus.text = Data.SystemText.Get("Nt_Offline_106");
                MonoUtils.SetActive(mStatus, true);
            }
            else
            {
                mStatus.text = Data.SystemText.Get("Nt_Offline_107");
                MonoUtils.SetActive(mStatus, true);
            }
            MonoUtils.SetActive(mStatus2, false);
        }
        else
        {
            MonoUtils.SetActive(mStatus, false);

            if (seatInfo.PlayerState == 3)
            {
                MonoUtils.SetActive(mStatus2, true);
                mStatus2.text = Data.SystemText.Get("Nt_Offline_210");
                TexHeader.color = Color.gray;
            }
            else
            {
                MonoUtils.SetActive(mStatus2, false);
            }
        }

        var resMgr = Cute.Toolbox.ResourcesManager;
        //头像
        List<string> paths = new List<string>();
        // Each path is added to the row's release list only once, while paths lists what this call
        // must load.
        string temp = resMgr.GetAssetTypePath(seatInfo.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false);
        if (!assetList.Contains(temp)) assetList.Add(temp);
        paths.Add(temp);

        temp = resMgr.GetAssetTypePath(seatInfo.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false);
        if (!assetList.Contains(temp)) assetList.Add(temp);
        paths.Add(temp);

        // The textures are assigned only after the group load finishes. The paths are rebuilt
        // without the trailing false argument passed above.
        System.Action resLoaded = () =>
        {
            // 头像
            TexHeader.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(seatInfo.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M)) as Texture;
            // rank
            TexRank.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(seatInfo.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S)) as Texture;
        };
        if(paths.Count > 0)
            resMgr.StartCoroutine_LoadAssetGroupAsync(paths, resLoaded);
        else resLoaded.Call();

        // The sex sprite name comes straight from SexCode, and the sprite is hidden when the code
        // is null or empty.
        mSex.spriteName = seatInfo.SexCode;
        MonoUtils.SetActive(mSex, !string.IsNullOrEmpty(seatInfo.SexCode));

        MonoUtils.SetActive(mFlagBox, false);
    }

    private void SetClickListener(OCFastCompetitionTable.TableType type)
    {
        switch (type)
        {
            case OCFastCompetitionTable.TableType.Wait:
            case OCFastCompetitionTable.TableType.Invite:
            case OCFastCompetitionTable.TableType.InviteFinish:
            case OCFastCompetitionTable.TableType.Bye:
                BtnClickLeft.SetActive(true);
                BtnClickRight.SetActive(true);
                BtnClickTable.SetActive(false);
                break;
            case OCFastCompetitionTable.TableType.Ready:
            case OCFastCompetitionTable.TableType.ReadyFinish:
            case OCFastCompetitionTable.TableType.Battle:
            case OCFastCompetitionTable.TableType.BattleFinish:
                BtnClickLeft.SetActive(false);
                BtnClickRight.SetActive(false);
                BtnClickTable.SetActive(true);
                break;
        }
        BtnClickLeft.SetActive(false);
        BtnClickRight.SetActive(false);
        BtnClickTable.SetActive(true);
    }

    /// <summary>
    /// Looks the table up by the shown TableId and compares seatId with each competitor's SeatID,
    /// not with LeftId or RightId. The left match wins and returns. It does nothing if the table is
    /// missing or neither seat matches.
    /// </summary>
    public void SetSeatSelect(int seatId, bool state)
    {
        if (OCFastCompetitionManager.GetInstance().OCFastCompetitonTableDic.ContainsKey(TableId))
        {
            var tableInfo = OCFastCompetitionManager.GetInstance().OCFastCompetitonTableDic[TableId];
            tableInfo.checkState();

            var leftSeat = tableInfo.CompetitorLeft;
            if (leftSeat != null && leftSeat.SeatID == seatId)
            {
                LeftSeatObjs.objs[0].SetActive(state);
                return;
            }

            var rightSeat = tableInfo.CompetitorRight;
            if (rightSeat != null && rightSeat.SeatID == seatId)
            {
                RightSeatObjs.objs[0].SetActive(state);
            }
        }
    }

    /// <summary>
    /// Releases every path this row has collected across all of its UpdateUI calls.
    /// </summary>
    void OnDestroy()
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
    }
}
