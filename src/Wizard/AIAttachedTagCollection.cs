using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Tags cards have given other cards. The AI keeps one for the real battle, so the tags can be
	/// given again to every field it builds; each card keeps one of what it received.
	/// </summary>
	public class AIAttachedTagCollection
	{
		private readonly List<AIAttachedTagInformation> _informationList = new List<AIAttachedTagInformation>();

		public List<AIAttachedTagInformation> InformationList
		{
			get { return _informationList; }
		}

		public int Count
		{
			get { return _informationList.Count; }
		}

		public AIAttachedTagCollection Clone()
		{
			var clone = new AIAttachedTagCollection();
			clone._informationList.AddRange(_informationList);
			return clone;
		}

		public void AddAttachedTagInformation(AIAttachedTagInformation info)
		{
			if (info != null && info.Tag != null)
			{
				_informationList.Add(info);
			}
		}

		public void Clear()
		{
			_informationList.Clear();
		}

		/// <summary>
		/// Gives every recorded tag to its receiver on the field, if the receiver is there.
		/// </summary>
		public void ApplyToField(AIVirtualField field)
		{
			List<AIVirtualCard> cards = field.CardListSet.AllReferableCards;
			for (int i = 0; i < _informationList.Count; i++)
			{
				AIAttachedTagInformation info = _informationList[i];
				for (int j = 0; j < cards.Count; j++)
				{
					if (info.IsReceiver(cards[j]) && !cards[j].IsIndependent)
					{
						cards[j].TagCollectionContainer.AttachTag(info, cards[j]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Takes back from the owner the tags that last until the turn's end.
		/// </summary>
		public void RemoveAttachTagAtTurnEnd(AIVirtualCard owner, AIVirtualField field)
		{
			for (int i = _informationList.Count - 1; i >= 0; i--)
			{
				AIAttachedTagInformation info = _informationList[i];
				if (info.RemoveTiming != AIScriptTokenArgType.WHEN_TURNEND)
				{
					continue;
				}
				_informationList.RemoveAt(i);
				if (info.IsReceiver(owner))
				{
					AIRemoveTagUtility.RemoveTagWithUpdatingFieldCardList(owner, info.Tag, field);
				}
			}
		}

		/// <summary>
		/// Forgets the tags that lasted until the end of the turn that just ended.
		/// </summary>
		public void RemoveTurnEndInformation()
		{
			_informationList.RemoveAll(info => info.RemoveTiming == AIScriptTokenArgType.WHEN_TURNEND);
		}
	}
}
