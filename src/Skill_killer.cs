/*
 * Gives a card killer and takes it away, passing both steps to its skill-applied information, and
 * shows it as the Killer gain type.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Killer: a unit this one fights is destroyed.
/// </summary>
public class Skill_killer : SkillAbilityBase
{
	public Skill_killer(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Killer; }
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
