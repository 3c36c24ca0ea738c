/*
 * Fills one past-season row from a MyMasterRanking. It sets the season name, the term in local
 * time, the score, and the rank, showing "- " when the rank is 0 or below. The calculated flag
 * switches between the before and after roots. A positive _masterRankId shows the rank icon and
 * name, and any other value shows the no-rank root.
 */
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Ranking;


namespace Wizard.UI.Profile
{
    public class PastMasterRankingItem : MonoBehaviour
    {
        [SerializeField] UILabel _seasonNameLabel;
        [SerializeField] UILabel _seasonTermLabel;
        [SerializeField] UILabel _masterPointValueLabel;
        [SerializeField] UILabel _masterRankingLabel;
        [SerializeField] UITexture _rankIconTexture;
        [SerializeField] UILabel _rankNameLabel;

        [SerializeField] GameObject _beforeCalculationRoot;
        [SerializeField] GameObject _afterCalculationRoot;
        [SerializeField] GameObject _masterRankRoot;
        [SerializeField] GameObject _noRankRoot;

        const string NOT_RANKED_TEXT = "- ";

        public void Setup(MyMasterRanking ranking)
        {
            _seasonNameLabel.text = Data.Master.GetMasterRankingSeasonText(ranking.periodNum);

            _seasonTermLabel.text = ConvertTime.ToLocal(ranking.beginTime, ranking.endTime, ConvertTime.FORMAT.TIME_DATE_LONG);

            _masterPointValueLabel.text = ranking.score.ToString();

            _masterRankingLabel.text = ranking.rank > 0 ? ranking.rank.ToString() : NOT_RANKED_TEXT;

            // A season that is not yet calculated shows the before-calculation root instead of the
            // result.
            bool isShowCalc = !ranking.isCalculated;
            _beforeCalculationRoot.SetActive(isShowCalc);
            _afterCalculationRoot.SetActive(!isShowCalc);

            // マスターランクIDが0以下ならマスターランク未取得で、本データから表示切り分けも可能。
            bool isEntryMaster = 0 < ranking._masterRankId;
            _masterRankRoot.SetActive(isEntryMaster);
            _noRankRoot.SetActive(!isEntryMaster);

            if(isEntryMaster)
            {
                var resMgr = Cute.Toolbox.ResourcesManager;
                // The icon is named by the rank id in two-digit form, so 7 becomes "07", and it is
                // loaded synchronously. The rank name key comes from the RankInfoList entry with
                // the same RankId.
                string assetName = resMgr.GetAssetTypePath(ranking._masterRankId.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true);

                _rankIconTexture.mainTexture = resMgr.LoadObject<Texture>(assetName, true, false);

                var rankNameId = Data.Load.data.RankInfoList.Find(x => x.RankId == ranking._masterRankId).rank_name;

                _rankNameLabel.text = Data.SystemText.Get(rankNameId);
            }
        }
    }
}
