using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// An AI deck: its cards by id with their AI data.
	/// </summary>
	public class AIDeckData
	{
		public Dictionary<int, AICardData> CardDic { get; private set; }

		public AIDeckData()
		{
			CardDic = new Dictionary<int, AICardData>();
		}

		/// <summary>
		/// Every card id as many times as the deck holds the card.
		/// </summary>
		public List<int> CardIdList
		{
			get
			{
				var ids = new List<int>();
				foreach (var pair in CardDic)
				{
					for (int i = 0; i < pair.Value.CardNum; i++)
					{
						ids.Add(pair.Key);
					}
				}
				return ids;
			}
		}

		public void RegisterCardData(AICardDataAsset card, AICardDataAsset commonData)
		{
			CardDic[card.CardID] = new AICardData(card, commonData);
		}

		public AICardData SearchCardData(int cardId)
		{
			AICardData data;
			return CardDic.TryGetValue(cardId, out data) ? data : null;
		}
	}
}
