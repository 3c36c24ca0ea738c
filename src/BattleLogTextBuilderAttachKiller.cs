/*
 * Returns one fixed localized log line for an attached killer skill and ignores every argument.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachKiller : BattleLogTextBuilderAttachSkill
{
public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
{
    return SystemText.Get("BattleLog_0009");
}
}
