/*
 * Parses a card parameter string into an ID plus, by separator, an evolve flag or a chant count.
 */
using System.Linq;

namespace Wizard
{
	public class CardPrm
	{
		public int Id { get; private set; }
		public bool IsEvolve { get; private set; }
		/// <summary>
		/// Stays -1 unless the text uses '|', e.g. "100|3" gives ChantCount 3.
		/// </summary>
		public int ChantCount { get; private set; } = -1;

		public CardPrm( string cardPrmText )
		{
			if( cardPrmText.Contains( '_' ) )
			{
				string[] prameters = cardPrmText.Split( '_' );
				Id = int.Parse( prameters[0] );
				IsEvolve = ( prameters[1] == "1" ? true : false );
			}
			else if( cardPrmText.Contains( '|' ) )
			{
				string[] prameters = cardPrmText.Split( '|' );
				Id = int.Parse( prameters[0] );
				ChantCount = int.Parse( prameters[1] );
			}
			else
			{
				Id = int.Parse( cardPrmText );
			}
		}
	}
}
