/*
 * Gives a card an evolve ban and takes it away, passing both steps straight to the card's
 * skill-applied information.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit cannot evolve.
/// </summary>
public class Skill_cant_evolution : SkillAbilityBase
{
	public Skill_cant_evolution(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveCantEvolution();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveCantEvolution();
	}
}
