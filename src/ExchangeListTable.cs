/// <summary>
/// The lists of the exchange: each tab by the goods type of the tickets it trades in.
/// </summary>
public static class ExchangeListTable
{
	public static class ListType
	{
		/// <summary>The event tab: event lottery tickets.</summary>
		public const int EventTab = (int)Wizard.UserGoods.Type.LotteryTicket;
	}
}
