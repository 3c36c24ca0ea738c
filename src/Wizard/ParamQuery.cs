using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Finds the AI data of cards: the AI deck's own data for its cards, the common data for any
	/// other card.
	/// </summary>
	public class ParamQuery
	{
		protected readonly AIDataLibrary _library;
		protected readonly AIDeckData _deckData;

		public ParamQuery(AIDataLibrary library, AIDeckData deckData)
		{
			_library = library;
			_deckData = deckData;
		}

		/// <summary>
		/// The AI data of the card with the base id, for the AI's side or the opponent's; null when
		/// there is none.
		/// </summary>
		public AICardData SearchAICardData(int baseId, bool isAlly)
		{
			if (isAlly && _deckData != null)
			{
				AICardData data = _deckData.SearchCardData(baseId);
				if (data != null)
				{
					return data;
				}
			}
			return _library == null ? null : _library.SearchCommonCardData(baseId, isAlly);
		}

		/// <summary>
		/// The tags the card has in the AI data.
		/// </summary>
		public List<AIPlayTag> GetCardTags(AIVirtualCard card)
		{
			AICardData data = SearchAICardData(card.BaseId, card.IsAlly);
			if (data == null && card.BaseCard != null && card.BaseCard.CardId != card.BaseId)
			{
				data = SearchAICardData(card.BaseCard.CardId, card.IsAlly);
			}
			return data == null ? null : data.TagList;
		}
	}
}
