/*
 * Gives a card an attack ban or takes it away, and the type option picks a ban on attacking units
 * only, classes only or anything. Give and Deprive read the option the same way, so each removal
 * matches what was given.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit cannot attack: at all, or only units ("type=unit") or only classes ("type=class").
/// </summary>
public class Skill_cant_attack : SkillAbilityBase
{
	public Skill_cant_attack(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	private string Type
	{
		// With no type option the text of all is used; that value, and any other besides unit or
		// class, falls to the full ban in the switch.
		get { return OptionValue.GetString(SkillFilterCreator.ContentKeyword.type, SkillFilterCreator.ContentKeyword.all.ToStringCustom()); }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		switch (SkillFilterCreator.Str2ContentKeyword(Type))
		{
		case SkillFilterCreator.ContentKeyword.unit:
			return card.SkillApplyInformation.GiveCantAttackUnit();
		case SkillFilterCreator.ContentKeyword.@class:
			return card.SkillApplyInformation.GiveCantAttackClass();
		default:
			return card.SkillApplyInformation.GiveCantAttack();
		}
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		switch (SkillFilterCreator.Str2ContentKeyword(Type))
		{
		case SkillFilterCreator.ContentKeyword.unit:
			return card.SkillApplyInformation.DepriveCantAttackUnit();
		case SkillFilterCreator.ContentKeyword.@class:
			return card.SkillApplyInformation.DepriveCantAttackClass();
		default:
			return card.SkillApplyInformation.DepriveCantAttack();
		}
	}
}
