using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Cards lent to the player for a time, by card id with their number.
	/// </summary>
	public class SpotCardData
	{
		private Dictionary<int, int> _spotCards = new Dictionary<int, int>();

		public void SetSpotCards(Dictionary<int, int> spotCards)
		{
			_spotCards = new Dictionary<int, int>(spotCards);
		}

		public Dictionary<int, int> GetAll()
		{
			return _spotCards;
		}

		public bool ExistsSpotCard()
		{
			return _spotCards.Count > 0;
		}

		public bool ExistsSpotCard(int cardId)
		{
			return GetSpotCardNum(cardId) > 0;
		}

		public int GetSpotCardNum(int cardId)
		{
			int spotCardNum;
			return _spotCards.TryGetValue(cardId, out spotCardNum) ? spotCardNum : 0;
		}
	}
}
