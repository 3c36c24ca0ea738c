namespace DeckBuilder
{
	/// <summary>
	/// A deck read from a deck code: its class and card ids.
	/// </summary>
	public class GetDeckDataFromCode
	{
		public int clan_id;
		public int[] card_ids = new int[0];
	}
}
