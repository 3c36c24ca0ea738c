/*
 * Describes an attached draw skill. A random selection filter with a variable count is handled
 * first, and its wording depends on whether the count subtracts the hand size. Otherwise, any card
 * filter other than the null and all-card filters means named cards are drawn. With none of those
 * filters, a direct draw of a count is shown.
 */
using System.Linq;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachDraw : BattleLogTextBuilderAttachSkill
{
    private const string DIFF_BY_HAND_COUNT = "-{me.hand.count}";

    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        string _timing = _GetSkillTiming(attachedSkill, isBuffText);
        SkillRandomSelectFilter filter = null;
        if (attachedSkill.ApplySelectFilter != null && attachedSkill.ApplySelectFilter is SkillRandomSelectFilter)
        {
            filter = attachedSkill.ApplySelectFilter as SkillRandomSelectFilter;
        }

        // デッキ破壊などランダムにカードを引く系
        if (filter != null && filter.IsContainVariableValue())
        {
            // When the context subtracts the hand count, that term is removed and the rest is
            // shown; for example, "7-{me.hand.count}" becomes "7".
            string ctxt = filter.Context;

            if (ctxt.Contains(DIFF_BY_HAND_COUNT))
            {
                string condition = _GetSkillCondition(attachedSkill, isBuffText);
                ctxt = ctxt.Replace(DIFF_BY_HAND_COUNT, "");
                return SystemText.Get("BattleLog_0185", _timing, condition, ctxt);
            }
            else
            {
                // Any other variable count gets a line with only the timing text.
                return SystemText.Get("BattleLog_0136", _timing);
            }
        }
        // This count is computed on every non-random path but is used only by the direct-draw
        // wording.
        string _count  = _GetSkillTargetCount(attachedSkill);
        // カードを引けない場合と直ドローの場合
        if (1 <= attachedSkill.ApplyCardFilterList.Where(f => f.GetType() != typeof(SkillNullFilter) && f.GetType() != typeof(SkillAllCardFilter)).Count())
        {
            // 引けない場合
            string target = _GetSpecificCard(attachedSkill, isBuffText, true);
            return SystemText.Get("BattleLog_0061", _timing, target);
        }
        else
        {
            // 直ドローの場合
            string _condition = _GetSkillCondition(attachedSkill, isBuffText);
            return SystemText.Get("BattleLog_0110", _condition, _timing, _count);
        }
    }
}
