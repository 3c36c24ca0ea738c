/*
 * A room player that always reports itself as owner and keeps the deck handed to SelectDeck.
 */
namespace Wizard
{
	namespace RoomMatch
	{
		public class RoomOwner : Player
		{
			DeckData m_deck;

			public override bool IsOwner
			{
				get { return true; }
			}

			public override DeckData Deck
			{
				get { return m_deck; }
			}

			public override void SelectDeck( DeckData deck )
			{
				m_deck = deck;
				base.SelectDeck( deck );
			}
		}
	}
}
