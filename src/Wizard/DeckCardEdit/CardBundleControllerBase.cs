using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// The two card bundles of a card selection screen: the page of cards to pick from (the
	/// cards the filter lets through, a page at a time) and the selection area the picked cards
	/// go to, no more copies of a card than the player owns.
	/// </summary>
	public class CardBundleControllerBase
	{
		public const int PAGE_CARD_NUM = 8;

		protected readonly Transform _parentDeck;
		protected readonly Transform _parentPage;
		protected readonly UITexture _sleeveOriginal;
		protected readonly GameObject _cardInfoOriginal;
		protected readonly IFormatBehavior _formatBehavior;
		protected readonly bool _isIncludingSpotCard;
		protected readonly bool _isSelectableSpotCard;
		protected readonly bool _isHideZeroSpotCardNum;

		protected UIBase_CardManager.FilterParameter _filter = new UIBase_CardManager.FilterParameter();
		private List<int> _filteredIdListCache;

		public CardObjectList SelectionAreaList { get; private set; }
		public PagingCardList PagingList { get; private set; }
		public bool IsReady { get; protected set; }
		public int CurrentPage { get; protected set; }
		public int MaxPage { get; protected set; }

		/// <summary>Raised when the cards of a page have been made.</summary>
		public event Action OnCreatePagingCard;

		public UIBase_CardManager.FilterParameter FilterParameter
		{
			get { return _filter; }
			set
			{
				_filter = value ?? new UIBase_CardManager.FilterParameter();
				InvalidateFilteredIdListCache();
			}
		}

		public CardBundleControllerBase(Transform parentDeck, Transform parentPage, UITexture sleeveOriginal, GameObject cardInfoOriginal, IFormatBehavior formatBehavior, bool isIncludingSpotCard, bool isSelectableSpotCard, bool isHideZeroSpotCardNum, bool isDablicateDeckParentAndPageParent)
		{
			_parentDeck = parentDeck;
			_parentPage = isDablicateDeckParentAndPageParent ? parentDeck : parentPage;
			_sleeveOriginal = sleeveOriginal;
			_cardInfoOriginal = cardInfoOriginal;
			_formatBehavior = formatBehavior;
			_isIncludingSpotCard = isIncludingSpotCard;
			_isSelectableSpotCard = isSelectableSpotCard;
			_isHideZeroSpotCardNum = isHideZeroSpotCardNum;
			SelectionAreaList = new CardObjectList();
			PagingList = new PagingCardList(_parentPage, cardInfoOriginal, formatBehavior);
		}

		/// <summary>The cards the filter lets through, in the order the lists show cards.</summary>
		protected virtual List<int> GetFilteringIDList(IFormatBehavior formatBehavior)
		{
			if (_filteredIdListCache == null)
			{
				UIBase_CardManager cardManager = UIManager.GetInstance().getUIBase_CardManager();
				List<int> ids = cardManager.SelectAllCardIDInConditionMask(_filter, formatBehavior, _isIncludingSpotCard, false).ToList();
				_filteredIdListCache = cardManager.SortIDList(ids, formatBehavior.CardMasterId, _filter.SortNew);
			}
			return _filteredIdListCache;
		}

		/// <summary>The cards owned changed: the filtered cards are found again.</summary>
		public void InvalidateFilteredIdListCache()
		{
			_filteredIdListCache = null;
		}

		/// <summary>Makes the cards of the page (clamped to the pages there are).</summary>
		public void LoadPagingCard(int pageNum, bool useNoCacheBuffer, bool isForceCreateCache)
		{
			if (useNoCacheBuffer || isForceCreateCache)
			{
				InvalidateFilteredIdListCache();
			}
			List<int> ids = GetFilteringIDList(_formatBehavior);
			MaxPage = Math.Max(0, (ids.Count - 1) / PAGE_CARD_NUM);
			CurrentPage = Mathf.Clamp(pageNum, 0, MaxPage);
			PagingList.Load(ids.Skip(CurrentPage * PAGE_CARD_NUM).Take(PAGE_CARD_NUM).ToList(), false, created =>
			{
				UpdatePagingCardInfo();
				if (OnCreatePagingCard != null)
				{
					OnCreatePagingCard();
				}
			});
		}

		/// <summary>Shows the numbers of every card of the page again.</summary>
		public void UpdatePagingCardInfo()
		{
			foreach (CardObject card in PagingList.CardList)
			{
				UpdateCardInfo(card);
			}
		}

		/// <summary>Copies of the card picked (with spot cards when asked).</summary>
		public int CountCardNumInSelectionArea(int cardId, bool isIncludingSpotCard)
		{
			CardObject card = SelectionAreaList.FindWithCardId(cardId);
			if (card == null)
			{
				return 0;
			}
			return isIncludingSpotCard ? card.TotalCardNum : card.MainCardNum;
		}

		/// <summary>
		/// Picks one more copy of the card if the player owns one more; its index in the
		/// selection area, or -1.
		/// </summary>
		public virtual int InsertToSelectionArea(CardObject card)
		{
			if (card == null)
			{
				return -1;
			}
			int owned = _formatBehavior.GetPossessionCardNum(card.CardId, false);
			int spot = _isSelectableSpotCard ? _formatBehavior.GetPossessionCardNum(card.CardId, true) - owned : 0;
			CardObject picked = SelectionAreaList.FindWithCardId(card.CardId);
			int mainNum = picked == null ? 0 : picked.MainCardNum;
			int subNum = picked == null ? 0 : picked.SubCardNum;
			if (mainNum >= owned && subNum >= spot)
			{
				return -1;
			}
			if (picked == null)
			{
				picked = new CardObject(card.CardId, _formatBehavior);
				SelectionAreaList.Add(picked);
				SelectionAreaList.Sort();
			}
			if (mainNum < owned)
			{
				picked.MainCardNum++;
			}
			else
			{
				picked.SubCardNum++;
			}
			UpdateCardInfo(card);
			return SelectionAreaList.IndexOf(picked);
		}

		/// <summary>
		/// Takes one copy of the card out of the selection area: the index of the kind left, -1
		/// when none was picked, -2 when its last copy went.
		/// </summary>
		public virtual int RemoveFromSelectionArea(CardObject card)
		{
			CardObject picked = card == null ? null : SelectionAreaList.FindWithCardId(card.CardId);
			if (picked == null)
			{
				return -1;
			}
			if (picked.SubCardNum > 0)
			{
				picked.SubCardNum--;
			}
			else
			{
				picked.MainCardNum--;
			}
			int result;
			if (picked.TotalCardNum <= 0)
			{
				SelectionAreaList.Remove(picked);
				if (picked.CardObj != null)
				{
					UnityEngine.Object.Destroy(picked.CardObj);
				}
				result = -2;
			}
			else
			{
				result = SelectionAreaList.IndexOf(picked);
			}
			CardObject pageCard = PagingList.CardList.Find(c => c.CardId == card.CardId);
			if (pageCard != null)
			{
				UpdateCardInfo(pageCard);
			}
			return result;
		}

		/// <summary>Shows the card's numbers; each screen shows its own.</summary>
		protected virtual void UpdateCardInfo(CardObject card)
		{
		}
	}

	/// <summary>The cards of one page of a card list, each made from the card original.</summary>
	public class PagingCardList
	{
		private readonly Transform _parent;
		private readonly GameObject _cardOriginal;
		private readonly IFormatBehavior _formatBehavior;

		public List<CardObject> CardList { get; private set; }

		public PagingCardList(Transform parent, GameObject cardOriginal, IFormatBehavior formatBehavior)
		{
			_parent = parent;
			_cardOriginal = cardOriginal;
			_formatBehavior = formatBehavior;
			CardList = new List<CardObject>();
		}

		/// <summary>Makes the cards (shuffled when asked) in place of the last ones, then created.</summary>
		public void Load(List<int> cardIds, bool shouldShuffle, Action<List<CardObject>> created)
		{
			foreach (CardObject old in CardList)
			{
				if (old.CardObj != null)
				{
					UnityEngine.Object.Destroy(old.CardObj);
				}
			}
			CardList = new List<CardObject>();
			List<int> ids = shouldShuffle ? cardIds.OrderBy(id => UnityEngine.Random.value).ToList() : cardIds;
			foreach (int cardId in ids)
			{
				GameObject obj = null;
				if (_cardOriginal != null)
				{
					obj = UnityEngine.Object.Instantiate(_cardOriginal);
					obj.transform.parent = _parent;
					obj.transform.localScale = Vector3.one;
					obj.SetActive(true);
					CardListTemplate template = obj.GetComponent<CardListTemplate>();
					if (template != null)
					{
						template.SetId(cardId);
					}
				}
				CardList.Add(new CardObject(cardId, _formatBehavior, obj));
			}
			if (created != null)
			{
				created(CardList);
			}
		}
	}
}
