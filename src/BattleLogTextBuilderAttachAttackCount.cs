/*
 * Logs an attached attack-count skill by reading the attack count it sets and putting that number
 * into a localized template.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachAttackCount : BattleLogTextBuilderAttachSkill
{
public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
{
    int count = (attachedSkill as Skill_attack_count).GetSetAttackCount();
    return SystemText.Get("BattleLog_0018", count.ToString());
}
}
