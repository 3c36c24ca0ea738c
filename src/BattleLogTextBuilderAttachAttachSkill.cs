/*
 * Describes a skill that attaches another skill. The inner skill is built from the outer skill's
 * skill option through a skill creator that the owner card makes for its own and opposing players.
 * That inner skill's own attach text is then nested in a template after the outer skill's timing
 * text.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachAttachSkill : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
        SkillParameter prm = attachedSkill.SkillPrm;

        SkillCreator.SkillBuildInfo buildInfo = Skill_attach_skill.CreateAttachSkillBuildInfo(attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.skill, null), prm);
        var skillCreator = prm.ownerCard.CreateSkillCreator(prm.ownerCard.SelfBattlePlayer, prm.ownerCard.OpponentBattlePlayer, prm.resourceMgr);

        SkillBase _skill = skillCreator.Create(buildInfo, null, false);
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);
        return SystemText.Get("BattleLog_0100", _timing, BattleLogUtility.BuildAttachSkillText(_skill, isBuffText, true, true));
    }
}
