/*
 * Chooses the battle log text for an attached shield by the gain type read from the skill's option
 * values.
 */
using Wizard;

public class BattleLogTextBuilderAttachShield : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		switch (attachedSkill.OptionValue.GetShieldSkillGainType(SkillFilterCreator.ContentKeyword.type))
		{
		case Wizard.Battle.UI.SkillGainType.ShieldAll:
			return SystemText.Get("BattleLog_0015");
		case Wizard.Battle.UI.SkillGainType.ShieldSkill:
			return SystemText.Get("BattleLog_0016");
		// Gain types other than ShieldAll and ShieldSkill produce an empty string.
		default:
			return string.Empty;
		}

	}

}
