/*
 * Logs an attached skill that modifies held EP by filling timing, condition, target and the added
 * EP value into one template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachPossesEpModifier : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);
		string _condition = _GetSkillCondition(attachedSkill, isBuffText);
		string _target = _GetSkillTarget(attachedSkill, isBuffText);
		string _value = _GetSkillOptionAddEp(attachedSkill);
		return SystemText.Get("BattleLog_0153", _timing, _condition, _target, _value);
	}
}
