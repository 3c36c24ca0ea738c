/// <summary>
/// Hashes the player's secrets (the transfer password) before they are sent.
/// </summary>
public static class Cryptographer
{
	/// <summary>
	/// The MD5 of the UTF-8 text, as lower-case hex.
	/// </summary>
	public static string MakeMd5(string text)
	{
		return Cute.Utility.CreateHash(text);
	}
}
