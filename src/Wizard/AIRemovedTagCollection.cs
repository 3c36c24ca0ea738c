/*
 * Records removed tags by the remover's side and index rather than by reference. A record
 * therefore matches any card with the same side and index, and RemoveTagFromCard uses this to
 * remove the tags again from such a card.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIRemovedTagInformation
	{
		public int CardIndex { get; private set; }

		public bool IsAlly { get; private set; }

		public AIPlayTag Tag;

		public AIRemovedTagInformation(AIVirtualCard remover, AIPlayTag tag)
		{
			CardIndex = remover.CardIndex;
			IsAlly = remover.IsAlly;
			Tag = tag;
		}
	}

	public class AIRemovedTagCollection
	{
		public List<AIRemovedTagInformation> AllList;

		public AIRemovedTagCollection()
		{
			AllList = null;
		}

		/// <summary>
		/// A null list stays null. Otherwise the list itself is copied, but the
		/// AIRemovedTagInformation entries are shared with the original.
		/// </summary>
		public AIRemovedTagCollection Clone()
		{
			AIRemovedTagCollection clone = new AIRemovedTagCollection();
			if (AllList != null)
			{
				clone.AllList = new List<AIRemovedTagInformation>(AllList);
			}
			return clone;
		}

		public void Add(AIRemovedTagInformation info)
		{
			// AllList starts null, so the list returned by AddElementToList is always stored back.
			AllList = AIParamQuery.AddElementToList(info, AllList, false);
		}

		/// <summary>
		/// Removes the tag of every matching record, in list order, through the card's own field.
		/// </summary>
		public void RemoveTagFromCard(AIVirtualCard card)
		{
			if (AllList == null || AllList.Count <= 0)
			{
				return;
			}
			AIVirtualField selfField = card.SelfField;
			for (int i = 0; i < AllList.Count; i++)
			{
				AIRemovedTagInformation removedTagInfo = AllList[i];
				if (removedTagInfo.IsAlly == card.IsAlly && removedTagInfo.CardIndex == card.CardIndex)
				{
					AIRemoveTagUtility.RemoveTagWithUpdatingFieldCardList(card, removedTagInfo.Tag, selfField);
				}
			}
		}

		/// <summary>
		/// Resets to null, the same state the constructor leaves.
		/// </summary>
		public void ClearAll()
		{
			if (AllList != null)
			{
				AllList.Clear();
				AllList = null;
			}
		}
	}
}
