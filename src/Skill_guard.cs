using Wizard.Battle.View.Vfx;

/// <summary>
/// Guard: the opposing units must attack a guarding unit first.
/// </summary>
public class Skill_guard : SkillAbilityBase
{
	public Skill_guard(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Guard; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveGuard();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveGuard();
	}
}
