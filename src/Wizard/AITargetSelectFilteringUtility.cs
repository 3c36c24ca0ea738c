using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Narrows the cards an effect could target to those it may and should target.
	/// </summary>
	public static class AITargetSelectFilteringUtility
	{
		/// <summary>
		/// The candidates an effect may pick: living cards that no Untouchable tag protects.
		/// </summary>
		public static List<AIVirtualCard> GetLegalCandidates(List<AIVirtualCard> candidates, List<int> playPtn, AISituationInfo situation)
		{
			var legal = new List<AIVirtualCard>();
			for (int i = 0; candidates != null && i < candidates.Count; i++)
			{
				AIVirtualCard card = candidates[i];
				if (card.IsDead || IsUntouchable(card, playPtn, situation))
				{
					continue;
				}
				legal.Add(card);
			}
			return legal;
		}

		private static bool IsUntouchable(AIVirtualCard card, List<int> playPtn, AISituationInfo situation)
		{
			if (!card.TagCollectionContainer.HasTag(AIPlayTagType.Untouchable) || card.SelfField == null)
			{
				return false;
			}
			TagCollection tags = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.Untouchable);
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				if (tags.TagList[i].Type == AIPlayTagType.Untouchable && tags.TagList[i].CheckCondition(card, playPtn, card.SelfField, situation))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// When candidates carry a ForceTargeting tag, only they may be picked.
		/// </summary>
		public static List<AIVirtualCard> SelectCandidatesWithForceTargeting(List<AIVirtualCard> candidates, AIVirtualCard owner, List<int> playPtn)
		{
			var forced = new List<AIVirtualCard>();
			for (int i = 0; candidates != null && i < candidates.Count; i++)
			{
				AIVirtualCard card = candidates[i];
				if (card.TagCollectionContainer.HasTag(AIPlayTagType.ForceTargeting) && (owner == null || card.IsAlly != owner.IsAlly))
				{
					forced.Add(card);
				}
			}
			return forced.Count > 0 ? forced : (candidates ?? new List<AIVirtualCard>());
		}

		public static IEnumerable<BattleCardBase> RemoveDuplicatedCards(IEnumerable<BattleCardBase> selectable, List<BattleCardBase> collected)
		{
			var result = new List<BattleCardBase>();
			foreach (BattleCardBase card in selectable)
			{
				if (collected == null || !collected.Contains(card))
				{
					result.Add(card);
				}
			}
			return result;
		}

		/// <summary>
		/// The virtual cards of the selectable battle cards that the owner's Target and
		/// IgnoreTarget tags let it pick.
		/// </summary>
		public static List<AIVirtualCard> ExecuteTargetFilteringTag(AIVirtualCard owner, IEnumerable<BattleCardBase> selectable, AIVirtualField field, List<int> playPtn)
		{
			var candidates = new List<AIVirtualCard>();
			foreach (BattleCardBase card in selectable)
			{
				AIVirtualCard virtualCard = field.SearchVirtualCard(card);
				if (virtualCard != null)
				{
					candidates.Add(virtualCard);
				}
			}
			var target = owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.Target, true) as TargetTagCollection;
			if (target != null)
			{
				candidates = target.FilteringTargetCards(owner, candidates, playPtn, null);
			}
			var ignore = owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.IgnoreTarget, true) as IgnoreTargetTagCollection;
			if (ignore != null)
			{
				candidates = ignore.FilteringIgnoreTargets(owner, candidates, playPtn, null);
			}
			return candidates;
		}
	}
}
