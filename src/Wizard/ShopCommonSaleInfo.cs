namespace Wizard
{
	/// <summary>
	/// How a shop product is sold: its name, thumbnail, and the price in each currency it takes
	/// (null where it cannot be bought with that currency).
	/// </summary>
	public class ShopCommonSaleInfo
	{
		public string name;
		public string path;
		public int? costCrystal;
		public int? costRupy;
		public int? costTicket;
		public int? costTicketItemId;
		/// <summary>How many of the ticket the player held when the product was read.</summary>
		public int haveTicketNum;
		public bool isFree;
	}
}
