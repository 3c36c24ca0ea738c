using Cute;

/// <summary>
/// Keeps each player's saved data apart on a shared device: a key is saved under the id of the
/// player signed in, except the settings of the device itself (resource version, languages,
/// country), which every player shares.
/// </summary>
public static class PlayerSaveDataBindViewID_NT
{
	// サインイン中のプレイヤーの ID (0: まだいない)
	public static int SaveViewId_CN;

	private static readonly string[] DeviceKeys =
	{
		SavedataManager.RESOURCE_VERSION_KEY,
		SavedataManager.LANGUAGE_FIRST_SET,
		SavedataManager.LANGUAGE_KEY,
		SavedataManager.LANGUAGE_SOUND_KEY,
		SavedataManager.LANGUAGE_FONT_KEY,
		SavedataManager.OMOTENASHI_COUNTRY_KEY,
		SavedataManager.LANGUAGE_CHANGE,
	};

	/// <summary>
	/// What goes after the key: "_" and the player's id, or nothing for a device setting or
	/// when no one is signed in.
	/// </summary>
	public static string GetViewIdStr(string key)
	{
		if (SaveViewId_CN == 0 || System.Array.IndexOf(DeviceKeys, key) >= 0)
		{
			return string.Empty;
		}
		return "_" + SaveViewId_CN;
	}
}
