/*
 * Target filter that narrows the option's buffing cards to those on the side of one of the given
 * players, grouped player by player in input order.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// バフが適用されたカードから対象を絞り込む
/// </summary>
public class SkillTargetBuffingCardsFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        // With no buffing cards recorded there are no targets, so a null list gives an empty
        // result.
        if (option.BuffingCards == null)
        {
            return cards;
        }

        foreach (var info in battlePlayerInfos)
        {
            // If only one player's info is passed, the other side's buffing cards are dropped.
            cards.AddRange(option.BuffingCards.Where(c => c.IsPlayer == info.IsPlayer));
        }

        return cards;
    }
}
