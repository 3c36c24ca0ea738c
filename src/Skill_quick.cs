using Wizard.Battle.View.Vfx;

/// <summary>
/// Quick: the unit may attack anything the turn it comes into play.
/// </summary>
public class Skill_quick : SkillAbilityBase
{
	public Skill_quick(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.Quick; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		return card.SkillApplyInformation.GiveQuick();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		return card.SkillApplyInformation.DepriveQuick();
	}
}
