using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit deals damage equal to its life instead of its attack.
/// </summary>
public class Skill_attack_by_life : SkillAbilityBase
{
	public Skill_attack_by_life(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.AttackByLife; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveAttackByLife();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveAttackByLife();
	}
}
