/*
 * Target filter that returns the option's left cards, keeping for each given player the cards on
 * that player's side, in player order.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// 消滅時のレフトカード指定
/// </summary>
public class SkillTargetLeftCardsFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        // With no left-card list there is nothing to match, so the result is empty.
        if(option.LeftCards == null)
        {
            return cards;
        }

        foreach (var info in battlePlayerInfos)
        {
            // If only one player's info is passed, the other side's left cards are dropped.
            cards.AddRange(option.LeftCards.Where(c => c.IsPlayer == info.IsPlayer));
        }

        return cards;
    }
}
