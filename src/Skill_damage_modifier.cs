using Wizard.Battle.View.Vfx;

/// <summary>
/// Given to a class: the damage its side deals with skills grows by the add_damage option.
/// </summary>
public class Skill_damage_modifier : SkillAbilityBase
{
	private int _addDamage;

	public Skill_damage_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.AddDamage; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		_addDamage = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_damage, 0);
		card.SkillApplyInformation.GiveAddDamage(_addDamage);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveAddDamage(_addDamage);
		return NullVfx.GetInstance();
	}
}
