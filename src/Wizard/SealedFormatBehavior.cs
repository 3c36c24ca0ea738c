using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.DeckCardEdit;

namespace Wizard
{
	/// <summary>
	/// Sealed format rules: the deck is built of the run's sealed cards alone (drawn and lent,
	/// each under its sealed id, as many copies as the run holds), of the size the entry gave, and
	/// saved to the run, whose lobby the deck edit goes back to.
	/// </summary>
	public class SealedFormatBehavior : IFormatBehavior
	{
		private const int DECK_CARD_NUM_DEFAULT = 40;

		private static SealedData SealedData { get { return Data.ArenaData.SealedData; } }

		public string Name => Data.SystemText.Get("BattleName_Sealed");
		public string SmallIconSpriteName => "icon_sealed_s";
		public CardMaster.CardMasterId CardMasterId => CardMaster.CardMasterId.Sealed;
		public GenerateDeckCodeTask.SubmitDeckType DeckCodeType => GenerateDeckCodeTask.SubmitDeckType.NORMAL;
		public bool ExistsRestrictedCard => false;
		public List<int> SortedDeckUsableCardList => SealedData.SortedOwnSealedCardList.Distinct().ToList();
		public int DeckCardNumMin => DeckCardNumMax;
		public int DeckCardNumMax => SealedData.DeckCardNumMax ?? DECK_CARD_NUM_DEFAULT;
		/// <summary>A card goes in as often as the run holds it.</summary>
		public int DeckSameKindCardNumMax => DeckCardNumMax;
		public int DeckSavableCardNumMax => DeckCardNumMax;
		public bool IsShowDeckName => false;
		public bool IsEmphasizeDeckCardShortage => true;
		public bool IsEmphasizeDeckCardOverage => false;
		public bool IsSavableLastSelectDeck => false;
		public bool IsEnableDeckShareButton(int cardNum, int cardNumMax) => false;
		public bool IsShowFirstTipsAtDeckEdit => false;
		public bool IsShowAutoDeckCreateButtonAtDeckEdit => false;
		public bool IsCraftableCardAtDeckEdit => false;
		public UIManager.ViewScene DeckEditBackScene => UIManager.ViewScene.Sealed;
		public Action<CardBundleController> DeckSaveFunc => SaveDeck;
		public bool IsConventionMode => false;
		public List<CardSetName> AvailableCardSetNameList => new List<CardSetName>();
		public bool IsShowPrizeCardSetFilter => false;
		public bool IsShowPhantomCardSetFilter => true;
		public bool IsShowFormatFilter => false;
		public bool IsShowFavoriteFilter => false;
		public bool IsShowSpotCardFilter => false;

		public IDictionary<int, int> GetCardPool(bool isIncludingSpotCard)
		{
			return ClonePossessionCardDictionary(isIncludingSpotCard);
		}

		public Dictionary<int, int> ClonePossessionCardDictionary(bool isIncludingSpotCard)
		{
			return SealedData.SortedOwnSealedCardList.GroupBy(id => id).ToDictionary(group => group.Key, group => group.Count());
		}

		public int GetPossessionCardNum(int cardId, bool isIncludingSpotCard)
		{
			return SealedData.GetOwnSealedCardNum(cardId);
		}

		/// <summary>A sealed card is a kind of its own.</summary>
		public int GetPossessionBaseCardNum(int baseCardId, bool isIncludingSpotCard)
		{
			return SealedData.GetOwnSealedCardNum(baseCardId);
		}

		/// <summary>The deck's sealed cards are saved to the run.</summary>
		private static void SaveDeck(CardBundleController deck)
		{
			SealedUpdateDeckTask task = new SealedUpdateDeckTask(deck.GetCardIdList());
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, result =>
			{
				SealedData.DeckData.SetCardIdList(deck.GetCardIdList(), false);
			}));
		}
	}
}
