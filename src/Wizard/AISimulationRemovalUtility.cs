using System.Collections.Generic;

namespace Wizard
{
	public static class AISimulationRemovalUtility
	{
		/// <summary>
		/// For a buff to a random one of the candidates: the one the buff helps least, the living
		/// follower with the least attack and life.
		/// </summary>
		public static AIVirtualCard SelectWorstTargetForBuff(List<AIVirtualCard> candidates, int attack, int life)
		{
			AIVirtualCard worst = null;
			for (int i = 0; candidates != null && i < candidates.Count; i++)
			{
				AIVirtualCard card = candidates[i];
				if (card.IsDead || card.IsLeader)
				{
					continue;
				}
				if (worst == null || card.Attack + card.Life < worst.Attack + worst.Life)
				{
					worst = card;
				}
			}
			return worst;
		}
	}
}
