/*
 * Describes an attached summon-card skill. Cost-based non-duplicating random selection gets a line
 * with only the timing text; any other selection shows timing, target and target count.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachSummonCard : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
        string _timing = _GetSkillTiming(attachedSkill, isBuffText);

        // This is checked before target and count are built, so those helpers are never called for
        // this selection filter.
        if (attachedSkill.ApplySelectFilter is SkillCostNoDuplicationRandomSelectFilter)
        {
            return SystemText.Get("BattleLog_0148", _timing);
        }

        string _target = _GetSkillTarget(attachedSkill, isBuffText);
        string _count  = _GetSkillTargetCount(attachedSkill);
        return SystemText.Get("BattleLog_0099", _timing, _target, _count);
	}
}
