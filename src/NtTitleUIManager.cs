/// <summary>
/// The title screen's state that the server's channel functions set: whether players may log in
/// now (login_limited).
/// </summary>
public static class NtTitleUIManager
{
	public static bool CanLogin = true;
}
