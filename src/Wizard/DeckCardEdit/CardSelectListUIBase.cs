using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>The screens built on the card selection lists.</summary>
	public enum CardSelectListType
	{
		DeckEdit,
		CardDestruct,
	}

	/// <summary>
	/// A screen of two card lists, a page of cards to pick from and the picked cards: picking and
	/// putting back, the filter menus of both lists, and the page shown again after a change.
	/// </summary>
	public class CardSelectListUIBase : UIBase
	{
		/// <summary>Dragging cards between the lists.</summary>
		public class StateCardDrag
		{
			/// <summary>Cards under maintenance may be dragged too.</summary>
			public bool IsDraggableMaintenance;
		}

		/// <summary>Editing the picked cards.</summary>
		public class StateEdit
		{
			private readonly CardSelectListUIBase _owner;

			public StateEdit(CardSelectListUIBase owner)
			{
				_owner = owner;
			}

			/// <summary>The picked cards' list back to its top.</summary>
			public void ResetScroll()
			{
				if (_owner._selectionScrollView != null)
				{
					_owner._selectionScrollView.ResetPosition();
				}
			}
		}

		[SerializeField]
		protected Transform _parentSelectionObj;
		[SerializeField]
		protected Transform m_parentPagingObj;
		[SerializeField]
		protected UITexture m_sleeveOriginal;
		[SerializeField]
		protected GameObject m_cardInfoOriginal;
		[SerializeField]
		protected FilterController _selectCardFilter;
		[SerializeField]
		protected FilterController _pagingFilter;
		[SerializeField]
		protected UILabel _redetherNum;
		[SerializeField]
		protected UIScrollView _selectionScrollView;
		[SerializeField]
		protected GameObject _detailRoot;

		protected CardSelectListType m_SelectListType;
		protected CardBundleControllerBase _cardBundle;
		protected StateCardDrag _stateCardDrag = new StateCardDrag();
		protected StateEdit _stateEdit;
		/// <summary>Several copies of one card may be picked.</summary>
		protected bool _enableSelectSameKindCardNum = true;
		protected bool _isSelectableSpotCard;
		protected bool _isSlideEnd = true;
		protected List<string> _resourcePathList = new List<string>();

		public bool IsSetup { get; protected set; }
		public bool IsLoading { get; protected set; }
		public Format Format { get; private set; }

		protected CardBundleControllerBase SelectionAreaCardBundle
		{
			get { return _cardBundle; }
			set { _cardBundle = value; }
		}

		protected CardObjectList SelectionAreaList
		{
			get { return _cardBundle.SelectionAreaList; }
		}

		protected override void onOpen()
		{
			base.onOpen();
			if (_cardBundle != null)
			{
				_cardBundle.OnCreatePagingCard -= ListenPagingCards;
				_cardBundle.OnCreatePagingCard += ListenPagingCards;
			}
		}

		/// <summary>A tap on a card of the page picks one copy of it.</summary>
		private void ListenPagingCards()
		{
			foreach (CardObject card in _cardBundle.PagingList.CardList)
			{
				CardObject tapped = card;
				if (card.CardObj != null)
				{
					UIEventListener.Get(card.CardObj).onClick = g => InsertToSelectionArea(tapped);
				}
			}
		}

		protected void InitializeBase(Format format)
		{
			Format = format;
			_stateEdit = new StateEdit(this);
		}

		/// <summary>The effects the screen plays; none beyond the common ones.</summary>
		protected List<string> GetEffectAssetPathList()
		{
			return new List<string>();
		}

		protected void SetupEffect(Action onEnd)
		{
			onEnd.Call();
		}

		/// <summary>The lists stand still and take taps.</summary>
		protected void SetupState()
		{
			_isSlideEnd = true;
			IsLoading = false;
		}

		protected void SetupSimpleDetail()
		{
			HideDetail();
		}

		protected void HideDetail()
		{
			if (_detailRoot != null)
			{
				_detailRoot.SetActive(false);
			}
		}

		protected void OnFinishFadeIn()
		{
			IsSetup = false;
		}

		/// <summary>
		/// Opens a filter menu in a dialog; closing it applies it, the paging filter to the cards
		/// to pick from and the other to the picked cards.
		/// </summary>
		protected void ShowFilterMenu(FilterController filter, string title)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(title);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			Transform home = filter.transform.parent;
			dialog.SetObj(filter.gameObject);
			filter.Show();
			dialog.OnClose += () =>
			{
				filter.Hide();
				filter.transform.parent = home;
				UIBase_CardManager.FilterParameter param = filter.GetFilterParameter(new UIBase_CardManager.FilterParameter());
				if (filter == _pagingFilter)
				{
					_cardBundle.FilterParameter = param;
					FetchPagingCard(true);
				}
				else
				{
					SelectionAreaList.ApplyFilter(param);
				}
			};
		}

		public virtual int InsertToSelectionArea(CardObject card)
		{
			if (!_enableSelectSameKindCardNum && card != null && SelectionAreaList.FindWithCardId(card.CardId) != null)
			{
				return -1;
			}
			return _cardBundle.InsertToSelectionArea(card);
		}

		public virtual int RemoveFromSelectionArea(CardObject card)
		{
			return _cardBundle.RemoveFromSelectionArea(card);
		}

		/// <summary>Shows the numbers of the cards again; true when the page had to be made again.</summary>
		protected virtual bool AccordCardInfo()
		{
			_cardBundle.UpdatePagingCardInfo();
			return false;
		}

		/// <summary>Makes the page again (the first one when asked).</summary>
		protected void FetchPagingCard(bool isResetPage)
		{
			_cardBundle.LoadPagingCard(isResetPage ? 0 : _cardBundle.CurrentPage, true, false);
		}

		/// <summary>A card held down: the screens show its detail.</summary>
		public virtual void OnLongPressedCard(CardObject card)
		{
		}
	}
}
