using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// The decks a player entered for a tournament, by deck id, with the tournament they are for.
	/// </summary>
	public class ConventionDeckList
	{
		public ConventionInfo Conventioninfo { get; private set; }

		public Dictionary<int, DeckData> DeckList { get; private set; }

		public ConventionDeckList(ConventionInfo conventionInfo)
		{
			Conventioninfo = conventionInfo;
			DeckList = new Dictionary<int, DeckData>();
		}

		public void Add(DeckData deck)
		{
			DeckList[deck.GetDeckID()] = deck;
		}

		/// <summary>The decks in deck id order.</summary>
		public List<DeckData> GetOrderedDeckList()
		{
			return DeckList.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
		}

		/// <summary>The deck at offset in deck id order, or null past the last one.</summary>
		public DeckData GetDeckUsingOffset(int offset)
		{
			List<DeckData> decks = GetOrderedDeckList();
			return offset >= 0 && offset < decks.Count ? decks[offset] : null;
		}

		/// <summary>The classes of the entered decks; a class entered once may not be entered again.</summary>
		public List<int> GetConventionDeckClassList()
		{
			return GetOrderedDeckList().Select(deck => deck.GetDeckClassID()).Where(classId => classId > 0).Distinct().ToList();
		}

		public static implicit operator List<DeckData>(ConventionDeckList deckList)
		{
			return deckList == null ? null : deckList.GetOrderedDeckList();
		}
	}
}
