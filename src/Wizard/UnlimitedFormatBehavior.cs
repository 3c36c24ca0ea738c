/*
 * Supplies the unlimited format's deck rules through `IFormatBehavior`. Its numeric limits and
 * flags match the rotation format, except that `ExistsRestrictedCard` is true. Card sets come from
 * the master's basic-and-pack list. During the pre-rotation period, the upcoming set is removed
 * from that list. Ownership queries go to the data manager on each call.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.DeckCardEdit;

namespace Wizard
{
	/// <summary>
	/// アンリミテッドフォーマットの動作
	/// </summary>
	public class UnlimitedFormatBehavior : IFormatBehavior
	{
		public string Name => Data.SystemText.Get("Common_0155");
		public string SmallIconSpriteName => "icon_unlimited_s";
		public CardMaster.CardMasterId CardMasterId => CardMaster.CardMasterId.Default;
		public GenerateDeckCodeTask.SubmitDeckType DeckCodeType => GenerateDeckCodeTask.SubmitDeckType.NORMAL;
		/// <summary>
		/// True here, while the rotation format returns false.
		/// </summary>
		public bool ExistsRestrictedCard => true;
		public List<int> SortedDeckUsableCardList => CardMaster.GetInstance(CardMasterId).GetAllCardIds();
		/// <summary>
		/// Fixed at the maximum, so decks must hold exactly 40 cards.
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
		/// Ignores `cardNumMax` and enables sharing only when the count equals 40.
		/// </summary>
		public bool IsEnableDeckShareButton(int cardNum, int cardNumMax) => cardNum == DeckCardNumMax;
		public bool IsShowFirstTipsAtDeckEdit => true;
		public bool IsShowAutoDeckCreateButtonAtDeckEdit => true;
		public bool IsCraftableCardAtDeckEdit => true;
		public UIManager.ViewScene DeckEditBackScene => UIManager.ViewScene.NtDeckPage;
		public Action<CardBundleController> DeckSaveFunc => null;
		public bool IsConventionMode => false;
		/// <summary>
		/// Computed anew on each access, so it follows the current prerelease status.
		/// </summary>
		public List<CardSetName> AvailableCardSetNameList => GetAvailableCardSetNameList();
		public bool IsShowPrizeCardSetFilter => true;
		public bool IsShowPhantomCardSetFilter => false;
		public bool IsShowFormatFilter => false;
		public bool IsShowFavoriteFilter => true;
		/// <summary>
		/// Reads the data manager each time, so the filter appears only while spot cards exist.
		/// </summary>
		public bool IsShowSpotCardFilter => GameMgr.GetIns().GetDataMgr().SpotCardData.ExistsSpotCard();

		public IDictionary<int, int> GetCardPool(bool isIncludingSpotCard)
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
			// Passes the format's card master ID so base-card counts use the default master.
			return GameMgr.GetIns().GetDataMgr().GetPossessionBaseCardNum(baseCardId, isIncludingSpotCard, CardMasterId);
		}

		/// <summary>
		/// 使用可能なカードセット名のリストを取得
		/// </summary>
		private List<CardSetName> GetAvailableCardSetNameList()
		{
			// Only in the pre-rotation status is the list filtered; every other status returns the
			// full basic-and-pack list.
			if (Prerelease.Status == Prerelease.eStatus.PRE_ROTATION)
			{
				var nextCardSetId = Prerelease.Instance.NextCardSetId.ToString();
				// The upcoming set ID is converted to a string and compared against each set's
				// string `ID`, and only sets that differ are kept.
				return Data.Master.CardSetNameMgr.GetListBasicAndPack().Where(setName => setName.ID != nextCardSetId).ToList();
			}
			return Data.Master.CardSetNameMgr.GetListBasicAndPack();
		}
	}
}
