/*
 * Data for one candidate in a vote: identity, vote count, rate, description and icon, plus
 * optional reward and shop info. The icon type picks which asset folder both icon methods resolve
 * through. One method gives a preload path and the other loads the texture.
 */
using UnityEngine;
using System;


public class ContestQuizzesPlayerInfo  {

    public enum PlayerIconType
    {
        Skin,  //职业或者服装
        Other,  //其他情况，人物为正方形肖像
        Reward,  //奖励，购物内容
    };

    public int id = 0;
    public int voteId = 0;
    public string playerName = "";
    public int playerId = 0;
    public int voteNum = 0;
    public float rate = 0;
    public string playerDesc = "";
    public string playerIconPic = "";
    public PlayerIconType playerIconType = PlayerIconType.Skin;

    public Wizard.PurchaseRewardInfo rewardInfo ;
    public Wizard.ShopCommonRewardInfo shopInfo;

    public float getRate()
    {
        // Rounds to two places, so 0.456 gives 0.46; as a float the result may still print with
        // more digits.
        return (float)Math.Round((double)rate,2);
    }

    public string getIconLoadPath()
    {
        if (string.IsNullOrEmpty(playerIconPic))
        {
            return "";
        }
        // Skin is the default, and Reward falls through to it because neither branch handles it.
        Cute.ResourcesManager.AssetLoadPathType loadRes = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        if (playerIconType == PlayerIconType.Skin)
        {
            loadRes = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        }
        else if (playerIconType == PlayerIconType.Other)
        {
            loadRes = Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes;
        }
        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerIconPic, loadRes, false);
    }

    public Texture getIconTexture()
    {
        // An empty icon name gives null here, matching the empty path that getIconLoadPath returns
        // for preloading.
        if (string.IsNullOrEmpty(playerIconPic))
        {
            return null;
        }

        Cute.ResourcesManager.AssetLoadPathType loadRes = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        if (playerIconType == PlayerIconType.Skin)
        {
            loadRes = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        }
        else if (playerIconType == PlayerIconType.Other)
        {
            loadRes = Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes;
        }
        string resPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerIconPic, loadRes);
        return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(resPath, true);
    }
}
