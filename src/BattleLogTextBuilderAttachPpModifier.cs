/*
 * Logs an attached PP modifier skill by filling its period (which depends on isNow), its timing
 * and the added PP value into one template.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachPpModifier : BattleLogTextBuilderAttachSkill
{
public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
{
    string period = _GetSkillPeriod(attachedSkill, isNow);
    string _timing = _GetSkillTiming(attachedSkill, isBuffText);
    string _value = _GetSkillOptionAddPp(attachedSkill);
    return SystemText.Get("BattleLog_0125", period, _timing, _value);
}
}
