/*
 * Target filter that asks the owner card's skill-apply information for its burial-rite load target
 * list and returns that list as it is. It ignores the player infos and the checker option; the
 * owner card is fixed at construction.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// 葬の儀ロード対象フィルター
/// </summary>
public class SkillTargetLoadBurialRiteTargetFilter : ISkillTargetFilter
{
    /// <summary>
    /// フィルタ対象カード
    /// </summary>
    private IReadOnlyBattleCardInfo _ownerCard;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillTargetLoadBurialRiteTargetFilter(IReadOnlyBattleCardInfo ownerCard)
    {
        _ownerCard = ownerCard;
    }

    /// <summary>
    /// フィルタサービス
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        return _ownerCard.SkillApplyInformation.LoadBurialRiteTargetList();
    }
}
