using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The play patterns of the AI's hand: the sets of hand cards its play points can pay for.
	/// </summary>
	public static class AIHandPtnCalculator
	{
		/// <summary>The largest hand whose every set is listed.</summary>
		private const int MAX_HAND_FOR_PATTERNS = 12;

		/// <summary>
		/// Each affordable set of hand cards with its total cost (the cheapest way to play each
		/// card), in hand order, the most expensive sets first and larger sets before smaller.
		/// </summary>
		public static List<Tuple<int, List<int>>> CreateSortedPlayPtnList(EnemyAI ai)
		{
			var result = new List<Tuple<int, List<int>>>();
			AIVirtualField field = ai.CurrentVirtualField;
			if (field == null)
			{
				return result;
			}
			List<AIVirtualCard> hand = field.AllyHandCards;
			int count = System.Math.Min(hand.Count, MAX_HAND_FOR_PATTERNS);
			int pp = field.AllyPp;
			var costs = new int[count];
			for (int i = 0; i < count; i++)
			{
				costs[i] = hand[i].IsInHand ? GetMinimumCost(hand[i], pp) : -1;
			}
			for (int mask = 1; mask < (1 << count); mask++)
			{
				int total = 0;
				var ptn = new List<int>();
				bool isPlayable = true;
				for (int i = 0; i < count && isPlayable; i++)
				{
					if ((mask & (1 << i)) == 0)
					{
						continue;
					}
					if (costs[i] < 0)
					{
						isPlayable = false;
						break;
					}
					total += costs[i];
					ptn.Add(i);
				}
				if (isPlayable && total <= pp)
				{
					result.Add(new Tuple<int, List<int>>(total, ptn));
				}
			}
			result.Sort((a, b) => a.first != b.first ? b.first.CompareTo(a.first) : b.second.Count.CompareTo(a.second.Count));
			return result;
		}

		private static int GetMinimumCost(AIVirtualCard card, int pp)
		{
			PlaySimulationType playType;
			int cost = card.GetUseCost(pp, EnemyAI.EmptyPlayPtn, null, out playType);
			if (cost < 0)
			{
				return -1;
			}
			return System.Math.Min(cost, card.Cost);
		}

		/// <summary>
		/// A hash of the set of cards the pattern plays, the same for the same cards in any order
		/// and for copies of the same card.
		/// </summary>
		public static ulong CalculatePlayPtnHash(EnemyAI ai, List<int> playPtn)
		{
			List<AIVirtualCard> hand = ai.CurrentVirtualField.AllyHandCards;
			ulong hash = 0;
			for (int i = 0; i < playPtn.Count; i++)
			{
				ulong id = (ulong)hand[playPtn[i]].BaseId;
				hash += (id * 0x9E3779B97F4A7C15UL) ^ (id >> 7);
			}
			return hash + (ulong)playPtn.Count;
		}
	}
}
