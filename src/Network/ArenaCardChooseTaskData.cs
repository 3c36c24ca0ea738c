namespace Network.ArenaCardChooseResultData
{
	/// <summary>
	/// The kinds of request of the arena's card choice: the pick of a card.
	/// </summary>
	public static class ArenaCardChooseTaskData
	{
		public static class TaskPattern
		{
			public const int CardChoose = 0;
		}
	}
}
