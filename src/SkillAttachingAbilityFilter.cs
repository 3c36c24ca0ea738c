/*
 * Target filter that returns the cards an attaching ability targets, but only when the ability's
 * skill matches the keyword given at construction: guard needs a Skill_guard and rush needs a
 * Skill_rush. The player infos are ignored; the cards come from the checker option.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// アタッチしているスキル+keywordによるフィルタ
/// attach系で指定した対象のみを返す
/// </summary>
public class SkillAttachingAbilityFilter : ISkillTargetFilter
{
    SkillFilterCreator.ContentKeyword _keyword;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillAttachingAbilityFilter(SkillFilterCreator.ContentKeyword keyword)
    {
        _keyword = keyword;
    }

    /// <summary>
    /// フィルタサービス
    /// </summary>
    public virtual IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
    {
        var cards = new List<IReadOnlyBattleCardInfo>();

        // Any other keyword, or a skill of a different type, leaves the empty list, so nothing is
        // targeted.
        switch (_keyword)
        {
            case SkillFilterCreator.ContentKeyword.guard:
                // On a match, the ability's own TargetCards list is returned by reference rather
                // than copied into the new list.
                cards = option.AttachingAbility.Skill is Skill_guard ? option.AttachingAbility.TargetCards : cards;
                break;

            case SkillFilterCreator.ContentKeyword.rush:
                cards = option.AttachingAbility.Skill is Skill_rush ? option.AttachingAbility.TargetCards : cards;
                break;
        }

        return cards;
    }
}
