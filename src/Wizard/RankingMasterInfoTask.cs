/*
 * Fetches master ranking info for one period. Parse stores it in Data.RankingMasterInfo under the
 * format's index, or stores null when the base result is not 1 or the data node is null.
 */
using Wizard.Scripts.Network.Data.TaskData.Ranking;

namespace Wizard
{
    public class RankingMasterInfoTask : BaseTask
    {
        private Format _format = Format.Max;

        public RankingMasterInfoTask(Format format, int periodId)
        {
            _format = format;
            // Any format other than Rotation selects the Unlimited endpoint, yet the result is
            // still stored at that format's own index.
            type = format == Format.Rotation ? ApiType.Type.RankingMasterInfoRotation : ApiType.Type.RankingMasterInfoUnlimited;
            Params = new Param(periodId);
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            var isSucceeded = (result == 1 && ResponseData["data"] != null);
            Data.RankingMasterInfo[(int)_format] = isSucceeded ? new MonthlyRanking(ResponseData["data"]) : null;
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
