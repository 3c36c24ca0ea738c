using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// One kind of card in a card bundle: its id, the game object showing it, and how many copies
	/// the bundle holds (owned copies and spot cards apart).
	/// </summary>
	public class CardObject
	{
		public int CardId { get; private set; }
		public GameObject CardObj { get; set; }
		/// <summary>Copies of the card itself.</summary>
		public int MainCardNum { get; set; }
		/// <summary>Spot cards of it.</summary>
		public int SubCardNum { get; set; }
		public int TotalCardNum { get { return MainCardNum + SubCardNum; } }

		private readonly IFormatBehavior _formatBehavior;

		public CardObject(int cardId, IFormatBehavior formatBehavior, GameObject cardObj = null)
		{
			CardId = cardId;
			_formatBehavior = formatBehavior;
			CardObj = cardObj;
		}

		public CardParameter Parameter
		{
			get { return CardMaster.GetInstance(_formatBehavior.CardMasterId).GetCardParameterFromId(CardId); }
		}

		public CardBasePrm.ClanType Clan { get { return Parameter.Clan; } }

		public bool IsAvailableFormat(Format format)
		{
			return Parameter.IsAvailableFormat(format);
		}

		public int GetSameKindNumMaxInFormat(Format format)
		{
			return Parameter.GetSameKindNumMaxInFormat(format, _formatBehavior);
		}

		/// <summary>The copies of a card a deck of the format may hold.</summary>
		public static int SameKindNumMaxFormat(int cardId, Format format, IFormatBehavior formatBehavior)
		{
			return CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId).GetSameKindNumMaxInFormat(format, formatBehavior);
		}

		private CardListTemplate Template
		{
			get { return CardObj != null ? CardObj.GetComponent<CardListTemplate>() : null; }
		}

		public void ResetMaterial()
		{
			CardListTemplate template = Template;
			if (template != null)
			{
				template.ResetMaterial();
			}
		}

		/// <summary>
		/// Shows the card as the destruct list does: the number owned, the number picked, greyed
		/// when it is under maintenance or only spot cards are held.
		/// </summary>
		public void UpdateCardInfoDestruct(GameObject cardInfoOriginal, int possessionNum, int bundleNum, bool isMaintenanceCard, bool isSpotCardOwn)
		{
			CardListTemplate template = Template;
			if (template == null)
			{
				return;
			}
			template.SetNum(possessionNum - bundleNum);
			if (isMaintenanceCard || isSpotCardOwn || possessionNum - bundleNum <= 0)
			{
				template.AttachGrayShader();
			}
			else
			{
				template.AttachShaders(_formatBehavior.CardMasterId);
			}
		}
	}
}
