/*
 * Shields a card from the kind of damage named by the type option, which defaults to the text of
 * all. Give and Deprive pass the same text, so the shield removed matches the one given, and
 * neither shows an effect.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// The card takes no damage of a kind: "type=all", "skill", "spell" or "attack".
/// </summary>
public class Skill_shield : SkillAbilityBase
{
	public Skill_shield(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	private string Type
	{
		get { return OptionValue.GetString(SkillFilterCreator.ContentKeyword.type, SkillFilterCreator.ContentKeyword.all.ToStringCustom()); }
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		// The gain type shown is worked out from the same type option.
		get { return OptionValue.GetShieldSkillGainType(SkillFilterCreator.ContentKeyword.type); }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		card.SkillApplyInformation.GiveShield(Type);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveShield(Type);
		return NullVfx.GetInstance();
	}
}
