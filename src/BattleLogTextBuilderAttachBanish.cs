/*
 * Builds the log line for an attached banish skill by filling the shared timing and target helper
 * texts into one template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachBanish : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);
		string _target = _GetSkillTarget(attachedSkill, isBuffText);
		return SystemText.Get("BattleLog_0081", _timing, _target);
	}
}
