/*
 * Fills one format's rank panel from PlayerStaticData: rank icon, current points, progress gauge
 * and the points needed for the next rank. Master ranks show master points instead of battle
 * points, the gauge is hidden at grand master, and the next-rank row is hidden at max rank. The
 * next-rank requirement is read once and serves both the gauge and the label.
 */
using Asset;
using Cute;
using UnityEngine;

namespace Wizard.UI.Profile
{
    public class FormatMenu : MonoBehaviour
    {
        [SerializeField]
        private UITexture _rankIconTexture = null;

        [SerializeField]
        private UILabel _pointNameLabel = null;

        [SerializeField]
        private UILabel _pointValueLabel = null;

        [SerializeField]
        private GameObject _nextRootObj = null;

        [SerializeField]
        private UILabel _pointNextValueLabel = null;

        [SerializeField]
        private GameObject _gaugeRootObj = null;

        [SerializeField]
        private UIGauge _gauge = null;

        public void Init(Format format)
        {
            // Init Texture.
            string assetPath = Toolbox.ResourcesManager.GetAssetTypePath(
                PlayerStaticData.UserRank(format).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true);
            // The icon path is built from the format's rank number padded to two digits, e.g. rank
            // 5 gives "05".
            _rankIconTexture.mainTexture = Toolbox.ResourcesManager.LoadObject(assetPath, true, false) as Texture;

            // Get Rank need exp.
            int nextRankExp = PlayerStaticData.UserNextRankExp(format);

            // Init Label.
            if (PlayerStaticData.IsMasterRank(format))
            {
                _pointNameLabel.text = Data.SystemText.Get("Profile_0020");
                _pointValueLabel.text = PlayerStaticData.UserMasterPoint(format).ToString();
            }
            else
            {
                _pointNameLabel.text = Data.SystemText.Get("Profile_0010");
                _pointValueLabel.text = PlayerStaticData.UserBattlePoint(format).ToString();
            }

            // Init Gauge.
            if (PlayerStaticData.IsGrandMasterRank(format))
            {
                _gaugeRootObj.SetActive(false);
            }
            else
            {
                _gaugeRootObj.SetActive(true);
                int userExpEachRank = PlayerStaticData.UserBattlePointEachRank(format);
                // The gauge shows progress within the current rank as points earned over earned
                // plus still needed, e.g. 300 earned and 700 to go fills it to 0.3.
                _gauge.Value = (float)userExpEachRank / (userExpEachRank + nextRankExp);
            }

            // Init Navigation.
            if (PlayerStaticData.IsMaxRank(format))
            {
                // The gauge and the next-rank row are decided separately by IsGrandMasterRank and
                // IsMaxRank, so either can be hidden without the other.
                _nextRootObj.SetActive(false);
            }
            else
            {
                _nextRootObj.SetActive(true);
                _pointNextValueLabel.text = nextRankExp.ToString();
            }
        }
    }
}
