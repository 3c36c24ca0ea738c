using Wizard.Battle.View.Vfx;

/// <summary>
/// Rush: the unit may attack units the turn it comes into play.
/// </summary>
public class Skill_rush : SkillAbilityBase
{
	public Skill_rush(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Rush; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveRush();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveRush();
	}
}
