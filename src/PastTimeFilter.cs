/*
 * Time filter that always returns the past player-info pair and ignores the current one, so
 * conditions are judged against the earlier recorded state.
 */
using Wizard;
using Wizard.Battle;

/// <summary>
/// ターン時間のフィルター：過去を基準にして判定する
/// </summary>
public class PastTimeFilter : ISkillTimeFilter
{
    /// <summary>
    /// フィルタリング
    /// </summary>
    public BattlePlayerReadOnlyInfoPair Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair)
    {
        return pastPlayerInfoPair;
    }
}
