/*
 * Derives battle pass level limits and point costs from the loaded level table. That table is
 * keyed by level and stores the cumulative points needed for each level.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    /// <summary>
    /// 　バトルパスに関するUtilityclass。
    /// </summary>
    public class BattlePassUtility
    {
        #region プロパティ
        private static Dictionary<int, BattlePassLevelInfo> BattlePassLevelInfoList
        {
            get
            {
                return Data.Load.data.BattlePassLevelInfoList;
            }
        }

        /// <summary>
        /// BattlePassの最大Level。
        /// </summary>
        public static int BattlePassMaxLevel = BattlePassLevelInfoList.Keys.Max();

        /// <summary>
        /// レベルから次のレベルになるために必要なポイントを取得します。
        /// </summary>
        public static int NextLevelRequiredPoint(int level)
        {
            // At the top level there is no next level, so 0 is returned.
            if (BattlePassMaxLevel == level)
            {
                return 0;
            }

            // Required points are cumulative, so the step is a difference; for example, 250 at
            // level 4 minus 100 at level 3 gives 150. A level missing from the table throws
            // KeyNotFoundException.
            return (BattlePassLevelInfoList[level + 1].RequiredPoint - BattlePassLevelInfoList[level].RequiredPoint);
        }

        /// <summary>
        /// BattlePassの最大レベルを実現するためのポイント
        /// </summary>
        public static int BattlePassMaxPoint
        {
            get
            {
                return BattlePassLevelInfoList[BattlePassMaxLevel].RequiredPoint;
            }
        }
        #endregion
    }
}
