using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What other cards add when a card is played.
	/// </summary>
	public static class AIEvaluateBonusFromOhterUtility
	{
		/// <summary>
		/// The play points playing the card gives back, by its own tags and those of the cards in
		/// play on its side.
		/// </summary>
		public static int GetTotalRecoverPp(AIVirtualCard playCard, List<int> playPtn, AISituationInfo situation)
		{
			AIVirtualField field = playCard.SelfField;
			int total = 0;
			var own = playCard.TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayRecoverPP, true) as PlayRecoverPpTagCollection;
			if (own != null)
			{
				total += own.GetPlayRecoverPp(playCard, playCard, playPtn, situation);
			}
			if (field == null)
			{
				return total;
			}
			List<AIVirtualCard> holders = field.GetInplayCards(playCard.IsAlly);
			for (int i = 0; i < holders.Count; i++)
			{
				var tags = holders[i].TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayRecoverPP, true) as PlayRecoverPpTagCollection;
				if (tags != null && !holders[i].IsDead)
				{
					total += tags.GetPlayRecoverPp(holders[i], playCard, playPtn, situation);
				}
			}
			return total;
		}
	}
}
