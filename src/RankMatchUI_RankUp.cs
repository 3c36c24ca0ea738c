/*
 * Shows a promotion series for the current rank. The chart is sized to that rank's match count,
 * each finished match is marked as a win or loss in order, and the next slot is marked as current.
 * The rank icon is fetched with LoadObject without a load here, so it expects the asset to be
 * loaded already.
 */
using UnityEngine;
using Wizard;
using Cute;

public class RankMatchUI_RankUp : MonoBehaviour {

    // ランク昇格中のデータ表示
    [SerializeField]
    BattleChartUI BattleChart;

    [SerializeField]
    UITexture RankIcon;

    public void UpdateStatusWithLoad()
    {
        RankInfo rankInfo = Data.Load.data.RankInfoList[PlayerStaticData.UserRankCurrentFormat() - 1];

        int lumpSumPromotionMatchCount = PlayerStaticData.UserPromotionMatchCount;

        int bcnum = rankInfo.match_count;
        BattleChart.MatchCount = bcnum;
        BattleChart.Create();
        // 本数終了
        for ( int i = 0; i < lumpSumPromotionMatchCount ; i++ )
        {
            BattleChart.SetMatch(i, PlayerStaticData.UserPromotionIsWin(i) ? BattleChartUI.eRESULT.WIN : BattleChartUI.eRESULT.LOSE);
        }
        // いま何勝何敗
        BattleChart.SetCurrent(lumpSumPromotionMatchCount);

        // ランクアイコン
        RankIcon.mainTexture = null;
        var format = PlayerStaticData.UserRankCurrentFormat().ToString("00");
        RankIcon.mainTexture = (Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(format, ResourcesManager.AssetLoadPathType.RankIcon_L)) as Texture);
    }
}
