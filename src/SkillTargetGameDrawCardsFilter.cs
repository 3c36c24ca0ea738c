/*
 * Target filter that gathers the draw cards the game recorded for each given player into one list,
 * in player order. The checker option is not used, and no players give an empty list.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// ゲームが記録しているドローカード対象のフィルター
/// </summary>
public class SkillTargetGameDrawCardsFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        foreach (var info in battlePlayerInfos)
        {
            cards.AddRange(info.SkillInfoGameDrawCards);
        }

        return cards;
    }
}
