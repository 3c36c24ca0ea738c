/*
 * Fetches rank match ranking info for a period and class and picks the Rotation or Unlimited
 * endpoint from the format. Parse stores the resulting MonthlyRanking in
 * Data.RankingRankMatchClassInfo at the format's index, or null on failure.
 */
using Wizard.Scripts.Network.Data.TaskData.Ranking;

namespace Wizard
{
    public class RankingRankMatchClassInfoTask : BaseTask
    {
        private Format _format = Format.Max;

        public RankingRankMatchClassInfoTask(Format format, int periodId, int classId)
        {
            _format = format;
            type = format == Format.Rotation ? ApiType.Type.RankingRankMatchClassInfoRotation : ApiType.Type.RankingRankMatchClassInfoUnlimited;
            Params = new Param(periodId, classId);
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            // A null data node is treated as failure even when the base result is 1.
            var isSucceeded = (result == 1 && ResponseData["data"] != null);
            Data.RankingRankMatchClassInfo[(int)_format] = isSucceeded ? new MonthlyRanking(ResponseData["data"]) : null;
            return result;
        }

        public class Param : BaseParam
        {
            public int period_id;    // 使用期間ID
            public int class_id;    // クラスID {全体指定(100) } [optional]

            public Param(int periodId, int classId)
            {
                period_id = periodId;
                class_id = classId;
            }
        }
    }
}
