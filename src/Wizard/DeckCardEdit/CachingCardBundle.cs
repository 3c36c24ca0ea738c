using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// The cards of a paged card list, each made once and kept while the list lives: a page shows
	/// the cards of its ids, and the cards made for other pages wait hidden to be shown again.
	/// </summary>
	public class CachingCardBundle
	{
		private readonly CardCreatorBase _creator;
		private readonly Transform _parent;
		private readonly UITexture _sleeveOriginal;
		private readonly float _scale;
		private readonly IFormatBehavior _formatBehavior;
		private readonly bool _isDisplaySpotCard;

		private readonly Dictionary<int, CardObject> _cache = new Dictionary<int, CardObject>();
		private readonly CardObjectList _pageList = new CardObjectList();

		private float _newLabelDisplayTime = float.MaxValue;
		private bool _isNewLabelDisplayForever;
		private float _newLabelShownTime;

		/// <summary>Raised once for each card made, before it is shown.</summary>
		public event Action<CardObject> OnCreateCard;

		public CachingCardBundle(CardCreatorBase creator, Transform parent, UITexture sleeveOriginal, float scale, IFormatBehavior formatBehavior, bool isDisplaySpotCard)
		{
			_creator = creator;
			_parent = parent;
			_sleeveOriginal = sleeveOriginal;
			_scale = scale;
			_formatBehavior = formatBehavior;
			_isDisplaySpotCard = isDisplaySpotCard;
		}

		/// <summary>The kinds of card the page shows.</summary>
		public int CountKind { get { return _pageList.CountKindNoFilter; } }

		/// <summary>The objects of the page's cards, in the page's order.</summary>
		public List<GameObject> ObjectList
		{
			get { return _pageList.CardList.Select(card => card.CardObj).ToList(); }
		}

		public CardObject FindWithCardId(int cardId)
		{
			return _pageList.FindWithCardId(cardId);
		}

		public CardObject FindWithIndex(int index)
		{
			return _pageList.FindWithIndex(index);
		}

		/// <summary>The card's place in the page, or -1.</summary>
		public int IndexOf(CardObject card)
		{
			return _pageList.IndexOf(card);
		}

		/// <summary>
		/// Makes the cards of the ids ahead of their pages (shuffled when asked), without showing
		/// them in the page; created gets them all.
		/// </summary>
		public void Load(List<int> cardIds, bool shouldShuffle, Action<List<UIBase_CardManager.CardObjData>> created)
		{
			IEnumerable<int> ids = shouldShuffle ? cardIds.OrderBy(id => UnityEngine.Random.value) : cardIds;
			List<UIBase_CardManager.CardObjData> list = new List<UIBase_CardManager.CardObjData>();
			foreach (int cardId in ids)
			{
				CardObject card = GetOrCreate(cardId);
				CardParameter parameter = card.Parameter;
				UIBase_CardManager.CardObjData data = new UIBase_CardManager.CardObjData();
				data.ids = cardId;
				data.CardObj = card.CardObj;
				data.Names = parameter.CardName;
				data.Cost = parameter.Cost.ToString();
				data.Atks = parameter.Atk.ToString();
				data.lifes = parameter.Life.ToString();
				list.Add(data);
			}
			if (created != null)
			{
				created(list);
			}
		}

		/// <summary>
		/// Shows the cards of the ids as the page (sorted as the lists sort, newest first with
		/// isNewSort) and hides the others: onCreateSleeve runs once the page holds them, then
		/// each card goes to onEachCard, then onCreated runs. Cards of grayCardIds are drawn greyed;
		/// a card's new mark shows for newLabelDisplayTime seconds, or for good.
		/// </summary>
		public void CreateCards(List<int> cardIds, List<int> grayCardIds, bool isShowNum, bool isActive, Action onCreateSleeve, Action onCreated,
			Action<CardObject> onEachCard = null, float newLabelDisplayTime = float.MaxValue, bool IsDisplayForever = false, bool isNewSort = false)
		{
			List<int> ids = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardIds, _formatBehavior.CardMasterId, isNewSort);
			foreach (CardObject card in _pageList.CardList)
			{
				if (card.CardObj != null && !ids.Contains(card.CardId))
				{
					card.CardObj.SetActive(false);
				}
			}
			_pageList.Clear();
			foreach (int cardId in ids)
			{
				_pageList.Add(GetOrCreate(cardId));
			}

			if (onCreateSleeve != null)
			{
				onCreateSleeve();
			}

			_newLabelDisplayTime = newLabelDisplayTime;
			_isNewLabelDisplayForever = IsDisplayForever;
			_newLabelShownTime = Time.time;
			foreach (CardObject card in _pageList.CardList)
			{
				card.CardObj.SetActive(isActive);
				CardListTemplate template = card.CardObj.GetComponent<CardListTemplate>();
				if (template != null)
				{
					if (isShowNum)
					{
						template.ShowNum();
					}
					else
					{
						template.HideNum();
					}
					if (grayCardIds != null && grayCardIds.Contains(card.CardId))
					{
						template.AttachGrayShader();
					}
					if (template._newLabel != null)
					{
						template._newLabel.gameObject.SetActive(GameMgr.GetIns().GetDataMgr().IsNewCard(card.CardId));
					}
				}
				if (onEachCard != null)
				{
					onEachCard(card);
				}
			}

			if (onCreated != null)
			{
				onCreated();
			}
		}

		/// <summary>
		/// The frame's work: puts the loaded pictures on their cards, and takes the new marks off
		/// once their time is up.
		/// </summary>
		public void UpdateCardCreator()
		{
			_creator.Update();
			if (_isNewLabelDisplayForever || Time.time - _newLabelShownTime < _newLabelDisplayTime)
			{
				return;
			}
			foreach (CardObject card in _pageList.CardList)
			{
				CardListTemplate template = card.CardObj != null ? card.CardObj.GetComponent<CardListTemplate>() : null;
				if (template != null && template._newLabel != null)
				{
					template._newLabel.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>Destroys every card made.</summary>
		public void DestroyAll()
		{
			foreach (CardObject card in _cache.Values)
			{
				if (card.CardObj != null)
				{
					UnityEngine.Object.Destroy(card.CardObj);
				}
			}
			_cache.Clear();
			_pageList.Clear();
			_creator.Clear();
		}

		private CardObject GetOrCreate(int cardId)
		{
			CardObject card;
			if (_cache.TryGetValue(cardId, out card) && card.CardObj != null)
			{
				return card;
			}
			GameObject obj = _creator.Create(cardId, _parent, _sleeveOriginal, _scale, _formatBehavior);
			if (!_isDisplaySpotCard)
			{
				CardListTemplate template = obj.GetComponent<CardListTemplate>();
				if (template != null && template._spotCardNumLabel != null)
				{
					template._spotCardNumLabel.gameObject.SetActive(false);
					template._spotCardNumLabel = null;
				}
			}
			card = new CardObject(cardId, _formatBehavior, obj);
			_cache[cardId] = card;
			if (OnCreateCard != null)
			{
				OnCreateCard(card);
			}
			return card;
		}
	}
}
