/*
 * Makes a card unable to be attacked and undoes it through its skill-applied information, and
 * shows it as the NotBeAttacked gain type.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit cannot be attacked.
/// </summary>
public class Skill_not_be_attacked : SkillAbilityBase
{
	public Skill_not_be_attacked(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.NotBeAttacked; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveNotBeAttacked();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveNotBeAttacked();
	}
}
