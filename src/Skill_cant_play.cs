using System;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Given to a class: its side cannot play cards of a kind (card_type option: spell, unit, field;
/// every card without it).
/// </summary>
public class Skill_cant_play : SkillAbilityBase
{
	private Func<BattleCardBase, bool> _filter;

	public Skill_cant_play(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	private Func<BattleCardBase, bool> CreateFilter()
	{
		switch (SkillFilterCreator.Str2ContentKeyword(OptionValue.GetString(SkillFilterCreator.ContentKeyword.card_type, string.Empty)))
		{
		case SkillFilterCreator.ContentKeyword.spell:
			return SkillApplyInformation.CantPlaySpell;
		case SkillFilterCreator.ContentKeyword.unit:
			return c => c.IsUnit;
		case SkillFilterCreator.ContentKeyword.field:
			return c => c.IsField;
		default:
			return c => true;
		}
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		_filter = _filter ?? CreateFilter();
		card.SkillApplyInformation.GiveCantPlay(_filter);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveCantPlay(_filter);
		return NullVfx.GetInstance();
	}
}
