/*
 * Builds the log line for an attached destroy skill by filling the shared timing and target helper
 * texts into one template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachDestroy : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);
		string _target = _GetSkillTarget(attachedSkill, isBuffText);
		return SystemText.Get("BattleLog_0059", _timing, _target);
	}
}
