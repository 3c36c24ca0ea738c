/*
 * Logs an attached deck-update skill by filling its timing and a count text into one template. The
 * count helper is protected static, so derived builders can reuse it.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;
using System.Collections.Generic;
using System.Linq;

public class BattleLogTextBuilderAttachUpdateDeck : BattleLogTextBuilderAttachSkill
{
    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        var _timing = _GetSkillTiming(attachedSkill, isBuffText);
        var _ids = _GetSkillUpdateIdCounts(attachedSkill);
        return SystemText.Get("BattleLog_0132", _timing, _ids);
    }

    /// <summary>
    /// Picks the count text in this order: the token option parsed from token_draw unless it is -1,
    /// then the number of parsed ids (for example, three ids give "3"). Without token_draw it uses
    /// the select filter's count, and with neither it returns "0".
    /// </summary>
    protected static string _GetSkillUpdateIdCounts(SkillBase skill)
    {
        string tokenDraw = skill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.token_draw, "_OPT_NULL_");
        if ("_OPT_NULL_" != tokenDraw)
        {
            IEnumerable<int> ids = SkillOptionValue.ParseOptionTokenID(tokenDraw);
            int option = SkillOptionValue.ParseTokenOption(tokenDraw);
            if (option != -1)
            {
                return option.ToString();
            }
            return ids.Count().ToString();
        }
        else if (skill.ApplySelectFilter != null)
        {
            return skill.ApplySelectFilter.CalcCount(skill.OptionValue).ToString();
        }

        return "0";
    }
}
