/*
 * Holds an AI's style policies, one collection per policy type, and answers the evaluation code's
 * questions about a card, field or play pattern by forwarding them to the matching collection.
 * Policies come in through the constructor or AddPolicy. AddPolicy creates a collection the first
 * time a type is seen, through PolicyCollectionWithTypeCreator. RemovePolicy drops a collection
 * once it reports it no longer holds its type. Each query looks up its collection by a fixed
 * policy type and class. When none is present, the query returns a neutral default: a rate of 1, a
 * bonus of 0, false, null or -1.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The AI's style: its policies sorted by type, and what they say about the plays weighed.
	/// </summary>
	public class AIStyleQuery
	{
		/// <summary>
		/// Keyed by policy type. An entry is added only when the creator returns a collection, and
		/// it stays until RemovePolicy is told the collection no longer holds that type.
		/// </summary>
		private readonly Dictionary<AIPolicyType, PolicyCollectionWithTypeBase> _collections = new Dictionary<AIPolicyType, PolicyCollectionWithTypeBase>();

		public AIStyleQuery()
		{
		}

		/// <summary>
		/// A null list gives an empty style. Policies are added in list order, and several policies
		/// of one type all go to the same collection.
		/// </summary>
		public AIStyleQuery(List<AIPolicyData> policies)
		{
			if (policies == null)
			{
				return;
			}
			for (int i = 0; i < policies.Count; i++)
			{
				AddPolicy(policies[i]);
			}
		}

		public void AddPolicy(AIPolicyData policy)
		{
			if (policy == null)
			{
				return;
			}
			PolicyCollectionWithTypeBase collection;
			if (!_collections.TryGetValue(policy.PolicyType, out collection))
			{
				// The creator may return null for a type it has no collection for. Such a policy
				// is dropped and nothing is stored for its type.
				collection = PolicyCollectionWithTypeCreator.Create(policy.PolicyType);
				if (collection == null)
				{
					return;
				}
				_collections.Add(policy.PolicyType, collection);
			}
			collection.AddPolicy(policy);
		}

		public void RemovePolicy(AIPolicyData policy)
		{
			PolicyCollectionWithTypeBase collection;
			// The collection decides whether the removal left it without this type. Only then is
			// the entry removed, so later queries fall back to their defaults.
			if (policy != null && _collections.TryGetValue(policy.PolicyType, out collection) && collection.RemovePolicyAndCheckIsNoLongerHoldThisType(policy))
			{
				_collections.Remove(policy.PolicyType);
			}
		}

		public bool HasPolicy(AIPolicyType type)
		{
			PolicyCollectionWithTypeBase collection;
			// Having a collection is not enough; the collection's own HasTag check for the type
			// must also pass.
			return _collections.TryGetValue(type, out collection) && collection.HasTag(type);
		}

		private T Get<T>(AIPolicyType type) where T : AIPolicyCollection
		{
			PolicyCollectionWithTypeBase collection;
			// The as cast gives null when the stored PolicyCollection is of another class, so a
			// mismatched entry reads as absent and the caller uses its default.
			return _collections.TryGetValue(type, out collection) ? collection.PolicyCollection as T : null;
		}

		public float GetUnitRate(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			var collection = Get<ModUnitRatePolicyCollection>(AIPolicyType.ModUnitRate);
			// No style rate means 1, which leaves the stats unchanged when
			// EvaluateAllBattleBonusRate multiplies by it.
			return collection == null ? 1f : collection.GetUnitRate(card, field, playPtn);
		}

		public float GetUnitBonus(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			var collection = Get<UnitBonusPolicyCollection>(AIPolicyType.UnitBonus);
			return collection == null ? 0f : collection.GetUnitBonus(card, field, playPtn);
		}

		public float GetBarrierBonus(AIVirtualCard card)
		{
			var collection = Get<BarrierBonusPolicyCollection>(AIPolicyType.BarrierBonus);
			return collection == null ? 0f : collection.GetBarrierBonus(card);
		}

		/// <summary>
		/// What spending the play points of the action is worth; null when the style says nothing.
		/// </summary>
		public float? GetEpValue(AISituationInfo situation, List<int> playPtn)
		{
			var collection = Get<EpValuePolicyCollection>(AIPolicyType.EpValue);
			// A missing collection and one whose HasPolicy is false both give null. This lets the
			// caller tell "no opinion" apart from a value of 0.
			return collection == null || !collection.HasPolicy ? (float?)null : collection.GetEpValue(situation, playPtn);
		}

		public float GetPlayptnBonus(AIVirtualField field, List<int> playPtn)
		{
			var collection = Get<PlayptnBonusPolicyCollection>(AIPolicyType.PlayptnBonus);
			return collection == null ? 0f : collection.GetPlayptnBonus(field, playPtn);
		}

		public bool IsPlayBreak(AIVirtualCard card, List<int> playPtn, AISituationInfo situation)
		{
			var collection = Get<PlayBreakPolicyCollection>(AIPolicyType.PlayBreak);
			return collection != null && collection.IsPlayBreak(card, playPtn, situation);
		}

		/// <summary>
		/// The bonus for playing the card: the sum of the style's bonuses, or their smallest
		/// USE_MIN value when that is smaller.
		/// </summary>
		public float GetAllyPlayBonus(AIVirtualCard playCard, List<int> playPtn, AISituationInfo situation)
		{
			var bonus = Get<AllyPlayBonusPolicyCollection>(AIPolicyType.AllyPlayBonus);
			float value = 0f;
			if (bonus != null)
			{
				// float.MaxValue marks that no USE_MIN value was reported. The collection lowers
				// it through the ref when it has one.
				float useMin = float.MaxValue;
				value = bonus.GetAllyPlayBonus(playCard, playPtn, situation, ref useMin);
				// Example: bonuses summing to 3 with a smallest USE_MIN of 1 give 4. With no
				// USE_MIN the sum of 3 stays as it is.
				if (useMin != float.MaxValue)
				{
					value += useMin;
				}
			}
			var rate = Get<AllyPlayBonusRatePolicyCollection>(AIPolicyType.AllyPlayBonusRate);
			// The rate scales the whole bonus, including the USE_MIN part. It also applies when
			// there is no bonus collection, where 0 stays 0. Example: a bonus of 4 at a rate of
			// 0.5 gives 2.
			return rate == null ? value : value * rate.GetAllyPlayBonusRate(playCard, playPtn, situation);
		}

		public bool IsDisableLethalCheck(AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			var collection = Get<DisableLethalCheckPolicyCollection>(AIPolicyType.DisableLethalCheck);
			return collection != null && collection.IsDisableLethalCheck(field, playPtn, situation);
		}

		public float GetDelayTime(AIVirtualCard owner, List<int> playPtn)
		{
			var collection = Get<AIDelayTurnEndTimePolicyCollection>(AIPolicyType.DelayTurnEndTime);
			return collection == null ? 0f : collection.GetDelayTime(owner, playPtn);
		}

		public int GetEmoOnTurnStart(AIVirtualField field)
		{
			var collection = Get<EmoOnTurnStartPolicyCollection>(AIPolicyType.EmoOnTurnStart);
			// Without a collection, -1 is returned; the two emote queries below use the same
			// default.
			return collection == null ? -1 : collection.GetEmoOnTurnStart(field);
		}

		public int GetEmoOnTurnEnd(AIVirtualField field, bool isAllyTurn)
		{
			var collection = Get<EmoOnTurnEndPolicyCollection>(AIPolicyType.EmoOnTurnEnd);
			return collection == null ? -1 : collection.GetEmoOnTurnEnd(field, isAllyTurn);
		}

		public int GetEmoOnLeaderDamaged(AIVirtualField field)
		{
			var collection = Get<EmoOnLeaderDamagedPolicyCollection>(AIPolicyType.EmoOnLeaderDamaged);
			return collection == null ? -1 : collection.GetEmoOnLeaderDamaged(field);
		}
	}
}
