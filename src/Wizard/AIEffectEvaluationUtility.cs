/*
 * Gives a number for each EVAL_ function of an AI script. Evaluate sorts each function into an
 * effect kind, a way of picking among targets and a count of leading amount arguments; the
 * arguments after those are read as filters. Reach gathers the cards the effect could reach. Gain
 * values each candidate by simulating the effect on a new card built from it and comparing the
 * card's field value before and after, with the sign set by the card's side. Leader life changes
 * are valued through AILeaderLifeEvaluationUtility, and countdown changes are valued separately in
 * EvaluateCountdownChange.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The worth, to the owner's side, of the effects the EVAL_ functions of AI scripts name: damage,
	/// removal, heals and buffs on the cards they could reach.
	/// </summary>
	public static class AIEffectEvaluationUtility
	{
		/// <summary>
		/// Decides what Gain simulates on each candidate: lost value for damage, the whole value
		/// for removal, and gained value for heals and buffs.
		/// </summary>
		private enum Effect
		{
			Damage,
			Removal,
			Heal,
			Buff,
		}

		/// <summary>
		/// Best takes the largest single gain, floored at zero, for effects aimed at one chosen
		/// target. All sums the gains of every candidate, and Average divides that sum by the
		/// candidate count for random targets.
		/// </summary>
		private enum Pick
		{
			Best,
			All,
			Average,
		}

		public static float Evaluate(AIScriptTokenFuncType type, List<AIScriptTokenBase> args, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			switch (type)
			{
			case AIScriptTokenFuncType.EVAL_TARGETING_DAMAGE:
			case AIScriptTokenFuncType.EVAL_TARGETING_AND_RANDOM_MULTI_DAMAGE:
				// The number after the pick is how many leading arguments are amounts: 1 for
				// damage and heal, 2 for buffs (attack and life), and 0 for removal, whose
				// arguments are all filters.
				return Reach(Effect.Damage, Pick.Best, 1, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_TARGETING_DESTROY:
			case AIScriptTokenFuncType.EVAL_TARGETING_OTHER_DESTROY:
			case AIScriptTokenFuncType.EVAL_TARGETING_BOUNCE:
			case AIScriptTokenFuncType.EVAL_TARGETING_BANISH:
			case AIScriptTokenFuncType.EVAL_TARGETING_METAMORPHOSE:
				return Reach(Effect.Removal, Pick.Best, 0, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_TARGETING_HEAL:
				return Reach(Effect.Heal, Pick.Best, 1, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_TARGETING_BUFF:
				return Reach(Effect.Buff, Pick.Best, 2, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_ECHO_DAMAGE:
			case AIScriptTokenFuncType.EVAL_ALL_DAMAGE:
			case AIScriptTokenFuncType.EVAL_ALL_MULTI_DAMAGE:
				return Reach(Effect.Damage, Pick.All, 1, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_ALL_DESTROY:
			case AIScriptTokenFuncType.EVAL_ALL_BOUNCE:
			case AIScriptTokenFuncType.EVAL_ALL_METAMORPHOSE:
			case AIScriptTokenFuncType.EVAL_ALL_BANISH:
				return Reach(Effect.Removal, Pick.All, 0, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_ALL_BUFF:
				return Reach(Effect.Buff, Pick.All, 2, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_RANDOM_BUFF:
				return Reach(Effect.Buff, Pick.Average, 2, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_ALL_HEAL:
				return Reach(Effect.Heal, Pick.All, 1, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_RANDOM_DESTROY:
			case AIScriptTokenFuncType.EVAL_RANDOM_BANISH:
			case AIScriptTokenFuncType.EVAL_RANDOM_METAMORPHOSE:
			case AIScriptTokenFuncType.EVAL_RANDOM_BOUNCE:
				return Reach(Effect.Removal, Pick.Average, 0, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.EVAL_RANDOM_MULTI_DAMAGE:
			case AIScriptTokenFuncType.EVAL_RANDOM_MULTI_SELECT_DAMAGE:
				// The average gain of one hit is multiplied by the second argument's value, taken
				// as at least 1 and as 1 when it is absent. For example, an average gain of 2 per
				// hit with a second argument of 3 gives 6.
				return Reach(Effect.Damage, Pick.Average, 2, args, owner, playPtn, field, situation) * Mathf.Max(1f, args.Count > 1 ? args[1].Value : 1f);
			case AIScriptTokenFuncType.EVAL_LEADER_DAMAGE:
				// The damage is passed as a negative change. The leader used is on the opposite
				// side from an owner, while a null owner passes true just as the heal does. For
				// example, 3 damage to a leader at 10 life values the move from 10 to 7.
				return LeaderChange(field.GetClass(owner == null || !owner.IsAlly), -(int)Number(args, 0), owner);
			case AIScriptTokenFuncType.EVAL_LEADER_HEAL:
				return LeaderChange(field.GetClass(owner == null || owner.IsAlly), (int)Number(args, 0), owner);
			case AIScriptTokenFuncType.EVAL_OLDEST_DAMAGE:
				{
					List<AIVirtualCard> own = field.GetInplayCards(owner == null || owner.IsAlly);
					// Only the first card of the owner's in-play list is hit, and an empty list is
					// worth 0.
					return own.Count == 0 ? 0f : Gain(Effect.Damage, own[0], (int)Number(args, 0), 0, owner, playPtn);
				}
			case AIScriptTokenFuncType.EVAL_INSTANT_ATTACK:
			case AIScriptTokenFuncType.EVAL_RUSH:
				// Both functions pass the owner's current attack, life and attack count; only the
				// last flag tells a rush apart from an instant attack.
				return owner == null ? 0f : AIInstantAttackUtility.EvalInstantAttack(owner.Attack, owner.Life, owner.MaxAttackableCount, playPtn, owner, type == AIScriptTokenFuncType.EVAL_RUSH);
			case AIScriptTokenFuncType.EVAL_REANIMATE:
				{
					if (owner == null || field.AI == null)
					{
						return 0f;
					}
					// A negative id means no token. That case, or a missing token or virtual card
					// at any later step, makes the effect worth 0; otherwise it is worth the
					// token's field value.
					int id = AIReanimateSimulationUtility.EvalReanimateTokenID(owner, (int)Number(args, 0), playPtn);
					BattleCardBase token = id < 0 ? null : field.AI.tokenManager.GetTokenFromId(id, owner.IsAlly);
					AIVirtualCard virtualToken = token == null ? null : field.ParamQuery.processToken(token, field, situation);
					return virtualToken == null ? 0f : virtualToken.EvaluateValueOnField(playPtn, true, true, false, true);
				}
			default:
				return 0f;
			}
		}

		/// <summary>
		/// What changing the countdowns of the owner's countdown amulets by the amount is worth: a
		/// turn sooner for each amulet that passes the filters.
		/// </summary>
		public static float EvaluateCountdownChange(AIScriptTokenFuncType type, List<AIScriptTokenBase> args, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			// The first argument is the change and every later argument is a filter; the filtering
			// keeps only countdown amulets on the owner's side.
			int change = (int)Number(args, 0);
			List<AIScriptTokenBase> filters = args.Count > 1 ? args.GetRange(1, args.Count - 1) : new List<AIScriptTokenBase>();
			List<AIVirtualCard> amulets = AIFilteringUtility.FilteringForCountdownAmuletOnly(field.GetInplayCards(owner == null || owner.IsAlly), owner, filters, playPtn, situation);
			if (amulets.Count == 0)
			{
				return 0f;
			}
			float value = 0f;
			for (int i = 0; i < amulets.Count; i++)
			{
				// Each amulet is worth the share of its field value that the change covers, capped
				// at its countdown. For example, a change of 2 on a countdown of 4 with value 8
				// gives 2 * 8 / 4 = 4. Max(1, …) keeps a countdown of 0 from dividing by zero.
				value += Mathf.Min(change, amulets[i].ChantCount) * amulets[i].EvaluateValueOnField(playPtn, false, false, false, false) / Mathf.Max(1, amulets[i].ChantCount);
				// EVAL_CHANT_COUNT_CHANGE counts only the first passing amulet; every other type
				// sums them all.
				if (type == AIScriptTokenFuncType.EVAL_CHANT_COUNT_CHANGE)
				{
					break;
				}
			}
			return value;
		}

		/// <summary>
		/// Returns 0 when the index is past the end, or when the argument there is a keyword token
		/// rather than a number, so a filter in an amount's place reads as 0.
		/// </summary>
		private static float Number(List<AIScriptTokenBase> args, int index)
		{
			return index < args.Count && !(args[index] is AIScriptArgumentToken) ? args[index].Value : 0f;
		}

		private static float Reach(Effect effect, Pick pick, int valueCount, List<AIScriptTokenBase> args, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			int amount = (int)Number(args, 0);
			int amount2 = valueCount > 1 ? (int)Number(args, 1) : 0;
			// Filters are the arguments after the amounts. For example, buff arguments [2, 1,
			// FOLLOWER] give amount 2, amount2 1 and filters [FOLLOWER].
			List<AIScriptTokenBase> filters = args.Count > valueCount ? args.GetRange(valueCount, args.Count - valueCount) : new List<AIScriptTokenBase>();
			bool isOwnerAlly = owner == null || owner.IsAlly;
			List<AIVirtualCard> candidates;
			if (filters.Count > 0)
			{
				// With filters, candidates are the living leaders and in-play cards of both sides
				// that pass every filter.
				candidates = AIFilteringUtility.MultipleFiltering(field.CardListSet.BothClassAndInplayCards, filters, owner, playPtn, situation, true);
			}
			else
			{
				// Without filters, heals and buffs go to the owner's side, while damage and
				// removal go to the other side. A new list is built so that the RemoveAll calls
				// below leave the field's own list unchanged.
				bool isOwnSide = effect == Effect.Heal || effect == Effect.Buff;
				candidates = new List<AIVirtualCard>(field.GetInplayCards(isOwnSide == isOwnerAlly));
			}
			if (effect == Effect.Removal || effect == Effect.Buff)
			{
				// Leaders can be neither removed nor buffed here; damage and heals still reach
				// them.
				candidates.RemoveAll(c => c.IsLeader);
			}
			// Independent cards of the other side are never reachable.
			candidates.RemoveAll(c => c.IsIndependent && c.IsAlly != isOwnerAlly);
			if (candidates.Count == 0)
			{
				return 0f;
			}
			// best starts at float.MinValue so that all-negative gains still compare; Best then
			// floors the result at 0.
			float best = float.MinValue;
			float sum = 0f;
			for (int i = 0; i < candidates.Count; i++)
			{
				float gain = Gain(effect, candidates[i], amount, amount2, owner, playPtn);
				best = Mathf.Max(best, gain);
				sum += gain;
			}
			switch (pick)
			{
			case Pick.Best:
				return Mathf.Max(0f, best);
			case Pick.All:
				return sum;
			default:
				return sum / candidates.Count;
			}
		}

		/// <summary>
		/// What the effect on the card is worth to the owner's side.
		/// </summary>
		private static float Gain(Effect effect, AIVirtualCard card, int amount, int amount2, AIVirtualCard owner, List<int> playPtn)
		{
			// The sign is positive when the card is on the owner's side, or when there is no
			// owner, and negative otherwise. So damage to an opposing card yields a positive gain.
			float sign = (owner == null || owner.IsAlly == card.IsAlly) ? 1f : -1f;
			if (card.IsLeader)
			{
				// Only damage and heals change a leader's life. Damage goes through
				// SimulateDamageAmount, and a heal is capped at the missing life, e.g. life 15 of
				// 20 healed by 8 gains 5.
				int change = effect == Effect.Damage ? -card.SimulateDamageAmount(amount, false, true) : (effect == Effect.Heal ? Mathf.Min(amount, card.MaxLife - card.Life) : 0);
				return sign * (AILeaderLifeEvaluationUtility.GetLifeValue(card.Life + change) - AILeaderLifeEvaluationUtility.GetLifeValue(card.Life));
			}
			float before = card.EvaluateValueOnField(playPtn, true, true, false, false);
			float after;
			// The effect is applied to a new card built from the card, so before and after are
			// valued on separate objects.
			var copy = new AIVirtualCard(card, card.SelfField);
			switch (effect)
			{
			case Effect.Damage:
				copy.AddDamage(null, amount, true);
				// A card the damage kills is worth 0 afterwards, so killing costs its whole value.
				after = copy.IsDead ? 0f : copy.EvaluateValueOnField(playPtn, true, true, false, false);
				break;
			case Effect.Removal:
				// Every removal kind is valued the same way: the card's whole value, or nothing
				// when it is indestructible.
				after = card.IsIndestructible ? before : 0f;
				break;
			case Effect.Heal:
				copy.Heal(amount);
				after = copy.EvaluateValueOnField(playPtn, true, true, false, false);
				break;
			default:
				copy.Buff(amount, amount2, false);
				after = copy.EvaluateValueOnField(playPtn, true, true, false, false);
				break;
			}
			return sign * (after - before);
		}

		private static float LeaderChange(AIVirtualCard leader, int change, AIVirtualCard owner)
		{
			if (leader == null)
			{
				return 0f;
			}
			// Life is clamped between 0 and the greater of max life and current life, so a heal
			// never raises life above max life, and life already above max is not cut. For
			// example, life 18 of 20 healed by 5 becomes 20.
			int life = Mathf.Clamp(leader.Life + change, 0, Mathf.Max(leader.MaxLife, leader.Life));
			return AILeaderLifeEvaluationUtility.Evaluate(life, leader.Life, leader.IsAlly, owner == null || owner.IsAlly);
		}
	}
}
