/*
 * Lowers each hit a card takes by the cut_amount option, and Deprive removes the same amount
 * again; neither step shows an effect.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Each hit the card takes is lowered by the cut_amount option.
/// </summary>
public class Skill_damage_cut : SkillAbilityBase
{
	/// <summary>
	/// Kept from Give because Deprive reads no option; one field serves every card, so Deprive
	/// removes the amount of the last Give.
	/// </summary>
	private int _cutAmount;

	public Skill_damage_cut(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.DamageCut; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		// A missing option gives a cut of 0.
		_cutAmount = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.cut_amount, 0);
		card.SkillApplyInformation.GiveDamageCut(_cutAmount);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveDamageCut(_cutAmount);
		return NullVfx.GetInstance();
	}
}
