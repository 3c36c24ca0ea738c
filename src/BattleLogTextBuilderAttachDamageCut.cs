/*
 * Describes an attached damage-cut skill. The life lower limit is tested before damage clipping,
 * so a skill with both shows only the limit wording. With neither, the plain damage-cut value is
 * shown.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachDamageCut : BattleLogTextBuilderAttachSkill
{
    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        Skill_damage_cut damageCut = attachedSkill as Skill_damage_cut;
        int limit = _GetSkillOptionLifeLowerLimit(damageCut);
        int clip = _GetSkillOptionDamageClipping(damageCut);

        if (limit > 0)
        {
            // ライフが指定値以下につけなくなる場合
            string target = _GetSkillTarget(attachedSkill, isBuffText);
            // The template gets the value just below the limit and then the limit itself; for
            // example, a limit of 3 passes "2" and "3".
            return SystemText.Get("BattleLog_0146", target, (limit - 1).ToString(), limit.ToString());
        }
        else if (clip != int.MaxValue)
        {
            // ダメージがオプションの値以下に軽減される場合
            string condition = _GetSkillCondition(damageCut, isBuffText);
            return SystemText.Get("BattleLog_0045", (clip + 1).ToString(), clip.ToString(), condition);
        }
        else
        {
            string _damageCut  = _GetSkillOptionDamageCut(attachedSkill);
            return SystemText.Get("BattleLog_0109", _damageCut);
        }
    }
}
