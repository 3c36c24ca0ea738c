/*
 * Logs an attached spell-charge skill by filling its timing and condition text into one template.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachSpellCharge : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string timing = _GetSkillTiming(attachedSkill, isBuffText);
		var condition = _GetSkillCondition(attachedSkill, isBuffText);
		return SystemText.Get("BattleLog_0186", timing, condition);
	}
}
