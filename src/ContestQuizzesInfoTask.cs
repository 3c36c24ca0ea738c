/*
 * Reads the contest screen response and copies it into the shared ContestQuizzesManager singleton,
 * so the screen reads the manager rather than this task. Parse first defers to base.Parse and
 * stops on any non-success code, leaving the manager untouched. On success it sets the images and
 * the vote currency, rebuilds the current-item list with full vote details, and rebuilds the
 * next-item list with a smaller field set. It calls sortList once both lists exist. Each call
 * replaces both lists, so list entries from an earlier response never carry over.
 */
using Cute;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// コンテスト画面情報取得
/// </summary>
public class ContestQuizzesInfoTask : BaseTask
{
    #region public

    /// <summary>
    /// Binds the task to the ContestQuizzesInfo API; unlike the vote task, this one defines no
    /// parameter type.
    /// </summary>
    public ContestQuizzesInfoTask() : base()
    {
        this.type = ApiType.Type.ContestQuizzesInfo;
    }

    #endregion

    #region override

    protected override int Parse()
    {
        int result = base.Parse();

        // A failed result is returned as is, and the manager then still holds whatever the
        // previous response put there.
        if (result != AppDefine.CuteApiResutlCodeSuccess)
        { 
            return result;
        }
        JsonData data = ResponseData["data"];
        //コンテスト画面詳細情報設定
        ContestQuizzesManager contestQuizzesManager = ContestQuizzesManager.GetInstance();

        contestQuizzesManager.titleLogoImageName = data["logo_image"].ToString();
        contestQuizzesManager.skinImageName = data["skin_image"].ToString();
            
        // The background array is indexed by the VoteType value, so TabTypeBgNames must be long
        // enough for both Now and Past.
        contestQuizzesManager.TabTypeBgNames[(int)ContestQuizzesItemInfo.VoteType.Now]
            = data["bg_image1"].ToString();
        contestQuizzesManager.TabTypeBgNames[(int)ContestQuizzesItemInfo.VoteType.Past]
            = data["bg_image2"].ToString();

        contestQuizzesManager.currencyType = data["vote_item_type"].ToInt();
        contestQuizzesManager.currencyId = data["vote_item_id"].ToInt();

        JsonData curItems = data["current_items"];
        // The old list is emptied before it is replaced, so any other holder of that list object
        // sees it become empty rather than keep stale items.
        if (contestQuizzesManager.contestQuizzesCurrentItemList != null)
        {
            contestQuizzesManager.contestQuizzesCurrentItemList.Clear();
        }
        // A fresh list is always assigned, so when current_items is null or empty the manager ends
        // with an empty list, never null.
        contestQuizzesManager.contestQuizzesCurrentItemList = new List<ContestQuizzesItemInfo>();
        if (curItems != null && curItems.Count > 0) 
        {
            for (int i = 0; i < curItems.Count; i++) 
            {
                JsonData curContestItems = curItems[i];

                ContestQuizzesItemInfo contestQuizzesItemInfo = new ContestQuizzesItemInfo();
                contestQuizzesItemInfo.voteId = curContestItems["vote_id"].ToInt();
                contestQuizzesItemInfo.votePlayerId = curContestItems["vote_player_id"].ToInt();
                contestQuizzesItemInfo.voteType
                    = (ContestQuizzesItemInfo.VoteType)curContestItems["vote_type"].ToInt();
                contestQuizzesItemInfo.title = curContestItems["title"].ToString();
                // The server text carries line breaks as the two characters backslash and n; the
                // Replace below turns each pair into a real line break, so First\nSecond sent that
                // way shows on two lines.
                contestQuizzesItemInfo.desc = curContestItems["desc"].ToString();
                //画像改行対応
                contestQuizzesItemInfo.desc = contestQuizzesItemInfo.desc.Replace(
                    "\\n", "\n");

                contestQuizzesItemInfo.startTime
                    = Cute.TimeUtil.CstToUtc(curContestItems["start_time"].ToString());
                contestQuizzesItemInfo.endTime
                    = Cute.TimeUtil.CstToUtc(curContestItems["end_time"].ToString());
                contestQuizzesItemInfo.logoIcon = curContestItems["logo_icon"].ToString();
                contestQuizzesItemInfo.minVoteNum = curContestItems["min_vote_num"].ToInt();
                contestQuizzesItemInfo.maxVoteNum = curContestItems["max_vote_num"].ToInt();

                // vote_list is optional: when the key is missing or holds no entries, the item is
                // still added, just without players.
                if (curContestItems.Keys.Contains("vote_list"))
                {
                    JsonData voteItems = curContestItems["vote_list"];
                    if (voteItems != null && voteItems.Count > 0)
                    {
                        for (int j = 0; j < voteItems.Count; j++) 
                        {
                            JsonData voteItem = voteItems[j];
                            ContestQuizzesPlayerInfo contestQuizzesPlayerInfo = new ContestQuizzesPlayerInfo();
                            contestQuizzesPlayerInfo.id = voteItem["id"].ToInt();
                            contestQuizzesPlayerInfo.playerId = voteItem["player_id"].ToInt();
                            contestQuizzesPlayerInfo.playerName
                                = voteItem["player_name"].ToString();
                            contestQuizzesPlayerInfo.playerDesc
                                = voteItem["player_desc"].ToString();
                            //画像改行対応
                            contestQuizzesPlayerInfo.playerDesc = contestQuizzesPlayerInfo.playerDesc.Replace(
                                "\\n", "\n");

                            // The rate is parsed with the invariant culture, as the server sends
                            // dot-decimal values such as "0.5".
                            contestQuizzesPlayerInfo.rate = float.Parse(voteItem["rate"].ToString(),
                                System.Globalization.CultureInfo.InvariantCulture);
                            contestQuizzesPlayerInfo.playerIconType
                                = (ContestQuizzesPlayerInfo.PlayerIconType)voteItem
                                ["player_icon_type"].ToInt();

                            // For reward icons, player_icon_pic holds a user goods id rather than
                            // an image name, so the picture is blanked and the id is read as a
                            // long into a single-entry reward.
                            if (contestQuizzesPlayerInfo.playerIconType
                                == ContestQuizzesPlayerInfo.PlayerIconType.Reward)
                            {
                                contestQuizzesPlayerInfo.playerIconPic = "";
                                //報酬詳細表示用
                                PurchaseRewardInfo purchaseRewardInfo = new PurchaseRewardInfo();

                                ShopCommonRewardInfo shopInfo = new ShopCommonRewardInfo();
                                shopInfo.Type = voteItem["player_reward_type"].ToInt();
                                shopInfo.UserGoodsId = voteItem["player_icon_pic"].ToLong();

                                purchaseRewardInfo.RewardInfoList.Add(shopInfo);
                                // The same PurchaseRewardInfo object is added to the item's
                                // rewardInfoList and stored on the player, so a change through
                                // either reference shows in both.
                                contestQuizzesItemInfo.rewardInfoList.Add(purchaseRewardInfo);

                                contestQuizzesPlayerInfo.rewardInfo = purchaseRewardInfo;

                                contestQuizzesPlayerInfo.shopInfo = shopInfo;
                            }
                            else
                            {
                                // Every other icon type uses player_icon_pic directly as the
                                // picture name.
                                contestQuizzesPlayerInfo.playerIconPic
                                    = voteItem["player_icon_pic"].ToString();
                            }
                            contestQuizzesItemInfo.playerList.Add(contestQuizzesPlayerInfo);
                        }
                    }
                }
                contestQuizzesManager.contestQuizzesCurrentItemList.Add(contestQuizzesItemInfo);
            }

        }

        JsonData nextItems = data["next_items"];
        if (contestQuizzesManager.contestQuizzesNextItemList != null)
        {
            contestQuizzesManager.contestQuizzesNextItemList.Clear();
        }
        contestQuizzesManager.contestQuizzesNextItemList = new List<ContestQuizzesItemInfo>();

        if (nextItems != null && nextItems.Count > 0)
        {
            for (int i = 0; i < nextItems.Count; i++)
            {
                JsonData nextContestItems = nextItems[i];

                // Upcoming items carry only id, title, start time and logo; every other field
                // keeps the default set by ContestQuizzesItemInfo.
                ContestQuizzesItemInfo contestQuizzesItemInfo = new ContestQuizzesItemInfo();
                contestQuizzesItemInfo.voteId = nextContestItems["vote_id"].ToInt();
                contestQuizzesItemInfo.title = nextContestItems["title"].ToString();
                contestQuizzesItemInfo.startTime
                    = Cute.TimeUtil.CstToUtc(nextContestItems["start_time"].ToString());
                contestQuizzesItemInfo.logoIcon = nextContestItems["logo_icon"].ToString();

                contestQuizzesManager.contestQuizzesNextItemList.Add(contestQuizzesItemInfo);
            }
        }//if
        
        // Sorting runs only after both lists are rebuilt, so it sees this response's items.
        contestQuizzesManager.sortList();

        return result;
    }

    #endregion
}
