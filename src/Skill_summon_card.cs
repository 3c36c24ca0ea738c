using Wizard.Battle.View.Vfx;

/// <summary>
/// Puts the target cards (from the deck, the hand or the cemetery) into play on their owners'
/// side, while there is room.
/// </summary>
public class Skill_summon_card : SkillBase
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
		foreach (BattleCardBase card in parameter.targetCards)
		{
			var player = card.SelfBattlePlayer;
			if (card.IsInplay || player.IsInPlayFull)
			{
				continue;
			}
			player.RemoveFromPlaces(card);
			player.AddInPlay(card, true, parameter.skillProcessor);
		}
		return vfx;
	}
}
