using Wizard.Battle.View.Vfx;

/// <summary>
/// Drain: the damage this unit deals heals its class.
/// </summary>
public class Skill_drain : SkillAbilityBase
{
	public Skill_drain(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Drain; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveDrain();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveDrain();
	}
}
