/*
 * Target filter that keeps, for each given player in order, the option's reanimated cards on that
 * player's side.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// リアニメイト対象カードの中で、自分のカード
/// </summary>
public class SkillTargetReanimatedCardFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();
        
        // With no reanimated cards recorded there are no targets, so a null list gives an empty
        // result.
        if (option.ReanimatedCards == null)
        {
            return cards;
        }

        foreach (var info in battlePlayerInfos)
        {
            // If only one player's info is passed, the other side's reanimated cards are dropped.
            cards.AddRange(option.ReanimatedCards.Where(c => c.IsPlayer == info.IsPlayer));
        }

        return cards;
    }
}
