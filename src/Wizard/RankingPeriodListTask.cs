/*
 * Fetches the ranking period list and stores it in Data.RankingPeriodList. That value is set to
 * null when the base result is not 1 or the data node is null.
 */
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard
{
    public class RankingPeriodListTask : BaseTask
    {
        public RankingPeriodListTask()
        {
            type = ApiType.Type.RankingPeriodList;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            var json = ResponseData["data"];
            Data.RankingPeriodList = (result == 1 && json != null) ? new RankingPeriodList(json) : null;
            return result;
        }
    }
}
