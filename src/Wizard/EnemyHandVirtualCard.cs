/*
 * Models a card in the opponent's hand, marked as in hand, off the field and not an ally. The live
 * constructor copies identity and skills, then installs an enemy-hand tag container and fusion
 * info. The copy constructor copies only identity fields, tribes, tags and fusion info from the
 * original, without re-reading the battle card. A unit counts as a follower only when it is not
 * being played through accelerate or crystallize.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class EnemyHandVirtualCard : AIVirtualCard
	{
		public EnemyHandVirtualCard(BattleCardBase card, AIVirtualField field)
		{
			_field = field;
			IsInHand = true;
			IsOnField = false;
			IsAlly = false;

			InitializeFromBattleCardBase(card);

			// Assigned after InitializeFromBattleCardBase, so it replaces any container set during
			// base initialization.
			TagCollectionContainer = new AIEnemyHandTagCollectionContainer();

			if (card.SkillApplyInformation.FusionIngredients != null && card.SkillApplyInformation.FusionIngredients.Count > 0)
			{
				FusionIngredients = new AIVirtualFusionIngredientsInfo(card.SkillApplyInformation.FusionIngredients, _field);
			}
		}

		public EnemyHandVirtualCard(EnemyHandVirtualCard original, AIVirtualField field)
		{
			BaseCard = original.BaseCard;
			_field = field;
			IsInHand = true;
			IsOnField = false;
			IsAlly = false;
			CardIndex = original.CardIndex;
			BaseId = original.BaseId;
			Clan = original.Clan;
			IsPlayer = original.IsPlayer;

			// Clones the original's tags with this card as the new owner.
			TagCollectionContainer = new AIEnemyHandTagCollectionContainer(original.TagCollectionContainer, this);

			if (original._tribeList != null)
			{
				// A new list, so tribe changes on the copy do not reach the original.
				_tribeList = new List<CardBasePrm.TribeType>(original._tribeList);
			}

			if (original.FusionIngredients != null)
			{
				FusionIngredients = new AIVirtualFusionIngredientsInfo(original.FusionIngredients);
			}
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			InitializeFromBattleCardBaseBasic(origin);

			Cost = origin.Cost;
			CardIndex = origin.Index;
			CardName = origin.BaseParameter.CardName;
			BaseId = origin.BaseParameter.BaseCardId;
			IsPlayer = origin.IsPlayer;

			BattleSkills = origin.Skills;
			// The hash list comes from the skills assigned just above, so both describe the
			// origin's current skills.
			BattleSkillHashList = CardSkillHashUtility.GetSingleSkillHashStringList(BattleSkills);

			if (origin.Tribe != null && origin.Tribe.Count > 0)
			{
				for (int i = 0; i < origin.Tribe.Count; i++)
				{
					AppendTribe(origin.Tribe[i]);
				}
			}
		}

		public override void InitializeTags(AIParamQuery query, AIAttachedTagCollection attachedTagCollection, AIRemovedTagCollection removedTagCollection)
		{
			// The attached and removed collections are not used here; tags come from the container
			// with only the query.
			TagCollectionContainer.InitTags(this, query);
		}

		public override bool IsFollower(List<int> playPtn)
		{
			return IsUnit && !this.IsAccelerated(_field) && !this.IsCrystalize(_field);
		}
	}
}
