/*
 * Logs an attached heal skill by filling condition, timing, target and healing amount, each taken
 * from a shared base helper, into one template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachHeal : BattleLogTextBuilderAttachSkill
{
public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
{
    string _condition = _GetSkillCondition(attachedSkill, isBuffText);

    string _timing = _GetSkillTiming(attachedSkill, isBuffText);
    string _target = _GetSkillTarget(attachedSkill, isBuffText);
    string _healing = _GetSkillOptionHealing(attachedSkill);
    return SystemText.Get("BattleLog_0116", _condition, _timing, _target, _healing);
}
}
