using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// デッキ編集: the deck set up before the screen opens (one to edit, a copy, a build deck or a
	/// new one of a class), cards put in and taken out under the deck rules of its format, and the
	/// deck saved to the server.
	/// </summary>
	public class DeckCardEditUI : UIBase
	{
		#region The deck to edit, set before the screen opens
		public static string CurrentDeckName;
		public static int CurrentDeckId;
		public static CardBasePrm.ClanType CurrentClassType = CardBasePrm.ClanType.NONE;
		public static Format EditDeckFormat = Format.Rotation;
		/// <summary>The deck came from a deck code or a build deck rather than from the player.</summary>
		public static bool IsCreatedByBuilder;
		/// <summary>The deck is to be filled by the automatic deck maker when the screen opens.</summary>
		public static bool IsCreateAuto;
		/// <summary>A deck whose cards a new deck starts from.</summary>
		public static DeckData CopySrcDeckData;
		/// <summary>A copy takes the source deck's sleeve and leader skin too.</summary>
		public static bool IsCopySkinAndSleeve;

		private static DeckData s_editDeck;
		private static DeckData s_oldDeck;
		private static ConventionDeckList s_conventionDeckList;
		#endregion

		[SerializeField]
		private UILabel _labelDeckName = null;
		[SerializeField]
		private UILabel _labelDeckCardNum = null;
		[SerializeField]
		private UIButton _buttonSave = null;
		private TopBar _topBar;
		[SerializeField]
		private GameObject _shareButton = null;
		/// <summary>The cards the deck may take (the class's and neutral ones), each put in by a tap.</summary>
		[SerializeField]
		private UIGrid _pagingCardGrid = null;
		/// <summary>The deck's cards, a kind each, each taken out by a tap.</summary>
		[SerializeField]
		private UIGrid _deckCardGrid = null;
		[SerializeField]
		private CardListTemplate _cardOriginal = null;
		private PagingCardList _pagingList;
		private PagingCardList _deckList;

		/// <summary>Raised with the number of cards in the deck whenever it changes.</summary>
		public event Action<int> OnChangeDeckCardNum;

		public bool IsLoading { get; private set; }
		/// <summary>The card lists are sliding between pages.</summary>
		public bool IsSliding { get; private set; }
		public bool IsEditState { get; private set; }
		public bool IsBattleRetry { get; set; }
		public bool IsSaving { get; private set; }

		public bool IsShowShareButton
		{
			get { return _isShowShareButton; }
			set
			{
				_isShowShareButton = value;
				if (_shareButton != null)
				{
					_shareButton.SetActive(value);
				}
			}
		}
		private bool _isShowShareButton = true;

		public IFormatBehavior FormatBehavior { get; private set; }
		private CardBundleController _deckBundle;

		/// <summary>The cards of the deck.</summary>
		public CardObjectList SelectionAreaList { get { return _deckBundle.SelectionAreaList; } }

		/// <summary>
		/// Edits the deck (of its format; a tournament's deck list brings the tournament's rules).
		/// </summary>
		public static void SetDeckEditParameter(DeckData deck, ConventionDeckList conventionDeckList = null, bool isEdit = true)
		{
			s_editDeck = deck;
			s_oldDeck = null;
			s_conventionDeckList = conventionDeckList;
			CurrentDeckId = deck.GetDeckID();
			CurrentDeckName = deck.GetDeckName();
			CurrentClassType = (CardBasePrm.ClanType)deck.GetDeckClassID();
			EditDeckFormat = deck.Format;
			IsCreatedByBuilder = false;
			CopySrcDeckData = null;
		}

		/// <summary>
		/// Edits a deck made elsewhere (a deck code, a build deck), saved over oldDeck's place when
		/// given, under deckName when given.
		/// </summary>
		public static void SetBuildDeckEditParameter(DeckData deck, string deckName, DeckData oldDeck)
		{
			s_editDeck = deck;
			s_oldDeck = oldDeck;
			s_conventionDeckList = null;
			CurrentDeckId = oldDeck != null ? oldDeck.GetDeckID() : deck.GetDeckID();
			CurrentDeckName = deckName ?? (oldDeck != null ? oldDeck.GetDeckName() : deck.GetDeckName());
			CurrentClassType = (CardBasePrm.ClanType)deck.GetDeckClassID();
			// edited in its place's format; a deck of no one format (Format.Max) in the deck screens' format
			EditDeckFormat = oldDeck != null ? oldDeck.Format : deck.Format == Format.Max ? Data.CurrentFormat : deck.Format;
			IsCreatedByBuilder = true;
			CopySrcDeckData = null;
		}

		/// <summary>Tells the server whether decks take foil copies first.</summary>
		public static void SendConfigUpdateFoilPreferred(bool isFoilPreferred)
		{
			Data.Load.data._userConfig.IsFoilPreferred = isFoilPreferred;
			ConfigUpdateFoilPreferredTask task = new ConfigUpdateFoilPreferredTask();
			task.SetParameter(isFoilPreferred);
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, result => { }));
		}

		protected override void onOpen()
		{
			base.onOpen();
			Setup();
			if (_topBar == null)
			{
				_topBar = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("MyPage_0014"));
			}
			// the header's back button goes to the deck screens of the deck's format
			_topBar.SetBackButtonEvent(gameObject, FormatBehavior.DeckEditBackScene, null, null);
			_topBar.SetBackButtonActive(true);
			UIManager.GetInstance().OnReadyViewScene();
		}

		private void Awake()
		{
			if (_buttonSave != null)
			{
				EventDelegate.Set(_buttonSave.onClick, () => SaveDeck(null));
			}
		}

		/// <summary>Fills the deck from the parameters set before the screen opened.</summary>
		public void Setup()
		{
			IsLoading = true;
			IsEditState = false;
			Format format = s_editDeck != null && !IsCreatedByBuilder ? s_editDeck.Format : EditDeckFormat;
			FormatBehavior = FormatBehaviorManager.Create(format, s_conventionDeckList);
			_deckBundle = new CardBundleController(FormatBehavior, format, CurrentClassType);
			_deckBundle.CanUseNonPossessionCard = IsCreatedByBuilder && s_oldDeck == null;

			List<int> cards = new List<int>();
			if (CopySrcDeckData != null)
			{
				cards.AddRange(CopySrcDeckData.GetCardIdList());
			}
			else if (s_editDeck != null)
			{
				cards.AddRange(s_editDeck.GetCardIdList());
			}
			_deckBundle.InsertAll(cards);
			if (IsCreateAuto)
			{
				IsCreateAuto = false;
				List<int> filled = AutoDeckCreator.Create(CurrentClassType, GetDeckCardIdList(), format, FormatBehavior);
				_deckBundle.RemoveAll();
				_deckBundle.InsertAll(filled);
			}
			LoadPagingCards(format);
			IsLoading = false;
			IsEditState = true;
			UpdateDeckInfo();
		}

		/// <summary>The cards to pick from: those of the deck's class and neutral ones of its format, held unless the deck may take any.</summary>
		private void LoadPagingCards(Format format)
		{
			if (_cardOriginal == null)
			{
				return;
			}
			_cardOriginal.gameObject.SetActive(false);
			UIBase_CardManager.FilterParameter filter = new UIBase_CardManager.FilterParameter();
			filter.Clans.Add(CurrentClassType);
			filter.Clans.Add(CardBasePrm.ClanType.NEUTRAL);
			filter.Format = format;
			filter.Own = _deckBundle.CanUseNonPossessionCard ? 0 : 1;
			UIBase_CardManager cardManager = UIManager.GetInstance().getUIBase_CardManager();
			List<int> ids = cardManager.SortIDList(cardManager.SelectAllCardIDInConditionMask(filter, FormatBehavior, true, false).ToList(), FormatBehavior.CardMasterId);
			_pagingList = new PagingCardList(_pagingCardGrid.transform, _cardOriginal.gameObject, FormatBehavior);
			_pagingList.Load(ids, false, cards => OnTapCards(_pagingCardGrid, cards, card => InsertCard(card.CardId)));
			_deckList = new PagingCardList(_deckCardGrid.transform, _cardOriginal.gameObject, FormatBehavior);
		}

		private static void OnTapCards(UIGrid grid, List<CardObject> cards, Action<CardObject> onTap)
		{
			foreach (CardObject card in cards)
			{
				CardObject tapped = card;
				card.CardObj.GetComponent<CardListTemplate>().AddColliderToFrame().onClick = g => onTap(tapped);
			}
			grid.Reposition();
		}

		/// <summary>The deck's cards shown again, each with its number of copies.</summary>
		private void LoadDeckCards()
		{
			if (_deckList == null)
			{
				return;
			}
			_deckList.Load(SelectionAreaList.CardList.Select(card => card.CardId).ToList(), false, cards =>
			{
				foreach (CardObject card in cards)
				{
					card.CardObj.GetComponent<CardListTemplate>().SetNum(SelectionAreaList.FindWithCardId(card.CardId).TotalCardNum);
				}
				OnTapCards(_deckCardGrid, cards, card => RemoveCard(card.CardId));
			});
		}

		public CardBundleController GetDeckCardBundle()
		{
			return _deckBundle;
		}

		public List<int> GetDeckCardIdList()
		{
			return _deckBundle.GetCardIdList();
		}

		public int DeckCardNum { get { return _deckBundle.DeckCardNum; } }

		/// <summary>Puts a copy of the card in the deck; the refusal is shown as a short dialog.</summary>
		public CardBundleController.InsertResult InsertCard(int cardId)
		{
			CardBundleController.InsertResult result = _deckBundle.Insert(cardId);
			if (result == CardBundleController.InsertResult.Success)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_IN);
				UpdateDeckInfo();
			}
			return result;
		}

		public bool RemoveCard(int cardId)
		{
			if (!_deckBundle.Remove(cardId))
			{
				return false;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_OUT);
			UpdateDeckInfo();
			return true;
		}

		/// <summary>The deck made of these cards (those the rules take), then onFinish.</summary>
		public void SetAllDeckCards(List<int> cardIds, Action onFinish, float delayTimeMax = 0f)
		{
			_deckBundle.RemoveAll();
			_deckBundle.InsertAll(cardIds);
			UpdateDeckInfo();
			onFinish.Call();
		}

		public void RemoveAllDeckCards()
		{
			_deckBundle.RemoveAll();
			UpdateDeckInfo();
		}

		private void UpdateDeckInfo()
		{
			LoadDeckCards();
			if (_labelDeckName != null)
			{
				_labelDeckName.text = CurrentDeckName ?? string.Empty;
			}
			if (_labelDeckCardNum != null)
			{
				_labelDeckCardNum.text = string.Format("{0}/{1}", DeckCardNum, FormatBehavior.DeckCardNumMax);
			}
			if (OnChangeDeckCardNum != null)
			{
				OnChangeDeckCardNum(DeckCardNum);
			}
		}

		/// <summary>
		/// Saves the deck: the format's own way when it has one, else to the server in the deck's
		/// place (a free place first for a new deck). onFinish tells whether it was saved.
		/// </summary>
		public void SaveDeck(Action<bool> onFinish)
		{
			if (IsSaving || !IsEditState)
			{
				return;
			}
			if (FormatBehavior.DeckSaveFunc != null)
			{
				FormatBehavior.DeckSaveFunc(_deckBundle);
				onFinish.Call(true);
				return;
			}
			if (DeckCardNum > FormatBehavior.DeckSavableCardNumMax)
			{
				onFinish.Call(false);
				return;
			}
			StartCoroutine(SaveDeckCoroutine(onFinish));
		}

		private IEnumerator SaveDeckCoroutine(Action<bool> onFinish)
		{
			IsSaving = true;
			bool isSuccess = true;
			if (CurrentDeckId <= 0)
			{
				EmptyDeckInfoTask emptyTask = new EmptyDeckInfoTask();
				emptyTask.SetParameter(_deckBundle.Format);
				isSuccess = false;
				yield return Toolbox.NetworkManager.Connect(emptyTask, result => isSuccess = true);
				if (isSuccess && Data.EmptyDeckInfo.CanDeckCreate)
				{
					CurrentDeckId = Data.EmptyDeckInfo.EmptyDeckID;
				}
				else
				{
					isSuccess = false;
				}
			}
			if (isSuccess)
			{
				DeckData source = s_oldDeck ?? s_editDeck ?? (IsCopySkinAndSleeve ? CopySrcDeckData : null);
				long sleeveId = source != null ? source.GetDeckSleeveID() : 0;
				int skinId = source != null ? source.GetRawSkinId() : 0;
				string name = string.IsNullOrEmpty(CurrentDeckName) ? SystemText.Get("Nt_DeckEdit_052") : CurrentDeckName;
				int deckType = source != null ? source.GetDeckType() : (int)GenerateDeckCodeTask.SubmitDeckType.NORMAL;
				DeckUpdateTask task = new DeckUpdateTask();
				task.SetParameter(CurrentDeckId, (int)CurrentClassType, skinId, false, null, sleeveId, name, false,
					GetDeckCardIdList().ToArray(), _deckBundle.Format, deckType);
				isSuccess = false;
				yield return Toolbox.NetworkManager.Connect(task, result => isSuccess = true);
				if (isSuccess)
				{
					CurrentDeckName = name;
				}
			}
			IsSaving = false;
			onFinish.Call(isSuccess);
		}
	}
}
