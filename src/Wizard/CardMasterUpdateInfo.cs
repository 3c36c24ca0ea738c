namespace Wizard
{
	/// <summary>
	/// What the load answer says of the card master: the current one's hash, and whether the one
	/// the client holds must be fetched again.
	/// </summary>
	public class CardMasterUpdateInfo
	{
		public string CardMasterHash { get; private set; }
		public bool IsUpdate { get; private set; }

		public CardMasterUpdateInfo()
		{
			CardMasterHash = "";
			IsUpdate = true;
		}

		public CardMasterUpdateInfo(string cardMasterHash, bool isUpdate)
		{
			CardMasterHash = cardMasterHash ?? "";
			IsUpdate = isUpdate;
		}
	}
}
