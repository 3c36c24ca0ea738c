/*
 * Target filter that yields the card the owner card was transformed from, read from its
 * TransformBaseCard. The result holds that one card, or is empty when the owner has no transform
 * base. The player infos and the option are not consulted.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// 変身前のカードを抽出するフィルター
/// </summary>
public class SkillTargetBeforeTransformCardFilter : ISkillTargetFilter
{
    private readonly IReadOnlyBattleCardInfo _ownerCard;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillTargetBeforeTransformCardFilter(IReadOnlyBattleCardInfo ownerCard)
    {
        _ownerCard = ownerCard;
    }

    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();
        if (_ownerCard.TransformBaseCard != null)
        {
            cards.Add(_ownerCard.TransformBaseCard);
        }
        return cards;
    }
}
