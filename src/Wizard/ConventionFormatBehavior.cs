/*
 * Wraps the default behaviour of a format and forwards almost every member to it, so a convention
 * deck follows that format's size, copy and card rules. Only the deck-edit switches differ: saving
 * the last deck, first tips, the auto-create button and crafting are forced off, and
 * IsConventionMode is forced on. The convention deck list given at construction is kept for the
 * screens that work with it.
 */
using System;
using System.Collections.Generic;
using Wizard.DeckCardEdit;

namespace Wizard
{
	/// <summary>
	/// The rules of a deck of a convention: the format's own rules (deck size, copies, cards), in
	/// convention mode. A convention's decks are entered for it, so the deck screens neither craft
	/// cards, nor make decks automatically, nor keep the deck as the last one chosen.
	/// </summary>
	public class ConventionFormatBehavior : IFormatBehavior
	{
		/// <summary>
		/// This is picked once in the constructor and never replaced, so every forwarded value
		/// reflects the format given then.
		/// </summary>
		private readonly IFormatBehavior _formatBehavior;

		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		public ConventionDeckList ConventionDeckList { get; private set; }

		public ConventionFormatBehavior(Format format, ConventionDeckList conventionDeckList)
		{
			_formatBehavior = FormatBehaviorManager.GetDefaultBehaviour(format);
			ConventionDeckList = conventionDeckList;
		}

		public string Name => _formatBehavior.Name;
		public string SmallIconSpriteName => _formatBehavior.SmallIconSpriteName;
		public CardMaster.CardMasterId CardMasterId => _formatBehavior.CardMasterId;
		public GenerateDeckCodeTask.SubmitDeckType DeckCodeType => _formatBehavior.DeckCodeType;
		public bool ExistsRestrictedCard => _formatBehavior.ExistsRestrictedCard;
		public List<int> SortedDeckUsableCardList => _formatBehavior.SortedDeckUsableCardList;
		public int DeckCardNumMin => _formatBehavior.DeckCardNumMin;
		public int DeckCardNumMax => _formatBehavior.DeckCardNumMax;
		public int DeckSameKindCardNumMax => _formatBehavior.DeckSameKindCardNumMax;
		public int DeckSavableCardNumMax => _formatBehavior.DeckSavableCardNumMax;
		public bool IsShowDeckName => _formatBehavior.IsShowDeckName;
		public bool IsEmphasizeDeckCardShortage => _formatBehavior.IsEmphasizeDeckCardShortage;
		public bool IsEmphasizeDeckCardOverage => _formatBehavior.IsEmphasizeDeckCardOverage;
		/// <summary>
		/// These fixed values are not forwarded. They are the only places where a convention deck
		/// behaves differently from its underlying format.
		/// </summary>
		public bool IsSavableLastSelectDeck => false;
		public bool IsShowFirstTipsAtDeckEdit => false;
		public bool IsShowAutoDeckCreateButtonAtDeckEdit => false;
		public bool IsCraftableCardAtDeckEdit => false;
		public UIManager.ViewScene DeckEditBackScene => _formatBehavior.DeckEditBackScene;
		public Action<CardBundleController> DeckSaveFunc => _formatBehavior.DeckSaveFunc;
		public List<CardSetName> AvailableCardSetNameList => _formatBehavior.AvailableCardSetNameList;
		public bool IsShowPrizeCardSetFilter => _formatBehavior.IsShowPrizeCardSetFilter;
		public bool IsShowPhantomCardSetFilter => _formatBehavior.IsShowPhantomCardSetFilter;
		public bool IsShowFormatFilter => _formatBehavior.IsShowFormatFilter;
		public bool IsShowFavoriteFilter => _formatBehavior.IsShowFavoriteFilter;
		public bool IsShowSpotCardFilter => _formatBehavior.IsShowSpotCardFilter;
		public bool IsConventionMode => true;

		public bool IsEnableDeckShareButton(int cardNum, int cardNumMax) => _formatBehavior.IsEnableDeckShareButton(cardNum, cardNumMax);

		/// <summary>
		/// The card pool and the possession counts come straight from the format's behaviour;
		/// convention mode does not change them.
		/// </summary>
		public IDictionary<int, int> GetCardPool(bool isIncludingSpotCard)
		{
			return _formatBehavior.GetCardPool(isIncludingSpotCard);
		}

		public Dictionary<int, int> ClonePossessionCardDictionary(bool isIncludingSpotCard)
		{
			return _formatBehavior.ClonePossessionCardDictionary(isIncludingSpotCard);
		}

		public int GetPossessionCardNum(int cardId, bool isIncludingSpotCard)
		{
			return _formatBehavior.GetPossessionCardNum(cardId, isIncludingSpotCard);
		}

		public int GetPossessionBaseCardNum(int baseCardId, bool isIncludingSpotCard)
		{
			return _formatBehavior.GetPossessionBaseCardNum(baseCardId, isIncludingSpotCard);
		}
	}
}
