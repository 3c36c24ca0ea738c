/*
 * Fills one list row either with a friend, through the first UpdateUI, or with a seated
 * competitor, through the second, showing emblem, rank icon, name and viewer ID and wiring the
 * main button to the competition manager. Both overloads ask the resource manager for the emblem
 * and rank paths, queue only the ones this row has not requested before, and apply the textures in
 * a callback that runs after the async group load, or at once when nothing new is needed.
 * assetList holds every path the row has ever requested and is released as one group in OnDestroy.
 * The friend overload also drives an optional tick toggle whose state comes from the caller and
 * whose clicks are reported back through checkCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cute;
using Wizard;

public class OCFastCompetitionFriendItem : MonoBehaviour
{
    public UITexture TexHead;
    public UITexture TexRank;
    public UILabel TxtName;
    public UILabel TxtUserID;
    public GameObject BtnInvite;
    public UILabel TxtBtn;
    public UILabel TxtSeatID;

    public GameObject BtnInviteTick;
    /// <summary>
    /// Copied from curCheck by the friend overload, and only when BtnInviteTick is assigned;
    /// nothing here changes it on click.
    /// </summary>
    public bool isCheck = false;

    /// <summary>
    /// Grows with every new path across UpdateUI calls and is never trimmed, so a reused row keeps
    /// earlier friends' assets until it is destroyed.
    /// </summary>
    private List<string> assetList = new List<string>();

    /// <summary>
    /// Set only by the friend overload; the competitor overload leaves the previous value in place.
    /// </summary>
    public UserFriend myFriend;

    private void OnDestroy()
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
    }

    /// <summary>
    /// seatID is captured into the invite click handler, checkCallback receives this row when the
    /// tick is clicked, and curCheck picks the tick sprite.
    /// </summary>
    public void UpdateUI(UserFriend info, int seatID = 0, Action<OCFastCompetitionFriendItem> checkCallback = null, bool curCheck = false)
    {
        myFriend = info;

        var resMgr = Cute.Toolbox.ResourcesManager;

        // Holds only paths new to this row, so showing the same emblem and rank again loads
        // nothing and refreshes synchronously.
        var loadAssetList = new List<string>();

        //头像
        string advantage_emblem = resMgr.GetAssetTypePath(info.emblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
        if (!assetList.Contains(advantage_emblem))
        {
            assetList.Add(advantage_emblem);
            loadAssetList.Add(advantage_emblem);
        }

        //等级
        var advantage_rank = resMgr.GetAssetTypePath(info.rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
        if (!assetList.Contains(advantage_rank))
        {
            assetList.Add(advantage_rank);
            loadAssetList.Add(advantage_rank);
        }

        //需要加载图片
        var update = new Action(() =>
        {
            //头像
            Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, info.emblemId, PlayerStaticData.EmblemTexSize.S);
            // Requests the rank path again with the extra true argument; the competitor overload
            // passes false as the last LoadObject argument where this one passes true.
            TexRank.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(info.rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true), true, true) as Texture;
        });

        if (loadAssetList.Count > 0)
        {
            //开始异步加载
             resMgr.StartCoroutine_LoadAssetGroupAsync(loadAssetList, update);
        }
        else
        {
            //刷新ui
            update.Call();
        }

        TxtName.text = info.name;
        TxtUserID.text = SystemText.Get("Battle_0470") + "  " + info.viewerId;

        // The seat label is hidden in friend mode; the competitor overload turns it back on.
        TxtSeatID.gameObject.SetActive(false);

        TxtBtn.text = SystemText.Get("RoomBattle_0058");
        // Assigning onClick replaces the previous handler, so a reused row does not send invites
        // for older friends.
        UIEventListener.Get(BtnInvite).onClick = (GameObject o) => 
        {
            OCFastCompetitionManager.GetInstance().InviteCompetitor(info.viewerId,seatID,false);
        };

        if (BtnInviteTick != null)
        {
            var btn = BtnInviteTick.GetComponent<UIButton>();
            // The UIButton is disabled and the sprite set by hand from curCheck; since a click
            // only calls checkCallback, the caller must call UpdateUI again with the new state for
            // the tick to change.
            btn.enabled = false;
            isCheck = curCheck;
            if (curCheck)
            {
                btn.GetComponent<UISprite>().spriteName = "btn_check_on";
            }
            else
            {
                btn.GetComponent<UISprite>().spriteName = "btn_check_off";
            }

            UIEventListener.Get(BtnInviteTick).onClick = (GameObject o) =>
            {
                checkCallback.Call(this);
            };
        }
    }

    /// <summary>
    /// oldViewID and seatID are captured and passed to ExchangeCompetitor together with the
    /// competitor's own ViewerId and SeatID; myFriend is not touched.
    /// </summary>
    public void UpdateUI(OCFastCompetitor competitor, int seatID, int oldViewID)
    {
        var resMgr = Cute.Toolbox.ResourcesManager;

        var loadAssetList = new List<string>();

        //头像
        string advantage_emblem = resMgr.GetAssetTypePath(competitor.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
        if (!assetList.Contains(advantage_emblem))
        {
            assetList.Add(advantage_emblem);
            loadAssetList.Add(advantage_emblem);
        }

        //等级
        var advantage_rank = resMgr.GetAssetTypePath(competitor.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
        if (!assetList.Contains(advantage_rank))
        {
            assetList.Add(advantage_rank);
            loadAssetList.Add(advantage_rank);
        }

        //需要加载图片
        var update = new Action(() =>
        {
            //头像
            Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, competitor.UserEmblemID, PlayerStaticData.EmblemTexSize.S);
            TexRank.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(competitor.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true), true, false) as Texture;
        });

        if (loadAssetList.Count > 0)
        {
            //开始异步加载
            resMgr.StartCoroutine_LoadAssetGroupAsync(loadAssetList, update);
        }
        else
        {
            //刷新ui
            update.Call();
        }

        TxtName.text = competitor.UserName;
        TxtUserID.text = SystemText.Get("Battle_0470") + "  " + competitor.ViewerId;

        TxtSeatID.gameObject.SetActive(true);

        // Localized prefix plus the seat number, e.g. seat 3 gives "<prefix> 3".
        TxtSeatID.text = SystemText.Get("Nt_Offline_026") + " " + competitor.SeatID.ToString();

        TxtBtn.text = SystemText.Get("Nt_Offline_028");
        UIEventListener.Get(BtnInvite).onClick = (GameObject o) =>
        {
            OCFastCompetitionManager.GetInstance().ExchangeCompetitor(oldViewID,seatID,competitor.ViewerId,competitor.SeatID);
        };
    }
}
