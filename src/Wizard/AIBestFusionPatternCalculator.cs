using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Which fusion the AI does before a play pattern.
	/// </summary>
	public static class AIBestFusionPatternCalculator
	{
		public static List<AIVirtualCard> GetFusionCardsFromList(List<AIVirtualCard> cards)
		{
			var result = new List<AIVirtualCard>();
			for (int i = 0; i < cards.Count; i++)
			{
				if (cards[i].IsInHand && cards[i].TagCollectionContainer.HasTag(AIPlayTagType.Fusion))
				{
					result.Add(cards[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// The recorded fusion worth most that leaves every card of the play pattern in hand; null
		/// when none is worth doing.
		/// </summary>
		public static AIFusionSituationInfo GetBestFusionSituation(AIFusionPatternRecorder recorder, List<AIVirtualCard> handCards, List<int> playPtn, int cost)
		{
			if (recorder == null)
			{
				return null;
			}
			int ptnMask = 0;
			for (int i = 0; i < playPtn.Count; i++)
			{
				ptnMask |= 1 << (handCards.Count - 1 - playPtn[i]);
			}
			AIFusionSituationInfo best = null;
			float bestValue = 0f;
			for (int mask = 0; mask < recorder.FusionPatternTable.Length; mask++)
			{
				List<AIFusionPattern> patterns = recorder.FusionPatternTable[mask];
				if (patterns == null || (ptnMask & ~mask) != 0)
				{
					continue;
				}
				for (int i = 0; i < patterns.Count; i++)
				{
					AIFusionSituationInfo situation = patterns[i].Situation;
					situation.UpdatePriority(playPtn);
					situation.UpdateFusionBonus(playPtn);
					float value = situation.Priority + situation.FusionBonus;
					if (value > bestValue)
					{
						bestValue = value;
						best = situation;
					}
				}
			}
			return best;
		}
	}
}
