using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Which hand cards the AI gives up when a card makes it discard.
	/// </summary>
	public static class AIDiscardUtility
	{
		/// <summary>
		/// Whether the actor of the situation is a card the play pattern is going to discard.
		/// </summary>
		public static bool CheckAttackDiscardTargetInPlayPtn(AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			if (field == null || situation == null || situation.Actor == null || playPtn == null)
			{
				return false;
			}
			for (int i = 0; i < playPtn.Count; i++)
			{
				if (playPtn[i] < 0 || playPtn[i] >= field.AllyHandCards.Count)
				{
					continue;
				}
				AIDiscardInfo info = field.PlayPtnRecord.PlayDiscardRecorder.GetDiscardInfo(field.AllyHandCards[playPtn[i]], playPtn);
				if (info == null || info.TargetsAndSelectTypePairs == null)
				{
					continue;
				}
				for (int j = 0; j < info.TargetsAndSelectTypePairs.Count; j++)
				{
					List<AIVirtualCard> targets = info.TargetsAndSelectTypePairs[j].DiscardTargets;
					if (targets != null && targets.Exists(c => c.IsSameCard(situation.Actor)))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static float DiscardWorth(AIVirtualCard card, List<int> playPtn, AISituationInfo situation)
		{
			var bonus = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.DiscardedBonus, true) as DiscardedBonusTagCollection;
			float discarded = bonus == null ? 0f : bonus.GetDiscardedBonus(card, playPtn, situation, false);
			return discarded - HandBonusTagCollection.DEFAULT_HAND_BONUS - card.Cost * 0.1f;
		}

		private static List<AIVirtualCard> Select(List<AIVirtualCard> candidates, int count, List<int> playPtn, AISituationInfo situation, bool isBest)
		{
			var sorted = new List<AIVirtualCard>(candidates ?? new List<AIVirtualCard>());
			sorted.Sort((a, b) => isBest ? DiscardWorth(b, playPtn, situation).CompareTo(DiscardWorth(a, playPtn, situation)) : DiscardWorth(a, playPtn, situation).CompareTo(DiscardWorth(b, playPtn, situation)));
			return sorted.GetRange(0, System.Math.Min(System.Math.Max(0, count), sorted.Count));
		}

		/// <summary>
		/// The cards the AI would choose to discard: those it gains from discarding, then the least
		/// needed.
		/// </summary>
		public static List<AIVirtualCard> SelectBestDiscardTarget(AIVirtualCard playCard, List<AIVirtualCard> candidates, int count, List<int> playPtn, AISituationInfo situation)
		{
			return Select(candidates, count, playPtn, situation, true);
		}

		/// <summary>
		/// The cards a random discard could cost at worst.
		/// </summary>
		public static List<AIVirtualCard> SelectWorstDiscardTarget(AIVirtualCard playCard, List<AIVirtualCard> candidates, int count, List<int> playPtn, AISituationInfo situation)
		{
			return Select(candidates, count, playPtn, situation, false);
		}
	}
}
