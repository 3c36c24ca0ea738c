namespace Cute
{
	/// <summary>
	/// Whether a social account was linked to or unlinked from the player (connect_type).
	/// </summary>
	public enum ConnectType
	{
		Connect = 1,
		Disconnect = 2,
	}
}
