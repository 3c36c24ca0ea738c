/*
 * Time filter that ignores the past snapshot and always returns the current player-info pair
 * unchanged, so conditions are judged on present state.
 */
using Wizard;
using Wizard.Battle;

/// <summary>
/// ターン時間のフィルター：（現状確認）
/// </summary>
public class NowTimeFilter : ISkillTimeFilter
{
    /// <summary>
    /// フィルタリング
    /// </summary>
    public BattlePlayerReadOnlyInfoPair Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair)
    {
        return playerInfoPair;
    }
}
