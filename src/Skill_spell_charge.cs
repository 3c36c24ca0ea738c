using Wizard.Battle.View.Vfx;

/// <summary>
/// Charges the target cards in the hand that can be charged, by the add option (1 without it).
/// </summary>
public class Skill_spell_charge : SkillBase
{
	/// <summary>
	/// From this many charges at once the effect shows the greater charge.
	/// </summary>
	public const int SPELL_CHARGE_SUMMARY_COUNT = 2;

	/// <summary>
	/// The charge the skill added to each card the last time it ran.
	/// </summary>
	public int AddCount { get; private set; }

	/// <summary>
	/// How much the last charge differed from the one before it.
	/// </summary>
	public int DiffAddCount { get; private set; }

	public Skill_spell_charge(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		int add = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 1);
		DiffAddCount = add - AddCount;
		AddCount = add;
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card.IsInHand && card.HasSpellCharge)
			{
				card.SpellChargeCount += add;
			}
		}
		return NullVfxWithLoading.GetInstance();
	}
}
