using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Returning cards in play to their owners' hands, on a virtual field.
	/// </summary>
	public static class AIBounceSimulationUtility
	{
		private static void Bounce(AIVirtualCard card)
		{
			if (card == null || card.IsLeader || card.IsDead || card.IsIndependent || card.SelfField == null)
			{
				return;
			}
			card.SelfField.ReturnToHand(card);
		}

		public static void BounceAll(List<AIVirtualCard> targets, AISituationInfo situation)
		{
			if (targets == null)
			{
				return;
			}
			var list = new List<AIVirtualCard>(targets);
			for (int i = 0; i < list.Count; i++)
			{
				Bounce(list[i]);
			}
		}

		/// <summary>
		/// Returns as many of the candidates as the count, those the owner least wants returned.
		/// </summary>
		public static void BounceRandom(List<AIVirtualCard> candidates, AIVirtualField field, List<int> playPtn, AISituationInfo situation, int selectCount)
		{
			var remaining = new List<AIVirtualCard>(candidates);
			for (int i = 0; i < selectCount && remaining.Count > 0; i++)
			{
				AIVirtualCard target = AISkillSimulationUtility.SelectRandomStandIn(remaining, situation != null ? situation.Actor : null);
				if (target == null)
				{
					break;
				}
				remaining.Remove(target);
				Bounce(target);
			}
		}

		/// <summary>
		/// Returns the chosen targets of the select group that are among the candidates.
		/// </summary>
		public static void BounceTarget(AISituationInfo situation, List<AIVirtualCard> candidates, AIScriptTokenArgType selectType)
		{
			AISelectedTargetInfo chosen = situation == null ? null : situation.GetSituationTarget(selectType);
			if (chosen == null || !chosen.HasTarget)
			{
				return;
			}
			var targets = new List<AIVirtualCard>(chosen.Targets);
			for (int i = 0; i < targets.Count; i++)
			{
				if (candidates.Contains(targets[i]))
				{
					Bounce(targets[i]);
				}
			}
		}

		/// <summary>
		/// The candidate whose return gains its opponent most: the most valuable card of the other
		/// side.
		/// </summary>
		public static AIVirtualCard SelectBestTargetForBounce(List<AIVirtualCard> candidates, AIVirtualField field, List<int> playPtn)
		{
			List<AIVirtualCard> best = SelectGoodTargetsForBounce(candidates, field, playPtn, 1);
			return best.Count > 0 ? best[0] : null;
		}

		public static List<AIVirtualCard> SelectGoodTargetsForBounce(List<AIVirtualCard> candidates, AIVirtualField field, List<int> playPtn, int selectCount)
		{
			var scored = new List<KeyValuePair<AIVirtualCard, float>>();
			for (int i = 0; candidates != null && i < candidates.Count; i++)
			{
				AIVirtualCard card = candidates[i];
				if (card.IsLeader || card.IsDead)
				{
					continue;
				}
				float worth = card.EvaluateValueOnField(playPtn, true, true, false, false) - HandBonusTagCollection.DEFAULT_HAND_BONUS;
				scored.Add(new KeyValuePair<AIVirtualCard, float>(card, card.IsAlly ? -worth : worth));
			}
			scored.Sort((a, b) => b.Value.CompareTo(a.Value));
			var result = new List<AIVirtualCard>();
			for (int i = 0; i < scored.Count && result.Count < selectCount; i++)
			{
				result.Add(scored[i].Key);
			}
			return result;
		}
	}
}
