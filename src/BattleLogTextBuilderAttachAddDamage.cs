/*
 * Formats an attached add-damage skill as one localized log line, putting the skill's added-damage
 * option value, with a plus sign in front, into the template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachAddDamage : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string _damage = _GetSkillOptionAddDamage(attachedSkill);
		return SystemText.Get("BattleLog_0122", "+" + _damage);
	}
}
