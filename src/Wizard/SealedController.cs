namespace Wizard
{
	/// <summary>
	/// The sealed arena's keeper of its run: the home page drops what the last run kept.
	/// </summary>
	public static class SealedController
	{
		/// <summary>
		/// Drops the sealed run's data (its cards, packs, deck and rewards) so the next sealed
		/// screen reads them afresh from the server.
		/// </summary>
		public static void RemoveDataAndAsset()
		{
			if (Data.ArenaData != null)
			{
				Data.ArenaData.ResetSealedData();
			}
		}
	}
}
