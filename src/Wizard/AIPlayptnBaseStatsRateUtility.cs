using System.Collections.Generic;

namespace Wizard
{
	public static class AIPlayptnBaseStatsRateUtility
	{
		/// <summary>
		/// The PlayptnBaseStatsRate tags of the cards in play and in the play pattern scale the
		/// attack and life of the cards they pick on the virtual field, by their rate in percent.
		/// </summary>
		public static void Execute(List<BattleCardBase> classAndInplayCards, List<BattleCardBase> handCards, List<int> playPtn, AIVirtualField field)
		{
			if (field == null)
			{
				return;
			}
			var owners = new List<AIVirtualCard>();
			for (int i = 0; i < classAndInplayCards.Count; i++)
			{
				AIVirtualCard card = field.SearchVirtualCard(classAndInplayCards[i]);
				if (card != null)
				{
					owners.Add(card);
				}
			}
			for (int i = 0; playPtn != null && i < playPtn.Count; i++)
			{
				if (playPtn[i] >= 0 && playPtn[i] < field.AllyHandCards.Count)
				{
					owners.Add(field.AllyHandCards[playPtn[i]]);
				}
			}
			List<AIVirtualCard> candidates = field.CardListSet.BothInplayCards;
			for (int i = 0; i < owners.Count; i++)
			{
				var tags = owners[i].TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayptnBaseStatsRate, true) as PlayptnBaseStatsRateTagCollection;
				List<PlayptnBaseStatsRateInfo> infos = tags == null ? null : tags.GetExecuteInfo(owners[i], field, playPtn, candidates);
				for (int j = 0; infos != null && j < infos.Count; j++)
				{
					PlayptnBaseStatsRateInfo info = infos[j];
					for (int k = 0; k < info.Targets.Count; k++)
					{
						AIVirtualCard target = info.Targets[k];
						target.Buff(target.Attack * (info.Rate - 100) / 100, target.Life * (info.Rate - 100) / 100, false);
					}
				}
			}
		}
	}
}
