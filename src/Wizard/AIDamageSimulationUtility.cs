/*
 * Works out the damage a card takes after the ModifyDamage tags of every living leader and in-play
 * card have changed it. A tag's value is added only when the tag's own condition holds and its
 * filters, read from the holder's side, match the damaged card. The total is floored at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Changes to the damage a card deals, from ModifyDamage tags of the cards in play.
	/// </summary>
	public static class AIDamageSimulationUtility
	{
		public static int CalcDamageModifier(AIVirtualField field, AIVirtualCard card, List<int> playPtn, AISituationInfo situation, int damage)
		{
			List<AIVirtualCard> holders = field.CardListSet.BothClassAndInplayCards;
			int result = damage;
			for (int i = 0; i < holders.Count; i++)
			{
				AIVirtualCard holder = holders[i];
				if (holder.IsDead || !holder.TagCollectionContainer.HasTag(AIPlayTagType.ModifyDamage))
				{
					continue;
				}
				TagCollection tags = holder.TagCollectionContainer.GetTagCollection(AIPlayTagType.ModifyDamage);
				for (int j = 0; j < tags.TagList.Count; j++)
				{
					AIPlayTag tag = tags.TagList[j];
					// The cast gives null when a tag's argument is not the filters-and-value kind,
					// and such a tag is skipped.
					var argument = tag.ArgumentExpressions as AIFiltersAndValueArgument;
					if (tag.Type == AIPlayTagType.ModifyDamage && argument != null && tag.CheckCondition(holder, playPtn, field, situation)
						&& AIFilteringUtility.CheckMatchTargetFiltering(card, null, argument.Filters, playPtn, holder, situation))
					{
						result += argument.GetValue(holder, playPtn, situation);
					}
				}
			}
			// Tags can lower damage below zero, e.g. base 3 plus a tag worth -5 gives -2, which is
			// returned as 0.
			return Mathf.Max(0, result);
		}
	}
}
