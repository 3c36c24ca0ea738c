using Wizard.Battle.View.Vfx;

/// <summary>
/// The unit may attack a number of times in a turn (the count option, 2 without it).
/// </summary>
public class Skill_attack_count : SkillAbilityBase
{
	public Skill_attack_count(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	/// <summary>
	/// The number of attacks in a turn the skill sets.
	/// </summary>
	public int GetSetAttackCount()
	{
		return OptionValue.GetInt(SkillFilterCreator.ContentKeyword.count, 2);
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.AttackCount; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		card.AddAttackableCount(GetSetAttackCount() - 1);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.AddAttackableCount(-(GetSetAttackCount() - 1));
		return NullVfx.GetInstance();
	}
}
