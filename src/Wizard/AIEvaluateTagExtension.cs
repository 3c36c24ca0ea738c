using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The worth tags give a card for what happens to it: leaving play, attacking, fusing.
	/// </summary>
	public static class AIEvaluateTagExtension
	{
		/// <summary>
		/// What the card's side gains when it is destroyed: its Break tags and the OtherBreakBonus
		/// tags of the cards in play that it passes.
		/// </summary>
		public static float EvaluateBreakValue(this AIVirtualCard card, List<int> playPtn, bool useIgnoreInBattle)
		{
			AIVirtualField field = card.SelfField;
			if (field == null)
			{
				return 0f;
			}
			float value = 0f;
			TagCollection own = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.Break, true);
			if (own != null)
			{
				value += own.SumArguments(card, field, playPtn, null);
			}
			value += OtherBonus(card, AIPlayTagType.OtherBreakBonus, playPtn, useIgnoreInBattle);
			return value;
		}

		/// <summary>
		/// What the card's side gains when it leaves play in any way: its LeaveBonus tags and the
		/// OtherLeaveBonus tags of the cards in play that it passes.
		/// </summary>
		public static float EvaluateLeaveValue(this AIVirtualCard card, List<int> playPtn, bool useIgnoreInBattle, AISituationInfo situation)
		{
			AIVirtualField field = card.SelfField;
			if (field == null)
			{
				return 0f;
			}
			float value = 0f;
			var own = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.LeaveBonus, true) as LeaveBonusTagCollection;
			if (own != null)
			{
				value += own.GetLeaveBonus(card, playPtn, situation, useIgnoreInBattle);
			}
			value += OtherBonus(card, AIPlayTagType.OtherLeaveBonus, playPtn, useIgnoreInBattle);
			return value;
		}

		private static float OtherBonus(AIVirtualCard card, AIPlayTagType type, List<int> playPtn, bool useIgnoreInBattle)
		{
			AIVirtualField field = card.SelfField;
			float value = 0f;
			List<AIVirtualCard> others = field.CardListSet.BothClassAndInplayCards;
			for (int i = 0; i < others.Count; i++)
			{
				AIVirtualCard other = others[i];
				if (other == card || other.IsDead)
				{
					continue;
				}
				TagCollection tags = other.TagCollectionContainer.GetTagCollection(type, true);
				if (tags == null)
				{
					continue;
				}
				for (int j = 0; j < tags.TagList.Count; j++)
				{
					AIPlayTag tag = tags.TagList[j];
					var bonus = tag.ArgumentExpressions as AIOtherBreakBonus;
					if (tag.Type == type && bonus != null && tag.CheckCondition(other, playPtn, field, null))
					{
						float gain = bonus.GetBonusValue(other, card, field, playPtn, useIgnoreInBattle);
						value += other.IsAlly == card.IsAlly ? gain : -gain;
					}
				}
			}
			return value;
		}

		/// <summary>
		/// What attacking is worth beyond its result: the attacker's AttackBonus tags, and its
		/// ClashBonus tags when it fights a follower.
		/// </summary>
		public static float GetAttackBonus(this AIVirtualCard attacker, List<int> playPtn, AISituationInfo situation)
		{
			AIVirtualField field = attacker.SelfField;
			if (field == null)
			{
				return 0f;
			}
			float bonus = 0f;
			TagCollection attackBonus = attacker.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackBonus, true);
			if (attackBonus != null)
			{
				bonus += attackBonus.SumArguments(attacker, field, playPtn, situation);
			}
			if (situation != null && situation.ActionTarget != null && !situation.ActionTarget.IsLeader)
			{
				var clashBonus = attacker.TagCollectionContainer.GetTagCollection(AIPlayTagType.ClashBonus, true) as ClashBonusTagCollection;
				if (clashBonus != null)
				{
					bonus += clashBonus.GetClashBonus(attacker, field, playPtn);
				}
			}
			return bonus;
		}

		/// <summary>
		/// What the fusion is worth: the actor's FusionBonus tags.
		/// </summary>
		public static float GetFusionBonus(this AIVirtualCard actor, List<int> playPtn, AIFusionSituationInfo situation)
		{
			AIVirtualField field = actor.SelfField;
			var fusion = actor.TagCollectionContainer.GetTagCollection(AIPlayTagType.FusionBonus, true) as FusionTagCollection;
			return fusion == null || field == null ? 0f : fusion.GetPriority(actor, field, playPtn, situation);
		}
	}
}
