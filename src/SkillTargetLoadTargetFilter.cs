/*
 * Target filter that asks the owner card's skill-apply information for its load target list and
 * returns that list as it is. It ignores the player infos and the checker option; the owner card
 * is fixed at construction.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// ロード対象フィルター
/// </summary>
public class SkillTargetLoadTargetFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタ対象カード
    /// </summary>
    private IReadOnlyBattleCardInfo _ownerCard;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillTargetLoadTargetFilter(IReadOnlyBattleCardInfo ownerCard)
    {
        _ownerCard = ownerCard;
    }

    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        return _ownerCard.SkillApplyInformation.LoadTargetList();
    }
}
