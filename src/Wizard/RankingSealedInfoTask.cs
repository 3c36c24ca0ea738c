/*
 * Fetches the sealed ranking for one period, with the period ID fixed at construction. Parse
 * stores a MonthlyRanking in Data.RankingSealedInfo, or null when the base result is not 1 or the
 * data node is null.
 */
using Wizard.Scripts.Network.Data.TaskData.Ranking;

namespace Wizard
{
    public class RankingSealedInfoTask : BaseTask
    {
        public RankingSealedInfoTask(int periodId)
        {
            type = ApiType.Type.RankingSealedInfo;
            Params = new Param(periodId);
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            var json = ResponseData["data"];
            Data.RankingSealedInfo = (result == 1 && json != null) ? new MonthlyRanking(json) : null;
            return result;
        }

        private class Param : BaseParam
        {
            public int period_id;

            public Param(int periodId)
            {
                period_id = periodId;
            }
        }
    }
}
