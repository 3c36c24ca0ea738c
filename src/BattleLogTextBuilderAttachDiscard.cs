/*
 * Logs an attached discard skill from its condition, timing and specific-card text. A random
 * phrase, under its own text key, is added only when cards are picked at random.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachDiscard : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string _condition = _GetSkillCondition(attachedSkill, isBuffText);
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);

		string random = attachedSkill.ApplySelectFilter is SkillRandomSelectFilter ? SystemText.Get("BattleLog_0224") : string.Empty;
		return SystemText.Get("BattleLog_0094", _condition, _timing, _GetSpecificCard(attachedSkill, isBuffText, true), random);
	}
}
