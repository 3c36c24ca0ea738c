/*
 * Lets a card attack past guarding units by giving and taking away the ability through its
 * skill-applied information, and shows it as the IgnoreGuard gain type.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit attacks past guarding units.
/// </summary>
public class Skill_ignore_guard : SkillAbilityBase
{
	public Skill_ignore_guard(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.IgnoreGuard; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveIgnoreGuard();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveIgnoreGuard();
	}
}
