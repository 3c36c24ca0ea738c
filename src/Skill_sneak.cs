using Wizard.Battle.View.Vfx;

/// <summary>
/// Sneak: the unit cannot be attacked or targeted until it attacks.
/// </summary>
public class Skill_sneak : SkillAbilityBase
{
	public Skill_sneak(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Sneak; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveSneak();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveSneak();
	}
}
