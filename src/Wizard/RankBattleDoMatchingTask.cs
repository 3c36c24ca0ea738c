/*
 * Rank battle matching request for rotation or unlimited. On success it stores the matching data,
 * then either records a discovered winner reward or clears any saved reward.
 */
using Wizard;

using LitJson;

namespace Wizard
{
    public class RankBattleDoMatchingTask : DoMatchingBase
    {
        private const string DATA = "data";
        private const string DISCOVERED_REWAED = "discovered_reward";
        private const string GRADE_ID = "grade_id";
        private const string REWARD_MESSAGE = "reward_message";

        /// <summary>
        /// コンストラクタ（POST送信用）
        /// </summary>
        public RankBattleDoMatchingTask()
        {
            type = Wizard.Data.CurrentFormat == Format.Rotation ?
                ApiType.Type.DO_MATCHING_RANK_ROTATION : ApiType.Type.DO_MATCHING_RANK_UNLIMITED;
        }

        protected override int Parse()
        {
            int eResult = base.Parse();

            if (eResult != SUCCESS)
                return eResult;

            SettingDoMatchingData();

            // There are three cases. If discovered_reward has grade_id, the reward info is set. If
            // it is present without grade_id, nothing changes. If it is absent, both the saved
            // prefs and the in-memory reward are cleared.
            if (ResponseData[DATA].Keys.Contains(DISCOVERED_REWAED))
            {
                if (ResponseData[DATA][DISCOVERED_REWAED].Keys.Contains(GRADE_ID))
                {
                    var gradeId = ResponseData[DATA][DISCOVERED_REWAED][GRADE_ID];
                    // Once grade_id is present, reward_message must be there as well.
                    var rewardMessage = ResponseData[DATA][DISCOVERED_REWAED][REWARD_MESSAGE];

                    Wizard.Data.DoMatchingDetail.data.SetWinnerRewardInfo(gradeId.ToInt(), rewardMessage.ToString());
                }
            }
            else
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE, 0);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_STRING, "");
                Wizard.Data.DoMatchingDetail.data.ClearWinnerRewardInfo();
            }

            return (eResult);
        }
    }
}
