/*
 * Describes an attached cost-change skill with one of two templates. Target, cost value and
 * condition are computed first. A set option picks the shorter template; any other case adds
 * timing text and a random-selection phrase.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachCostChange : BattleLogTextBuilderAttachSkill
{
    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        string _target = _GetSkillTarget(attachedSkill, isBuffText);
        string _value  = _GetSkillOptionSetCost(attachedSkill);
        var _condition = _GetSkillCondition(attachedSkill, isBuffText);

        // int.MinValue is the absent marker, so any stored set value, zero included, picks the
        // set-cost wording.
        if (attachedSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.set, int.MinValue) != int.MinValue)
        {
            // コストセットの場合
            return SystemText.Get("BattleLog_0062", _condition, _target, _value);
        }
        // それ以外
        var _timing = _GetSkillTiming(attachedSkill, isBuffText);
        var random = attachedSkill.ApplySelectFilter is SkillRandomSelectFilter ? SystemText.Get("BattleLog_0151") : string.Empty;

        return SystemText.Get("BattleLog_0261", _timing, _condition, random, _target, _value);
    }
}
