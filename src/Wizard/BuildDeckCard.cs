/*
 * Holds one deck-building card row read from four CSV columns.
 */
namespace Wizard
{
	public class BuildDeckCard
	{
		public int _id;
		public int _cardId;
		public int _number;

		public bool IsSpotCard { get; private set; }

		public BuildDeckCard(string[] columns)
		{
			var index   = 0;
			_id         = int.Parse(columns[index++]);
			_cardId     = int.Parse(columns[index++]);
			_number     = int.Parse(columns[index++]);
			// Any nonzero value, such as "2", marks a spot card; "0" does not.
			IsSpotCard  = int.Parse(columns[index++]) != 0;
		}
	}
}
