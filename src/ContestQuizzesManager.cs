/*
 * Lazily created singleton that holds the current and upcoming contest lists and runs the vote
 * flow. voteFun shows a confirm dialog and sends the vote task when the player confirms. When the
 * task returns, it records the chosen candidate, lowers the locally cached vote currency, calls
 * updateViewCallBack and offers sharing. share builds the share image from a prefab once that
 * prefab's assets have loaded. The lookups, the preload list and the sort all read
 * contestQuizzesCurrentItemList, so it must be assigned before they run; getLoadResList also needs
 * the next list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ContestQuizzesManager {

    private static ContestQuizzesManager instance;

    /// <summary>
    /// The first call creates the instance and every later call returns that same object, so all
    /// callers share its lists and callback.
    /// </summary>
    public static ContestQuizzesManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ContestQuizzesManager();
        }
        return instance;
    }
    /// <summary>
    /// Assigned from outside and null until then; the lookups, sortList and getLoadResList read it.
    /// </summary>
    public List<ContestQuizzesItemInfo> contestQuizzesCurrentItemList;
    public List<ContestQuizzesItemInfo> contestQuizzesNextItemList;

    public string titleLogoImageName = "title_logo";

    public string skinImageName = "500104";
    public string skinImageDialogText = "Nt_ContestQuizzes_026";
    public Action updateViewCallBack;

    public string[] TabTypeBgNames = {"bg_mausoleum_1_1", "bg_naterra_agit_1_1"};

    /// <summary>
    /// Together with currencyId, picks the vote item for the amount and texture-name lookups;
    /// currencyId alone also keys the cached balance lowered after a vote.
    /// </summary>
    public int currencyType = 254;
    public int currencyId = 91;

    public string votedSign = "nt_bet_icon_mark";

    //已经投过票
    public string getFinishVoteStr(int itemInfoId)
    {
        // Stays empty when the item or its voted candidate is not found; otherwise holds a text
        // built from the candidate's id and name.
        string str1 = "";
        ContestQuizzesPlayerInfo infoP = getVotePlayerInfo(itemInfoId);
        if (infoP != null)
        {
            str1 = "peizhi 你投票的是 " + infoP.playerId + " name:" + infoP.playerName;
        }
        return str1;
    }

    /// <summary>
    /// Finds the item by voteId, then the candidate whose playerId equals that item's votePlayerId,
    /// and stops at the first matching item. Returns null if either search fails, including when
    /// votePlayerId is zero and no candidate has id zero.
    /// </summary>
    public ContestQuizzesPlayerInfo getVotePlayerInfo(int itemInfoId)
    {
        ContestQuizzesPlayerInfo info = null;
        for (int j = 0; j < contestQuizzesCurrentItemList.Count; j++ )
        {
            if (contestQuizzesCurrentItemList[j].voteId == itemInfoId)
            {
                for (int i = 0; i < contestQuizzesCurrentItemList[j].playerList.Count; i++)
                {
                    if (contestQuizzesCurrentItemList[j].playerList[i].playerId == contestQuizzesCurrentItemList[j].votePlayerId)
                    {
                        info = contestQuizzesCurrentItemList[j].playerList[i];
                        break;
                    }
                }
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// Works like getVotePlayerInfo but for a given playerId. The outer loop does not stop on a
    /// match, so if several items share the voteId, the candidate from the last item that contains
    /// the player is returned.
    /// </summary>
    public ContestQuizzesPlayerInfo getPlayerInfo(int itemInfoId, int playerId)
    {
        ContestQuizzesPlayerInfo info = null;
        for (int j = 0; j < contestQuizzesCurrentItemList.Count; j++)
        {
            if (contestQuizzesCurrentItemList[j].voteId == itemInfoId)
            {
                for (int i = 0; i < contestQuizzesCurrentItemList[j].playerList.Count; i++)
                {
                    if (contestQuizzesCurrentItemList[j].playerList[i].playerId == playerId)
                    {
                        info = contestQuizzesCurrentItemList[j].playerList[i];
                        break;
                    }
                }
            }
        }
        return info;
    }

    /// <summary>
    /// Nothing is sent until the player confirms, because the task is built inside the confirm
    /// button's delegate. For an item vote, the count is written to playerInfo.voteNum before the
    /// dialog opens, so it stays set even if the player cancels.
    /// </summary>
    public void voteFun(ContestQuizzesItemInfo rootInfo, ContestQuizzesPlayerInfo playerInfo, int voteNum)
    {
        string s1 = "";
        if (rootInfo.voteType == ContestQuizzesItemInfo.VoteType.USE_ITEM)
        {
            playerInfo.voteNum = voteNum;
            // The candidate's name and the count are passed as the text's parameters; for 3 votes
            // they are the name and "3".
            s1 = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_022", new string[]{ playerInfo.playerName, voteNum.ToString() });
        }
        else if (rootInfo.voteType == ContestQuizzesItemInfo.VoteType.NO_ITEM)
        {
            s1 = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_023", new string[] { playerInfo.playerName });
        }

        
        // A vote type that neither branch handles leaves s1 empty, so the dialog shows no body
        // text.
        DialogBase db = UIManager.GetInstance().CreateDialogClose(false);
        db.SetSize(DialogBase.Size.S);
        db.SetTitleLabel(rootInfo.getVoteConfirmBtnStr());
        db.SetText(s1, false);
        db.AddButton(DialogBase.ButtonType.Blue, true, rootInfo.getVoteConfirmBtnStr());
        db.AddButton(DialogBase.ButtonType.Cancel, true, null);
        db.SetButtonDelegate(delegate() 
        {
            ContestQuizzesVoteTask t = new ContestQuizzesVoteTask();
            t.SetParameter(rootInfo.voteId, playerInfo.playerId, voteNum);
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(t, delegate(Cute.NetworkTask.ResultCode r)
            {
                // Stored before the views refresh, so getVotePlayerInfo and getVotePlayerName now
                // find this candidate.
                rootInfo.votePlayerId = playerInfo.playerId;

                // Lowers the cached balance by the votes spent and floors it at zero. With 10 held
                // and 3 voted, 7 remain; with 2 held and 3 voted, the balance becomes 0. Nothing
                // changes if the currency id has no entry.
                if (voteNum > 0)
                {
                    var e1 = Wizard.Data.Load.data;
                    // The id is widened to long to match the dictionary's key type before the
                    // lookup.
                    long v1 = currencyId;
                    if (e1._exchangeCurrency.Keys.Contains(v1))
                    {
                        var v2 = e1._exchangeCurrency[v1] - voteNum;
                        if (v2 < 0)
                        {
                            v2 = 0;
                        }
                        e1._exchangeCurrency[v1] = v2;
                    }
                }

                // The views refresh before the result dialog is created.
                if (updateViewCallBack != null)
                {
                    updateViewCallBack();
                }

                DialogBase db1 = UIManager.GetInstance().CreateDialogClose(false);
                db1.SetSize(DialogBase.Size.S);
                db1.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_ContestQuizzes_019"));
                db1.SetText(Wizard.Data.SystemText.Get("Nt_ContestQuizzes_020"), false);
                // A candidate with a reward attached gets no share button. The share button and
                // its delegate are added only when sharing is open and rewardInfo is null.
                bool isCompleteShare = (playerInfo.rewardInfo == null)?false:true;
                if(NgShareMgr.IsOpenShare() && isCompleteShare== false)
                {
                    db1.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_ContestQuizzes_021"));
                }
                db1.AddButton(DialogBase.ButtonType.Cancel, true, null);

                if(NgShareMgr.IsOpenShare() && isCompleteShare== false)
                {
                    db1.SetButtonDelegate(delegate()
                    {
                        share(rootInfo, playerInfo);
                    });
                }
            }, null, null, true, false, true, true));
        });
    }

    /// <summary>
    /// The share image is built only after a channel is chosen. The prefab is created hidden and
    /// filled with the item, candidate and viewer id. It is handed over as the replacement
    /// background once its textures and QR code have loaded.
    /// </summary>
    public void share(ContestQuizzesItemInfo rootInfo, ContestQuizzesPlayerInfo playerInfo)
    {
        NgShareParams shareParams = new NgShareParams();
        shareParams.mQrType = Zenvalor.QRCodeMgr.QRType.Friend;
        // The QR code points to the current user through their viewer id.
        shareParams.qrCodeUrlParams = new object[] {Wizard.PlayerStaticData.UserViewerID};
        shareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;
        shareParams.ShareConfigId = NgShareConfigTextId.ContestQuizzes;

        shareParams.mOnManualShareing = (channel) =>
        {
            GameObject shareObj = (GameObject)GameObject.Instantiate(Resources.Load("UI/ContestQuizzes/ContestQuizzesShareUI"));
            ContestQuizzesShareUI m_ShareUI = shareObj.GetComponent<ContestQuizzesShareUI>();
            m_ShareUI.gameObject.SetActive(false);
            m_ShareUI.Init(rootInfo, playerInfo, Wizard.PlayerStaticData.UserViewerID);
            m_ShareUI.LoadResources( () =>
            {
                NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareUI.gameObject, shareParams);
            });
        };
        NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
    }

    public int getVoteItemNum()
    {
        return Wizard.ShopCommonUtility.GetItemAmount(currencyType, currencyId);
    }

    public string getVoteItemResPath()
    {
        string resname = Wizard.ShopCommonUtility.GetExchangeTexName(currencyType, currencyId, Wizard.ShopCommonUtility.TexType.currency);
        string respath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resname, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, false);
        return respath;
    }

    /// <summary>
    /// Uses the same name and path as getVoteItemResPath but with the flag true, then loads the
    /// texture; the as-cast gives null if the asset is not a Texture2D.
    /// </summary>
    public Texture2D getVoteItemTex()
    {
        string resname = Wizard.ShopCommonUtility.GetExchangeTexName(currencyType, currencyId, Wizard.ShopCommonUtility.TexType.currency);
        string respath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resname, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, true);
        return Cute.Toolbox.ResourcesManager.LoadObject(respath, true) as Texture2D;
    }

    /// <summary>
    /// Collects paths for preloading: each current item's logo plus its candidates' icons, skipping
    /// candidates with no icon, then only the logos of the next items.
    /// </summary>
    public List<string> getLoadResList()
    {
        List<string> reslist = new List<string>();
        for (int i = 0; i < contestQuizzesCurrentItemList.Count; i++)
        {
            ContestQuizzesItemInfo rootInfo = contestQuizzesCurrentItemList[i];
            reslist.Add(rootInfo.getLogoLoadPath());
            for (int j = 0; j < rootInfo.playerList.Count; j++)
            {
                string str = rootInfo.playerList[j].getIconLoadPath();
                if (!string.IsNullOrEmpty(str))
                {
                    reslist.Add(str);
                }
            }
        }

        for (int i = 0; i < contestQuizzesNextItemList.Count; i++)
        {
            ContestQuizzesItemInfo rootInfo = contestQuizzesNextItemList[i];
            reslist.Add(rootInfo.getLogoLoadPath());
        }
        return reslist;
    }

    public Texture getContestQuizzesResTex(string resName)
    {
        string resPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resName, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes);
        return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(resPath, true);
    }

    public string getContestQuizzesResPath(string resName)
    {
        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resName, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes, false);
    }

    /// <summary>
    /// Moves items that are still open (end time after now) ahead of ended ones and leaves null or
    /// one-item lists untouched. The comparer returns 0 inside each group, and List.Sort is not
    /// stable, so order within a group may change. For example, ended A, open B and ended C give B
    /// first, then A and C in either order.
    /// </summary>
    public void sortList()
    {
        if (contestQuizzesCurrentItemList != null)
        {
            if (contestQuizzesCurrentItemList.Count > 1)
            {
                contestQuizzesCurrentItemList.Sort(
                    delegate(ContestQuizzesItemInfo a, ContestQuizzesItemInfo b)
                    {
                        DateTime now = Wizard.PlayerStaticData.UserTime.GetNowTime();
                        TimeSpan s1 = a.endTime - now;
                        TimeSpan s2 = b.endTime - now;
                        if (s1.TotalSeconds <= 0 && s2.TotalSeconds > 0)
                        {
                            return 1;
                        }
                        if (s1.TotalSeconds > 0 && s2.TotalSeconds <= 0)
                        {
                            return -1;
                        }
                        return 0;
                    });
            }
        }
    }
}
