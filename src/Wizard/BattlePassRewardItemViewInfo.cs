/*
 * Holds the per-cell display data that BattlePassUnitData builds for each level and
 * BattlePassRewardItem reads in Initialize. BattlePassReward is null for levels that have no
 * reward.
 */
namespace Wizard
{
    /// <summary>
    /// 　BPの報酬アイテムのViewInfo。
    /// </summary>
    public class BattlePassRewardItemViewInfo
    {
        /// <summary>
        /// BP報酬情報。
        /// </summary>
        public BattlePassReward BattlePassReward { get; set; }

        /// <summary>
        /// 　報酬アイテムのレベル。
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 　レベルラベル描画のguiflag。
        /// </summary>
        public bool IsVisibleLevel { get; set; }

        /// <summary>
        /// 　ライン画像描画のguiflag。
        /// </summary>
        public bool IsVisibleLine { get; set; }

        /// <summary>
        /// 　ロックオブジェクトのフラグ。
        /// </summary>
        public bool IsLock { get; set; }

        /// <summary>
        /// 　IsActiveフラグ。
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// All six flags are set only here; callers compute them per level when building a page.
        /// </summary>
        public BattlePassRewardItemViewInfo(BattlePassReward battlePassReward, int level, bool isVisibleLevel, bool isVisibleLine, bool isLock, bool isActive)
        {
            this.BattlePassReward = battlePassReward;
            this.Level = level;
            this.IsVisibleLevel = isVisibleLevel;
            this.IsVisibleLine = isVisibleLine;
            this.IsLock = isLock;
            this.IsActive = isActive;
        }
    }
}
