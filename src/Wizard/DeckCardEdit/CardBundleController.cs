using System.Collections.Generic;
using System.Linq;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// The cards of the deck being edited, under the deck rules of its format: no more cards than
	/// the format's deck holds, no more copies of one card (by base card) than it allows, only
	/// cards of the deck's class or neutral ones that the format takes, and only as many as owned.
	/// </summary>
	public class CardBundleController
	{
		public enum InsertResult
		{
			Success,
			DeckFull,
			SameKindMax,
			NotOwned,
			OtherClass,
			NotInFormat,
		}

		public CardObjectList SelectionAreaList { get; private set; }
		public IFormatBehavior FormatBehavior { get; private set; }
		public Format Format { get; private set; }
		public CardBasePrm.ClanType ClassType { get; private set; }
		/// <summary>Cards not owned may go into the deck (decks of a build deck product, for example).</summary>
		public bool CanUseNonPossessionCard { get; set; }

		public CardBundleController(IFormatBehavior formatBehavior, Format format, CardBasePrm.ClanType classType)
		{
			SelectionAreaList = new CardObjectList();
			FormatBehavior = formatBehavior;
			Format = format;
			ClassType = classType;
		}

		public int DeckCardNum { get { return SelectionAreaList.TotalCardNum; } }

		public List<int> GetCardIdList()
		{
			return SelectionAreaList.GetCardIdList();
		}

		private CardMaster Master { get { return CardMaster.GetInstance(FormatBehavior.CardMasterId); } }

		/// <summary>Copies in the deck of cards with the card's base card.</summary>
		public int CountSameKind(int cardId)
		{
			int baseCardId = Master.GetCardParameterFromId(cardId).BaseCardId;
			return SelectionAreaList.CardList.Where(card => card.Parameter.BaseCardId == baseCardId).Sum(card => card.TotalCardNum);
		}

		/// <summary>Whether one more copy of the card may go in, and why not.</summary>
		public InsertResult CanInsert(int cardId)
		{
			CardParameter card = Master.GetCardParameterFromId(cardId);
			if (DeckCardNum >= FormatBehavior.DeckCardNumMax)
			{
				return InsertResult.DeckFull;
			}
			if (card.Clan != CardBasePrm.ClanType.NEUTRAL && card.Clan != ClassType)
			{
				return InsertResult.OtherClass;
			}
			if (!card.IsAvailableFormat(Format))
			{
				return InsertResult.NotInFormat;
			}
			if (CountSameKind(cardId) >= card.GetSameKindNumMaxInFormat(Format, FormatBehavior))
			{
				return InsertResult.SameKindMax;
			}
			CardObject inDeck = SelectionAreaList.FindWithCardId(cardId);
			int inDeckNum = inDeck == null ? 0 : inDeck.TotalCardNum;
			if (!CanUseNonPossessionCard && FormatBehavior.GetPossessionCardNum(cardId, true) <= inDeckNum)
			{
				return InsertResult.NotOwned;
			}
			return InsertResult.Success;
		}

		/// <summary>Puts one copy of the card in the deck if the rules let it.</summary>
		public InsertResult Insert(int cardId)
		{
			InsertResult result = CanInsert(cardId);
			if (result != InsertResult.Success)
			{
				return result;
			}
			CardObject card = SelectionAreaList.FindWithCardId(cardId);
			if (card == null)
			{
				card = new CardObject(cardId, FormatBehavior);
				SelectionAreaList.Add(card);
				SelectionAreaList.Sort();
			}
			// Owned copies go in first, spot cards after them.
			if (FormatBehavior.GetPossessionCardNum(cardId, false) > card.MainCardNum || CanUseNonPossessionCard)
			{
				card.MainCardNum++;
			}
			else
			{
				card.SubCardNum++;
			}
			return result;
		}

		/// <summary>Takes one copy of the card out of the deck; false if it holds none.</summary>
		public bool Remove(int cardId)
		{
			CardObject card = SelectionAreaList.FindWithCardId(cardId);
			if (card == null)
			{
				return false;
			}
			if (card.SubCardNum > 0)
			{
				card.SubCardNum--;
			}
			else
			{
				card.MainCardNum--;
			}
			if (card.TotalCardNum <= 0)
			{
				SelectionAreaList.Remove(card);
			}
			return true;
		}

		public void RemoveAll()
		{
			SelectionAreaList.Clear();
		}

		/// <summary>Puts the cards in one by one; the ones the rules refuse stay out. Returns those put in.</summary>
		public int InsertAll(IEnumerable<int> cardIds)
		{
			int inserted = 0;
			foreach (int cardId in cardIds)
			{
				if (Insert(cardId) == InsertResult.Success)
				{
					inserted++;
				}
			}
			return inserted;
		}

		/// <summary>The cards turn as they go in; without the animation they have always ended.</summary>
		public bool IsEndRotateAnimation()
		{
			return true;
		}
	}
}
