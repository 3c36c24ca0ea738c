using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Draws the targets (cards of the deck, picked at random by random_count) into their owners'
/// hands; with a full hand a drawn card goes to the cemetery. When the deck has fewer cards than
/// a plain draw asks for, drawing from the empty deck loses the battle.
/// </summary>
public class Skill_draw : SkillBase
{
	public Skill_draw(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int drewBefore = drewCards.Count;
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (!card.IsInDeck)
			{
				continue;
			}
			var player = card.SelfBattlePlayer;
			if (player.HandCardList.Count >= BattlePlayerBase.MAX_HAND)
			{
				player.RemoveFromPlaces(card);
				player.AddCemetery(card);
				continue;
			}
			vfx.RegisterToMainVfx(player.MoveToHand(new List<BattleCardBase> { card }));
			drewCards.Add(card);
		}
		foreach (var drawn in drewCards.Skip(drewBefore).GroupBy(c => c.SelfBattlePlayer))
		{
			BattleLog?.AddLogDraw(drawn.Key, drawn.ToList(), this);
		}
		// a plain draw (any card of the deck) asks for more than the deck holds
		int count = ApplySelectFilter.CalcCount(OptionValue);
		bool isPlainDraw = ApplyingTargetFilter is SkillTargetDeckFilter && ApplyCardFilterList.All(f => f is SkillAllCardFilter);
		if (isPlainDraw && count > parameter.targetCards.Count)
		{
			SkillPrm.selfBattlePlayer.DrawCards(count - parameter.targetCards.Count);
		}
		return vfx;
	}
}
