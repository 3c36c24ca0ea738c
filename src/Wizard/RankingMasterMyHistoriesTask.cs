/*
 * Fetches the player's master point histories and parses the one response twice, storing the
 * Rotation view at index 0 and the Unlimited view at index 1.
 */
using Wizard.Scripts.Network.Data.TaskData.Ranking;

namespace Wizard
{
    public class RankingMasterMyHistoriesTask : BaseTask
    {
        public RankingMasterMyHistoriesTask()
        {
            type = ApiType.Type.RankingMasterMyHistories;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            var json = ResponseData["data"];
            // Both slots become null when the base result is not 1 or the data node is null.
            var isSucceeded = (result == 1 && json != null);
            Data.RankingMasterMyHistories[0] = isSucceeded ? new MyMasterPointHistories(json, Format.Rotation) : null;
            Data.RankingMasterMyHistories[1] = isSucceeded ? new MyMasterPointHistories(json, Format.Unlimited) : null;
            return result;
        }
    }
}
