using System.Collections.Generic;
using System.Linq;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// The kinds of card of a bundle in order, each with its number of copies; a filter hides
	/// kinds without taking them out.
	/// </summary>
	public class CardObjectList
	{
		private readonly List<CardObject> _cardList = new List<CardObject>();
		private UIBase_CardManager.FilterParameter _filter;

		/// <summary>Every kind, filtered or not.</summary>
		public List<CardObject> CardList { get { return _cardList; } }

		/// <summary>The kinds the filter lets through.</summary>
		public List<CardObject> FilteredCardList
		{
			get
			{
				if (_filter == null)
				{
					return new List<CardObject>(_cardList);
				}
				return _cardList.Where(card => _filter.IsMatch(card.Parameter)).ToList();
			}
		}

		public int Count { get { return FilteredCardList.Count; } }

		/// <summary>The number of kinds, whatever the filter.</summary>
		public int CountKindNoFilter { get { return _cardList.Count; } }

		/// <summary>The number of copies of every kind, whatever the filter.</summary>
		public int TotalCardNum { get { return _cardList.Sum(card => card.TotalCardNum); } }

		/// <summary>Copies of every kind, whatever the filter.</summary>
		public int CountSum { get { return TotalCardNum; } }

		/// <summary>Card id to number of copies.</summary>
		public Dictionary<int, int> DictCardIdNum
		{
			get { return _cardList.ToDictionary(card => card.CardId, card => card.TotalCardNum); }
		}

		public CardObject FindWithObject(UnityEngine.GameObject cardObj)
		{
			return cardObj == null ? null : _cardList.Find(card => card.CardObj == cardObj);
		}

		/// <summary>Takes every kind out, destroying the objects showing them.</summary>
		public void DestroyAll()
		{
			foreach (CardObject card in _cardList)
			{
				if (card.CardObj != null)
				{
					UnityEngine.Object.Destroy(card.CardObj);
				}
			}
			_cardList.Clear();
		}

		public CardObject FindWithCardId(int cardId)
		{
			return _cardList.Find(card => card.CardId == cardId);
		}

		public CardObject FindWithIndex(int index)
		{
			List<CardObject> list = FilteredCardList;
			return index >= 0 && index < list.Count ? list[index] : null;
		}

		public int IndexOf(CardObject card)
		{
			return _cardList.IndexOf(card);
		}

		public void Add(CardObject card)
		{
			_cardList.Add(card);
		}

		public bool Remove(CardObject card)
		{
			return _cardList.Remove(card);
		}

		public void Clear()
		{
			_cardList.Clear();
		}

		/// <summary>Orders the kinds by cost, then id, as the lists show cards.</summary>
		public void Sort()
		{
			_cardList.Sort((a, b) =>
			{
				int cost = a.Parameter.Cost.CompareTo(b.Parameter.Cost);
				return cost != 0 ? cost : a.CardId.CompareTo(b.CardId);
			});
		}

		public void ApplyFilter(UIBase_CardManager.FilterParameter filter)
		{
			_filter = filter;
			foreach (CardObject card in _cardList)
			{
				if (card.CardObj != null)
				{
					card.CardObj.SetActive(filter == null || filter.IsMatch(card.Parameter));
				}
			}
		}

		/// <summary>Each copy's card id, as a deck lists them.</summary>
		public List<int> GetCardIdList()
		{
			return _cardList.SelectMany(card => Enumerable.Repeat(card.CardId, card.TotalCardNum)).ToList();
		}
	}
}
