/*
 * Supplies the rotation format's deck rules and data sources through `IFormatBehavior`. Most
 * members return constants: 40-card decks, three copies per card, no restricted cards and a return
 * to `NtDeckPage` from deck edit. Card-set choices come from the loaded rotation set list.
 * Ownership queries and the spot-card filter read the game's data manager on every access, so they
 * reflect current user data.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.DeckCardEdit;

namespace Wizard
{
	public class RotationFormatBehavior : IFormatBehavior
	{
		/// <summary>
		/// The display name is read from system text on each access.
		/// </summary>
		public string Name => Data.SystemText.Get("Common_0154");

		public string SmallIconSpriteName => "icon_rotation_s";

		public CardMaster.CardMasterId CardMasterId => CardMaster.CardMasterId.Default;

		public GenerateDeckCodeTask.SubmitDeckType DeckCodeType => GenerateDeckCodeTask.SubmitDeckType.NORMAL;

		public bool ExistsRestrictedCard => false;

		/// <summary>
		/// Re-fetched from the default card master on every access.
		/// </summary>
		public List<int> SortedDeckUsableCardList => CardMaster.GetInstance(CardMasterId).GetAllCardIds();

		/// <summary>
		/// Minimum equals maximum, so a deck must hold exactly 40 cards.
		/// </summary>
		public int DeckCardNumMin => DeckCardNumMax;

		public int DeckCardNumMax => 40;

		public int DeckSameKindCardNumMax => 3;

		public int DeckSavableCardNumMax => 50;

		public bool IsShowDeckName => true;

		public bool IsEmphasizeDeckCardShortage => false;

		public bool IsEmphasizeDeckCardOverage => true;

		public bool IsSavableLastSelectDeck => true;

		/// <summary>
		/// `cardNumMax` is not used; sharing is enabled only at exactly 40 cards.
		/// </summary>
		public bool IsEnableDeckShareButton(int cardNum, int cardNumMax) => (cardNum == DeckCardNumMax);

		public bool IsShowFirstTipsAtDeckEdit => true;

		public bool IsShowAutoDeckCreateButtonAtDeckEdit => true;

		public bool IsCraftableCardAtDeckEdit => true;

		public UIManager.ViewScene DeckEditBackScene => UIManager.ViewScene.NtDeckPage;

		/// <summary>
		/// Null means this format supplies no custom save action.
		/// </summary>
		public Action<CardBundleController> DeckSaveFunc => null;

		/// <summary>
		/// `Distinct` drops repeated set IDs before each ID is converted to a string and looked up.
		/// The list is rebuilt on every access.
		/// </summary>
		public List<CardSetName> AvailableCardSetNameList => Data.Load.data.RotationCardSetList.Distinct().Select(id => Data.Master.CardSetNameMgr.Get(id.ToString())).ToList();

		public bool IsShowPrizeCardSetFilter => true;

		public bool IsShowPhantomCardSetFilter => false;

		public bool IsShowFormatFilter => false;

		public bool IsShowFavoriteFilter => true;

		/// <summary>
		/// Shown only while the user data reports at least one spot card.
		/// </summary>
		public bool IsShowSpotCardFilter => GameMgr.GetIns().GetDataMgr().SpotCardData.ExistsSpotCard();

		public bool IsConventionMode => false;

		public System.Collections.Generic.IDictionary<int, int> GetCardPool(bool isIncludingSpotCard)
		{
			return GameMgr.GetIns().GetDataMgr().GetUserOwnCardData(isIncludingSpotCard);
		}

		public Dictionary<int, int> ClonePossessionCardDictionary(bool isIncludingSpotCard)
		{
			return GameMgr.GetIns().GetDataMgr().ClonePossessionCardDictionary(isIncludingSpotCard);
		}

		public int GetPossessionCardNum(int cardId, bool isIncludingSpotCard)
		{
			return GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(cardId, isIncludingSpotCard);
		}

		public int GetPossessionBaseCardNum(int baseCardId, bool isIncludingSpotCard)
		{
			// Unlike the other lookups, this one passes the format's card master ID.
			return GameMgr.GetIns().GetDataMgr().GetPossessionBaseCardNum(baseCardId, isIncludingSpotCard, CardMasterId);
		}
	}
}
