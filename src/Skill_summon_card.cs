using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Puts the target cards (from the deck, the hand or the cemetery) into play on their owners'
/// side; a card that finds no room goes to the cemetery.
/// </summary>
public class Skill_summon_card : SkillBaseSummon
{
	public Skill_summon_card(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	/// <summary>
	/// Whether the card summons itself from the deck.
	/// </summary>
	public bool IsDeckSelfSummon
	{
		get { return ApplyingTargetFilter is SkillTargetDeckSelfFilter; }
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		Summon(parameter.targetCards.Where(c => !c.IsInplay && !c.IsClass), parameter.skillProcessor, false);
		return vfx;
	}
}
