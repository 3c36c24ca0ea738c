using Wizard.Battle.View.Vfx;

/// <summary>
/// Given to a class: when skills draw the token card_id for its side, it gets multiply_count of
/// them (2 without the option).
/// </summary>
public class Skill_token_draw_modifier : SkillAbilityBase
{
	private TokenDrawModifier _modifier;

	public Skill_token_draw_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public TokenDrawModifier CreateTokenDrawModifier()
	{
		return new TokenDrawModifier(OptionValue.GetInt(SkillFilterCreator.ContentKeyword.card_id, 0), OptionValue.GetInt(SkillFilterCreator.ContentKeyword.multiply_count, 2));
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		_modifier = _modifier ?? CreateTokenDrawModifier();
		card.SkillApplyInformation.GiveTokenDrawModifier(_modifier);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveTokenDrawModifier(_modifier);
		return NullVfx.GetInstance();
	}
}
