/*
 * Builds an ally-side virtual card that mirrors a battle card's identity before transformation,
 * either from a live card or by copying another such card. Both constructors go through
 * Initialize, which sets the field and the ally flag before reading stats. Fusion ingredient info
 * is attached afterwards when present.
 */
namespace Wizard
{
	public class BeforeTransformVirtualCard : AIVirtualCard
	{
		public BeforeTransformVirtualCard(BattleCardBase card, AIVirtualField field)
		{
			Initialize(card, field);

			// Fusion info is built only for a non-empty list, and it uses _field, which Initialize
			// has already set.
			if (card.SkillApplyInformation.FusionIngredients != null && card.SkillApplyInformation.FusionIngredients.Count > 0)
			{
				FusionIngredients = new AIVirtualFusionIngredientsInfo(card.SkillApplyInformation.FusionIngredients, _field);
			}
		}

		public BeforeTransformVirtualCard(BeforeTransformVirtualCard virtualCard, AIVirtualField field)
		{
			// The copy rebuilds from the shared BaseCard instead of copying fields, and it clones
			// fusion info through its copy constructor rather than re-reading the battle card.
			Initialize(virtualCard.BaseCard, field);

			if (virtualCard.FusionIngredients != null)
			{
				FusionIngredients = new AIVirtualFusionIngredientsInfo(virtualCard.FusionIngredients);
			}
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			BaseCard = origin;
			BaseCost = origin.BaseCost;
			Cost = origin.Cost;
			CardIndex = origin.Index;
			CardName = origin.BaseParameter.CardName;
			BaseId = origin.BaseParameter.BaseCardId;
			Clan = origin.BaseParameter.Clan;
			IsPlayer = origin.IsPlayer;
			IsUnit = origin.IsUnit;
			IsSpell = origin.IsSpell;
			IsAmulet = origin.IsField;
			IsCountdownAmulet = origin.IsChantField;
			// Forced to false, so a pre-transform card is never treated as the leader.
			IsLeader = false;

			if (BaseCard.Tribe != null && BaseCard.Tribe.Count > 0)
			{
				for (int i = 0; i < BaseCard.Tribe.Count; i++)
				{
					AppendTribe(BaseCard.Tribe[i]);
				}
			}
		}

		private void Initialize(BattleCardBase card, AIVirtualField field)
		{
			_field = field;

			IsAlly = true;

			InitializeFromBattleCardBase(card);
		}
	}
}
