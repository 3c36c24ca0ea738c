using System.Collections.Generic;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Turns each target into another card (the card_id option): the new card takes the old one's
/// place in play or in the hand, and the old one leaves the battle.
/// </summary>
public class Skill_metamorphose : SkillBase
{
	/// <summary>
	/// A card and the card it was turned into.
	/// </summary>
	public class MetamorphoseCardPair
	{
		public BattleCardBase OldCard { get; private set; }
		public BattleCardBase NewCard { get; private set; }

		public MetamorphoseCardPair(BattleCardBase oldCard, BattleCardBase newCard)
		{
			OldCard = oldCard;
			NewCard = newCard;
		}
	}

	public Skill_metamorphose(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int cardId = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.card_id, 0);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			var pair = Metamorphose(card, cardId, this, parameter.skillProcessor, vfx);
			if (pair != null)
			{
				vfx.RegisterToMainVfx(card.InvokeOnMetamorphose(parameter.skillProcessor));
			}
		}
		return vfx;
	}

	/// <summary>
	/// Puts a new card of the id where the card is (in play or in the hand); null when the card is
	/// in neither. The loading of the new card goes to vfx.
	/// </summary>
	public static MetamorphoseCardPair Metamorphose(BattleCardBase card, int cardId, SkillBase skill, SkillProcessor skillProcessor, VfxWithLoadingSequential vfx)
	{
		var player = card.SelfBattlePlayer;
		bool isInPlay = card.IsInplay && !card.IsClass;
		bool isInHand = card.IsInHand;
		if (!isInPlay && !isInHand)
		{
			return null;
		}
		var created = player.BattleMgr.MetamorphoseCard(cardId, card.IsPlayer, -1, skill);
		vfx.RegisterToLoadingVfx(created.Vfx);
		player.RemoveFromPlaces(card);
		card.ResetOnLeave();
		if (isInPlay)
		{
			player.AddInPlay(created.Value, true, skillProcessor);
		}
		else
		{
			vfx.RegisterToMainVfx(player.MoveToHand(new List<BattleCardBase> { created.Value }));
		}
		if (skill.IsBattleLog)
		{
			Wizard.Battle.UI.BattleLogManager.GetInstance().AddLogMetamorphose(created.Value, card, skill);
		}
		return new MetamorphoseCardPair(card, created.Value);
	}
}
