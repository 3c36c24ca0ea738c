/*
 * Fills the rank-match point panel for the current format: the point title and value, a progress
 * gauge toward the next rank, the remaining-points label, and a large rank icon loaded
 * asynchronously. Which value and which widgets appear depend on master and grand master rank and
 * on whether grand master is available. The icon path is kept so OnDestroy can release the loaded
 * asset.
 */
using UnityEngine;
using Wizard;
using Cute;

public class RankMatchUI_RankGage : MonoBehaviour {

    [SerializeField]
    UILabel BattlePointTitleLabel;
    [SerializeField]
    UILabel BattleRateLabel;
    [SerializeField]
    Wizard.UIGauge RankMatchGage;
    [SerializeField]
    UILabel NextNumLabel;
    [SerializeField]
    UILabel _nextRankTitleLabel;

    [SerializeField]
    UITexture RankIcon;

    /// <summary>
    /// Path of the requested icon, kept so OnDestroy can release it.
    /// </summary>
    string rankIconPath;

    public void UpdateStatusWithLoad()
    {
        // 表示非表示
        var dispNext = !PlayerStaticData.IsMaxRank(Data.CurrentFormat);
        // When grand master is unavailable, master counts as the top rank, so the next-rank
        // widgets hide from master upward instead of only at max rank.
        if (!UserRank.IsGrandMasterAvailability)
        {
            dispNext = !PlayerStaticData.IsMasterRankCurrentFormat();
        }
        BattlePointTitleLabel.text = Data.SystemText.Get(
            PlayerStaticData.IsMasterRankCurrentFormat()? "Common_0048" : "Common_0047"
            );

        // When grand master is available, a master who is not yet grand master sees per-rank
        // battle points. Otherwise masters see master points and everyone else sees battle points.
        if (UserRank.IsGrandMasterAvailability)
        {
            if (PlayerStaticData.IsMasterRankCurrentFormat() && !PlayerStaticData.IsGrandMasterRankCurrentFormat())
            {
                BattleRateLabel.text = PlayerStaticData.UserBattlePointEachRankCurrentFormat().ToString();
            }
            else
            {
                BattleRateLabel.text = (PlayerStaticData.IsMasterRankCurrentFormat()? PlayerStaticData.UserMasterPointCurrentFormat() : PlayerStaticData.UserBattlePointCurrentFormat()).ToString();
            }
        }
        else
        {
            BattleRateLabel.text = (PlayerStaticData.IsMasterRankCurrentFormat() ? PlayerStaticData.UserMasterPointCurrentFormat() : PlayerStaticData.UserBattlePointCurrentFormat()).ToString();
        }
        RankMatchGage.gameObject.SetActive(dispNext && !PlayerStaticData.IsGrandMasterRankCurrentFormat());

        // ゲージ率
        RankMatchGage.Value = ((float)PlayerStaticData.UserBattlePointEachRankCurrentFormat()) / ((float)PlayerStaticData.UserBattlePointEachRankCurrentFormat() + (float)PlayerStaticData.UserNextRankExp(Data.CurrentFormat));

        // ネクスト
        string nextValue = PlayerStaticData.IsMaxRank(Data.CurrentFormat) ? "-" : PlayerStaticData.UserNextRankExp(Data.CurrentFormat).ToString();

        NextNumLabel.gameObject.SetActive(dispNext);
        _nextRankTitleLabel.gameObject.SetActive(dispNext);
        NextNumLabel.text = nextValue;
        _nextRankTitleLabel.text = Data.SystemText.Get("Battle_0206");

        // ランクアイコン
        RankIcon.mainTexture = null;
        rankIconPath = Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRankCurrentFormat().ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, false);
        StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(rankIconPath, () =>
        {
            RankIcon.mainTexture = (Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRankCurrentFormat().ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L)) as Texture);
        }));
    }

    void OnDestroy()
    {
        // Releases the asset only if a texture was assigned, which happens only when the load
        // callback for rankIconPath has run.
        if (RankIcon.mainTexture != null)
        {
            Toolbox.ResourcesManager.RemoveAsset(rankIconPath);
        }
    }
	
}
