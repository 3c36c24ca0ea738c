using Wizard.Battle.View.Vfx;

/// <summary>
/// Killer: a unit this one fights is destroyed.
/// </summary>
public class Skill_killer : SkillAbilityBase
{
	public Skill_killer(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveKiller();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveKiller();
	}
}
