/*
 * Logs an attached quick skill: one that targets its own card returns a fixed line, and any other
 * fills its timing text into a second template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachQuick : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		if (attachedSkill.ApplyingTargetFilter is SkillTargetSelfFilter)
		{
			return SystemText.Get("BattleLog_0011");
		}
		else
		{
			string _timing = _GetSkillTiming(attachedSkill, isBuffText);
			return SystemText.Get("BattleLog_0195", _timing);
		}
	}
}
