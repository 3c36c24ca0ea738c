/*
 * Holds the virtual cards a card has fused with. They are built from battle cards as discarded
 * virtual cards, or copied as a new list of the same card objects, so AddIngredient on a copy
 * leaves the original's list alone.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The cards a card has fused with.
	/// </summary>
	public class AIVirtualFusionIngredientsInfo
	{
		public List<AIVirtualCard> CardList { get; private set; }

		public int FusionCount
		{
			get { return CardList.Count; }
		}

		public AIVirtualFusionIngredientsInfo(List<BattleCardBase> ingredients, AIVirtualField field)
		{
			CardList = new List<AIVirtualCard>();
			for (int i = 0; i < ingredients.Count; i++)
			{
				CardList.Add(new DiscardedVirtualCard(ingredients[i]));
			}
		}

		public AIVirtualFusionIngredientsInfo(AIVirtualFusionIngredientsInfo original)
		{
			CardList = new List<AIVirtualCard>(original.CardList);
		}

		public void AddIngredient(AIVirtualCard card)
		{
			CardList.Add(card);
		}
	}
}
