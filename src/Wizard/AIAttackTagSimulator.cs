using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What the attacker's tags do around an attack: damage dealt when it attacks, buffs for the
	/// attack, attacks made with life, and the effects after the attack.
	/// </summary>
	public static class AIAttackTagSimulator
	{
		/// <summary>
		/// The damage the card takes from the attacker's AttackDamage tags when it attacks.
		/// </summary>
		public static int GetAttackDamageToCertainCard(AIVirtualField field, AISituationInfo situation, AIVirtualCard card)
		{
			AIVirtualCard attacker = situation.Actor;
			if (attacker == null || card == null)
			{
				return 0;
			}
			TagCollection tags = attacker.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackDamage, true);
			if (tags == null)
			{
				return 0;
			}
			int damage = 0;
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				AIPlayTag tag = tags.TagList[i];
				var argument = tag.ArgumentExpressions as AIFiltersAndValueArgument;
				if (tag.Type != AIPlayTagType.AttackDamage || argument == null || !tag.CheckCondition(attacker, field.BestPlayPtn, field, situation))
				{
					continue;
				}
				if (AIFilteringUtility.CheckMatchTargetFiltering(card, null, argument.Filters, field.BestPlayPtn, attacker, situation))
				{
					damage += argument.GetValue(attacker, field.BestPlayPtn, situation);
				}
			}
			return damage;
		}

		/// <summary>
		/// The buffs the attacker's AttackBuff tags give it for the attack: attack, then life.
		/// </summary>
		public static AISimulationBuffInfoCollection GetBuffInfoListWhenCertainAttack(AIVirtualField field, AISituationInfo situation)
		{
			AIVirtualCard attacker = situation.Actor;
			if (attacker == null)
			{
				return null;
			}
			TagCollection tags = attacker.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackBuff, true);
			if (tags == null)
			{
				return null;
			}
			AISimulationBuffInfoCollection collection = null;
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				AIPlayTag tag = tags.TagList[i];
				if (tag.Type != AIPlayTagType.AttackBuff || !tag.CheckCondition(attacker, field.BestPlayPtn, field, situation))
				{
					continue;
				}
				int attack = (int)tag.EvalArg(attacker, field.BestPlayPtn, field, situation, 0);
				int life = (int)tag.EvalArg(attacker, field.BestPlayPtn, field, situation, 1);
				if (collection == null)
				{
					collection = new AISimulationBuffInfoCollection();
				}
				if (collection.Contains(attacker))
				{
					collection.UpdateBuffInfo(attacker, attack, life, false);
				}
				else
				{
					collection.Add(attacker, new AISimulationBuffInfo(0, 0, attack, life));
				}
			}
			return collection;
		}

		/// <summary>
		/// A card that attacks with its life deals its life instead of its attack.
		/// </summary>
		public static void ExecuteAttackByLife(AIVirtualField field, AIVirtualCard attacker, AIVirtualCard target, ref int attackerAtk, ref int targetAtk)
		{
			if (IsAttackByLife(attacker))
			{
				attackerAtk = attacker.Life;
			}
			if (IsAttackByLife(target))
			{
				targetAtk = target.Life;
			}
		}

		private static bool IsAttackByLife(AIVirtualCard card)
		{
			return card.TagCollectionContainer.HasTag(AIPlayTagType.AttackByLife)
				|| (card.BaseCard != null && card.BaseCard.SkillApplyInformation != null && card.BaseCard.SkillApplyInformation.IsAttackByLife);
		}

		/// <summary>
		/// The effects after an attack or a fight: the attacker's AfterAttackHeal and AttackHeal
		/// tags, and the AfterClashHeal and AfterClashDamage tags of the cards in play.
		/// </summary>
		public static void ApplyOtherAfterAttackOrClashTags(AIVirtualField field, AISituationInfo situation)
		{
			AIVirtualCard attacker = situation.Actor;
			if (attacker != null && !attacker.IsDead)
			{
				ExecuteTags(attacker, AIPlayTagType.AfterAttackHeal, field, situation);
				ExecuteTags(attacker, AIPlayTagType.AttackHeal, field, situation);
			}
			if (situation.ActionTarget != null && !situation.ActionTarget.IsLeader)
			{
				List<AIVirtualCard> cards = new List<AIVirtualCard>(field.CardListSet.BothClassAndInplayCards);
				for (int i = 0; i < cards.Count; i++)
				{
					if (!cards[i].IsDead && !cards[i].IsSameCard(attacker))
					{
						ExecuteTags(cards[i], AIPlayTagType.AfterClashHeal, field, situation);
						ExecuteTags(cards[i], AIPlayTagType.AfterClashDamage, field, situation);
					}
				}
			}
			field.ExecuteTagsWhenCardDestroyed();
		}

		private static void ExecuteTags(AIVirtualCard owner, AIPlayTagType type, AIVirtualField field, AISituationInfo situation)
		{
			if (!owner.TagCollectionContainer.HasTag(type))
			{
				return;
			}
			TagCollection tags = owner.TagCollectionContainer.GetTagCollection(type);
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				AIPlayTag tag = tags.TagList[i];
				if (tag.Type == type && tag.CheckCondition(owner, field.BestPlayPtn, field, situation))
				{
					tag.ArgumentExpressions.Execute(owner, field, field.BestPlayPtn, situation);
				}
			}
		}
	}
}
