/*
 * Target filter that gathers the left cards the game recorded for each given player into one list,
 * in player order. The checker option is not used, and no players give an empty list.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// ゲームが記録している消滅カード対象のフィルター
/// </summary>
public class SkillTargetGameLeftCardsFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        foreach (var info in battlePlayerInfos)
        {
            cards.AddRange(info.SkillInfoGameLeftCards);
        }

        return cards;
    }
}
