/*
 * Returns a fixed Japanese literal instead of a SystemText lookup, whatever the skill or flags.
 */
using Wizard.Battle.UI;

namespace Wizard
{
    /// <summary>
    /// バフ効果を全て失う
    /// </summary>
    public class BattleLogTextBuilderAttachLose : BattleLogTextBuilderAttachSkill
    {
		override public string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
		{
            return "効果を全て失う";
        }
    }
}
