using Wizard.Battle.View.Vfx;

/// <summary>
/// Given to a class: evolving costs its side more or fewer evolution points (the add option).
/// </summary>
public class Skill_consume_ep_modifier : SkillAbilityBase
{
	private int _change;

	public Skill_consume_ep_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override Wizard.Battle.UI.SkillGainType GainType
	{
		get { return Wizard.Battle.UI.SkillGainType.DontConsumeEp; }
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		_change = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 0);
		card.SkillApplyInformation.GiveConsumeEpModifier(_change);
		return NullVfx.GetInstance();
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		card.SkillApplyInformation.DepriveConsumeEpModifier(_change);
		return NullVfx.GetInstance();
	}
}
