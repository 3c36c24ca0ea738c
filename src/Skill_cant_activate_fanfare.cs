using Wizard.Battle.View.Vfx;

/// <summary>
/// Given to a class: the skills of playing the cards of its side do not run.
/// </summary>
public class Skill_cant_activate_fanfare : SkillAbilityBase
{
	public Skill_cant_activate_fanfare(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.CantActivateFanfare; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveCantActivateFanfare();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveCantActivateFanfare();
	}
}
