/*
 * Scores a virtual card for the enemy AI and works out how it would be played.
 * EvaluateValueOnField combines four parts: a primary value from AIReincarnationUtility; a battle
 * bonus rate built from this card's tags, other cards' member or enemy tags and the style; flat
 * field bonuses; and a scaled break and leave value. Value runs it with every part switched on for
 * the field's best play pattern. GetUseCost applies the cost bonus, then tries play modes in a
 * fixed order: enhance, normal, accelerate, crystallize, choice transform. The remaining methods
 * read the card's tag collections to list the receivers of tags given on play, attack, break,
 * evolution, last word and other events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What a virtual card is worth to its side, and how it would be played.
	/// </summary>
	public partial class AIVirtualCard
	{
		#region worth

		/// <summary>
		/// The card's worth on the field for the plays the field weighs.
		/// </summary>
		public float Value
		{
			// Off a field, EnemyAI's empty play pattern is used so the value can still be
			// computed.
			get { return EvaluateValueOnField(_field != null ? _field.BestPlayPtn : EnemyAI.EmptyPlayPtn, true, true, true, true); }
		}

		/// <summary>
		/// The card's worth where it stands: its stats at the rate its tags and the style give,
		/// bonuses, and (when asked) what destroying it would give its side.
		/// </summary>
		public float EvaluateValueOnField(List<int> playPtn, bool useBattleBonusRate, bool useFieldBonus, bool useBreakValue, bool useStyle)
		{
			// Dead cards and leaders score 0, as does any card that is neither amulet nor unit.
			if (IsDead || IsLeader)
			{
				return 0f;
			}
			float value;
			if (IsAmulet)
			{
				value = AIReincarnationUtility.EvaluateAmuletPrimaryValue(this);
			}
			else if (IsUnit)
			{
				value = AIReincarnationUtility.EvaluateFollowerPrimaryValue(this, playPtn, useStyle);
				// Only units take the rate; an amulet's primary value is never scaled by it.
				if (useBattleBonusRate)
				{
					value *= EvaluateAllBattleBonusRate(playPtn, true, useStyle);
				}
			}
			else
			{
				return 0f;
			}
			if (useFieldBonus)
			{
				value += GetFieldBonus(playPtn);
			}
			if (useBreakValue)
			{
				// Example: a primary value of 6 at rate 1.5 plus a field bonus of 1 gives 10. A
				// break plus leave value of 4 at a BREAKBONUS_RATE_IN_HAND of 0.5 then adds 2, for
				// 12.
				value += (this.EvaluateBreakValue(playPtn, true) + this.EvaluateLeaveValue(playPtn, true, null)) * EnemyAI.BREAKBONUS_RATE_IN_HAND;
			}
			return value;
		}

		/// <summary>
		/// The rate the card's stats count at: the BattleBonusRate tags of the card and of the cards
		/// beside it, and the style's rate for followers.
		/// </summary>
		public float EvaluateAllBattleBonusRate(List<int> playPtn, bool useOtherCards, bool useStyle)
		{
			float rate = 1f;
			AIVirtualField field = _field;
			if (field == null)
			{
				return rate;
			}
			// BattleBonusRate is not in the container's table, so it shares the base TagCollection
			// with every other unmapped type. The Type check in the loop filters those other types
			// out.
			TagCollection own = TagCollectionContainer.GetTagCollection(AIPlayTagType.BattleBonusRate, true);
			if (own != null)
			{
				for (int i = 0; i < own.TagList.Count; i++)
				{
					if (own.TagList[i].Type == AIPlayTagType.BattleBonusRate && own.TagList[i].CheckCondition(this, playPtn, field, null))
					{
						// Rates multiply: two passing tags of 1.5 and 2 give 3.
						rate *= own.TagList[i].EvalArg(this, playPtn, field, null, 0);
					}
				}
			}
			if (useOtherCards)
			{
				List<AIVirtualCard> others = field.CardListSet.BothInplayCards;
				for (int i = 0; i < others.Count; i++)
				{
					AIVirtualCard other = others[i];
					if (other == this || other.IsDead)
					{
						continue;
					}
					// A card on the same side contributes its MemberBattleBonusRate tags, and a
					// card on the other side its EnemyBattleBonusRate tags. Conditions and
					// arguments are evaluated for that other card, not this one.
					AIPlayTagType type = other.IsAlly == IsAlly ? AIPlayTagType.MemberBattleBonusRate : AIPlayTagType.EnemyBattleBonusRate;
					TagCollection tags = other.TagCollectionContainer.GetTagCollection(type, true);
					if (tags == null)
					{
						continue;
					}
					for (int j = 0; j < tags.TagList.Count; j++)
					{
						if (tags.TagList[j].Type == type && tags.TagList[j].CheckCondition(other, playPtn, field, null))
						{
							rate *= tags.TagList[j].EvalArg(other, playPtn, field, null, 0);
						}
					}
				}
			}
			// Only ally cards take the style rate.
			if (useStyle && IsAlly && field.AI != null && field.AI.StyleQuery != null)
			{
				rate *= field.AI.StyleQuery.GetUnitRate(this, field, playPtn);
			}
			return rate;
		}

		/// <summary>
		/// Bonuses the card is worth on the field beyond its stats: its BattleBonus tags, those of
		/// the cards beside it, its barriers and the style's unit bonus.
		/// </summary>
		public float GetFieldBonus(List<int> playPtn)
		{
			AIVirtualField field = _field;
			if (field == null || IsDead)
			{
				return 0f;
			}
			float bonus = 0f;
			// Same shape as the rate code above, but additive: bonuses are summed, and other cards
			// and the style are always included.
			TagCollection own = TagCollectionContainer.GetTagCollection(AIPlayTagType.BattleBonus, true);
			if (own != null)
			{
				for (int i = 0; i < own.TagList.Count; i++)
				{
					if (own.TagList[i].Type == AIPlayTagType.BattleBonus && own.TagList[i].CheckCondition(this, playPtn, field, null))
					{
						bonus += own.TagList[i].EvalArg(this, playPtn, field, null, 0);
					}
				}
			}
			List<AIVirtualCard> others = field.CardListSet.BothInplayCards;
			for (int i = 0; i < others.Count; i++)
			{
				AIVirtualCard other = others[i];
				if (other == this || other.IsDead)
				{
					continue;
				}
				AIPlayTagType type = other.IsAlly == IsAlly ? AIPlayTagType.MemberBattleBonus : AIPlayTagType.EnemyBattleBonus;
				TagCollection tags = other.TagCollectionContainer.GetTagCollection(type, true);
				if (tags == null)
				{
					continue;
				}
				for (int j = 0; j < tags.TagList.Count; j++)
				{
					if (tags.TagList[j].Type == type && tags.TagList[j].CheckCondition(other, playPtn, field, null))
					{
						bonus += tags.TagList[j].EvalArg(other, playPtn, field, null, 0);
					}
				}
			}
			// Only ally cards get the style's unit and barrier bonuses.
			if (IsAlly && field.AI != null && field.AI.StyleQuery != null)
			{
				bonus += field.AI.StyleQuery.GetUnitBonus(this, field, playPtn);
				bonus += field.AI.StyleQuery.GetBarrierBonus(this);
			}
			return bonus;
		}

		/// <summary>
		/// How early the card should be played: its Priority tags.
		/// </summary>
		public float GetPriority(List<int> playPtn)
		{
			var priority = TagCollectionContainer.GetTagCollection(AIPlayTagType.Priority, true) as PriorityTagCollection;
			return priority == null ? 0f : priority.GetPriorityBonus(this, playPtn);
		}

		#endregion

		#region playing

		/// <summary>
		/// What playing the card costs with the play points left, and how it is played (normally,
		/// enhanced, accelerated, crystallized or transformed by choice). -1 when it cannot be
		/// played.
		/// </summary>
		public int GetUseCost(int restPp, List<int> playPtn, AISituationInfo situation, out PlaySimulationType playType)
		{
			playType = PlaySimulationType.Undefined;
			AIVirtualField field = _field;
			int cost = Cost;
			var costBonus = TagCollectionContainer.GetTagCollection(AIPlayTagType.CostBonus, true) as CostBonusTagCollection;
			if (costBonus != null)
			{
				// The cost bonus lowers the cost but never below 0. Example: cost 3 with a bonus
				// of 5 gives 0.
				cost = Mathf.Max(0, cost - costBonus.GetCostBonus(this, playPtn, situation));
			}
			if (EnhanceCostList != null)
			{
				// Finds the largest enhance cost affordable with restPp, or -1 when none is.
				int best = -1;
				for (int i = 0; i < EnhanceCostList.Count; i++)
				{
					if (EnhanceCostList[i] <= restPp && EnhanceCostList[i] > best)
					{
						best = EnhanceCostList[i];
					}
				}
				// Enhance is chosen only when its cost is at least the reduced cost. Example: cost
				// 2, restPp 6 and enhance costs {5, 9} give Enhance at 5. With restPp 4, no
				// enhance cost fits and Normal at 2 is used.
				if (best >= cost)
				{
					playType = PlaySimulationType.Enhance;
					return best;
				}
			}
			// Accelerate, crystallize and choice transform are tried only when the normal cost is
			// not affordable.
			if (cost <= restPp)
			{
				playType = PlaySimulationType.Normal;
				return cost;
			}
			if (AccelerateCostList != null)
			{
				for (int i = 0; i < AccelerateCostList.Count; i++)
				{
					AIAccelerateCostInformation info = AccelerateCostList[i];
					// The first affordable entry whose condition holds is taken, not the cheapest
					// one.
					if (info.Cost <= restPp && info.CheckCondition(this, field, playPtn, situation))
					{
						playType = PlaySimulationType.Accelerate;
						return info.Cost;
					}
				}
			}
			if (CrystalizeCostList != null)
			{
				for (int i = 0; i < CrystalizeCostList.Count; i++)
				{
					// Crystallize has no condition: the first affordable cost in list order is
					// used.
					if (CrystalizeCostList[i] <= restPp)
					{
						playType = PlaySimulationType.Crystalize;
						return CrystalizeCostList[i];
					}
				}
			}
			if (ChoiceTransformCostList != null)
			{
				for (int i = 0; i < ChoiceTransformCostList.Count; i++)
				{
					AIChoiceTransformCostInformation info = ChoiceTransformCostList[i];
					// A missing cost expression gives -1, and the check below then skips the
					// entry.
					int transformCost = info.Cost == null ? -1 : (int)info.Cost.EvalArg(this, playPtn, field, situation);
					if (transformCost >= 0 && transformCost <= restPp && info.CheckCondition(this, field, playPtn, situation))
					{
						playType = PlaySimulationType.ChoiceTransform;
						return transformCost;
					}
				}
			}
			// -1 tells the caller that the card cannot be played with restPp.
			return -1;
		}

		public bool IsAccelerated(AIVirtualField field, List<int> playPtn = null, AISituationInfo situation = null)
		{
			return GetPlayType(field, playPtn) == PlaySimulationType.Accelerate;
		}

		public bool IsCrystalize(AIVirtualField field, List<int> playPtn = null, AISituationInfo situation = null)
		{
			return GetPlayType(field, playPtn) == PlaySimulationType.Crystalize;
		}

		private PlaySimulationType GetPlayType(AIVirtualField field, List<int> playPtn)
		{
			// A card with neither accelerate nor crystallize costs is treated as Normal without
			// asking the play pattern record.
			if (field == null || (AccelerateCostList == null && CrystalizeCostList == null))
			{
				return PlaySimulationType.Normal;
			}
			PlaySimulationType playType;
			// The play type comes from the field's PlayPtnRecord for the given pattern. The cost
			// it returns is not used here.
			field.PlayPtnRecord.GetFixedCostWithCheckingPlayType(this, playPtn, out playType);
			return playType;
		}

		/// <summary>
		/// How many cards playing the card draws: its PlayDraw tags.
		/// </summary>
		public int GetPlayDrawCount(List<int> playPtn, AISituationInfo situation)
		{
			TagCollection draw = TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayDraw, true);
			// Sums the arguments of the PlayDraw tags and truncates the result. A card off a field
			// draws 0.
			return draw == null || _field == null ? 0 : (int)draw.SumArguments(this, _field, playPtn, situation);
		}

		/// <summary>
		/// The ids of the cards playing this one puts into play beside it.
		/// </summary>
		public List<int> GetAddedCardIdsWhenPlayout(AIVirtualField field, List<int> playPtn)
		{
			return AIPlayTokenSimulationUtility.GetAllTokenIdsWhenPlay(field, this, playPtn ?? EnemyAI.EmptyPlayPtn, null, true);
		}

		/// <summary>
		/// The options a choice of the card should take, by its CondChoice tags.
		/// </summary>
		public List<BattleCardBase> GetCondChoiceTargets(AIVirtualField field, List<int> playPtn, IEnumerable<BattleCardBase> selectableCards)
		{
			var condChoice = TagCollectionContainer.GetTagCollection(AIPlayTagType.CondChoice, true) as CondChoiceTagCollection;
			if (condChoice == null)
			{
				// Without CondChoice tags, every selectable card is kept, copied into a new list.
				return new List<BattleCardBase>(selectableCards);
			}
			return condChoice.GetCondChoiceTargets(this, field, playPtn, selectableCards);
		}

		#endregion

		#region tags given on events

		private List<AIAttachTagReceiverInformation> GetReceiverInfoList(AIPlayTagType type, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			TagCollection tags = TagCollectionContainer.GetTagCollection(type, true);
			// A dead card gives receivers only for LastwordAttachTag; for any other type it
			// returns null.
			if (tags == null || IsDead && type != AIPlayTagType.LastwordAttachTag)
			{
				return null;
			}
			List<AIAttachTagReceiverInformation> result = null;
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				AIPlayTag tag = tags.TagList[i];
				var attach = tag.ArgumentExpressions as AIPlayAttachTag;
				// Skips three kinds of tag: tags of other types sharing the collection, tags whose
				// argument is not an AIPlayAttachTag with a tag set, and tags whose condition
				// fails.
				if (tag.Type != type || attach == null || attach.Tag == null || !tag.CheckCondition(this, playPtn, field, situation))
				{
					continue;
				}
				// The running list starts as null and is passed through AddElementToList for each
				// passing tag. With no passing tag, the method returns null.
				result = AIParamQuery.AddElementToList(attach.CreateReceiverInformation(this, playPtn, situation), result, false);
			}
			return result;
		}

		public List<AIAttachTagReceiverInformation> GetPlayAttachTagReceiverInfoList(AISituationInfo play, AIVirtualField field, List<int> playPtn)
		{
			return GetReceiverInfoList(AIPlayTagType.PlayAttachTag, field, playPtn, play);
		}

		public List<AIAttachTagReceiverInformation> GetAttackAttachTagReceiveInfoList(AISituationInfo attack, AIVirtualField field)
		{
			// Attack, break, evolution, last word, necromance and turn end use the field's best
			// play pattern rather than one passed in.
			return GetReceiverInfoList(AIPlayTagType.AttackAttachTag, field, field.BestPlayPtn, attack);
		}

		public List<AIAttachTagReceiverInformation> GetBreakAttachTagReceiverInfoList(AIVirtualField field)
		{
			return GetReceiverInfoList(AIPlayTagType.BreakAttachTag, field, field.BestPlayPtn, null);
		}

		public List<AIAttachTagReceiverInformation> GetEvoAttachTagReceiverInfoList(AIVirtualField field, AISituationInfo evolution)
		{
			return GetReceiverInfoList(AIPlayTagType.EvoAttachTag, field, field.BestPlayPtn, evolution);
		}

		public List<AIAttachTagReceiverInformation> GetLastwordAttachTagReceiverInfoList(AIVirtualField field)
		{
			return GetReceiverInfoList(AIPlayTagType.LastwordAttachTag, field, field.BestPlayPtn, null);
		}

		public List<AIAttachTagReceiverInformation> GetNecromanceAttachTagReceiverInfoList(AIVirtualField field)
		{
			return GetReceiverInfoList(AIPlayTagType.NecromanceAttachTag, field, field.BestPlayPtn, null);
		}

		public List<AIAttachTagReceiverInformation> GetSelfTurnEndAttachTagReceiverInfoList(AIVirtualField field)
		{
			return GetReceiverInfoList(AIPlayTagType.TurnEndAttachTag, field, field.BestPlayPtn, null);
		}

		public List<AIAttachTagReceiverInformation> GetResonanceAttachTagReceiverInfoList(AIVirtualField field)
		{
			var resonance = TagCollectionContainer.GetTagCollection(AIPlayTagType.ResonanceAttachTag, true) as ResonanceTagCollection;
			// Resonance tags are read by their own collection, which checks their conditions. A
			// dead card gives null.
			return resonance == null || IsDead ? null : resonance.GetConditionPassedAttachTagReceiverInfoList(this, field);
		}

		public List<AIAttachTagReceiverInformation> GetSummonAttachTagReceiverInfoList(AIVirtualCard summonedCard, List<int> playPtn, AISituationInfo situation)
		{
			// Summon and heal events use the card's own field.
			return GetReceiverInfoList(AIPlayTagType.SummonAttachTag, _field, playPtn, situation);
		}

		public List<AIAttachTagReceiverInformation> GetHealAttachTagReceiverInfoList(AIVirtualCard healedCard, List<int> playPtn, AISituationInfo situation)
		{
			return GetReceiverInfoList(AIPlayTagType.HealAttachTag, _field, playPtn, situation);
		}

		#endregion
	}
}
