using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Which card a reanimate brings back.
	/// </summary>
	public static class AIReanimateSimulationUtility
	{
		/// <summary>
		/// The id of the follower with the highest cost no more than the given cost in the owner's
		/// cemetery; -1 when there is none.
		/// </summary>
		public static int EvalReanimateTokenID(AIVirtualCard owner, int cost, List<int> playPtn)
		{
			AIVirtualField field = owner == null ? null : owner.SelfField;
			if (field == null)
			{
				return -1;
			}
			int bestCost = -1;
			int bestId = -1;
			BattlePlayerBase player = owner.IsAlly ? field.AllyBattlePlayer : field.EnemyBattlePlayer;
			if (player != null)
			{
				for (int i = 0; i < player.CemeteryList.Count; i++)
				{
					BattleCardBase card = player.CemeteryList[i];
					if (card.IsUnit && card.BaseCost <= cost && card.BaseCost > bestCost)
					{
						bestCost = card.BaseCost;
						bestId = card.CardId;
					}
				}
			}
			List<AIVirtualCard> destroyed = owner.IsAlly ? field.CardListSet.AllyDestroyedCards : field.CardListSet.EnemyDestroyedCards;
			for (int i = 0; i < destroyed.Count; i++)
			{
				AIVirtualCard card = destroyed[i];
				if (card.IsUnit && card.BaseCost <= cost && card.BaseCost > bestCost && card.BaseCard != null)
				{
					bestCost = card.BaseCost;
					bestId = card.BaseCard.CardId;
				}
			}
			return bestId;
		}
	}
}
