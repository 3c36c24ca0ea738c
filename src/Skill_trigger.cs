using Wizard.Battle.View.Vfx;

/// <summary>
/// Marks the card as triggered, for the trigger condition.
/// </summary>
public class Skill_trigger : SkillAbilityBase
{
	public Skill_trigger(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveTrigger();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveTrigger();
	}
}
