/*
 * Target filter that collects the summon cards the game recorded for every given player, in player
 * order. It then drops the owner card when the owner is the card being played. When another card
 * is played, the owner stays in the result if it was summoned.
 */
using System.Collections.Generic;
using Wizard.Battle;
/// <summary>
/// このカード以外の召喚されたカード
/// </summary>
public class SkillTargetGameSummonCardsOtherFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタ対象カード
    /// </summary>
    private IReadOnlyBattleCardInfo _ownerCard;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillTargetGameSummonCardsOtherFilter(IReadOnlyBattleCardInfo ownerCard)
    {
        _ownerCard = ownerCard;
    }

    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        foreach (var p in battlePlayerInfos)
        {
            cards.AddRange(p.SkillInfoGameSummonCards);
        }

        if (option.PlayedCard == _ownerCard)
        {
            // 自身がプレイされたカードの場合は除く
            cards.Remove(_ownerCard);
        }

        return cards;
    }
}
