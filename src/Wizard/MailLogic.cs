namespace Wizard
{
	/// <summary>
	/// What the present box tells apart about the goods of a present.
	/// </summary>
	public static class MailLogic
	{
		/// <summary>The goods kinds of a present (the server's reward_type).</summary>
		public enum MY_GOODS
		{
			ITEM = (int)UserGoods.Type.Item,
		}
	}
}
