using Cute;

/// <summary>
/// Keeps the resource version in use: the last version the server list names for the
/// server in use, saved once its master data has loaded.
/// </summary>
public class NtVersionManager
{
	private static NtVersionManager _instance;

	public static NtVersionManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new NtVersionManager();
		}
		return _instance;
	}

	public void SaveCurVersion()
	{
		ServerListInfo server = Toolbox.ServerListManager != null ? Toolbox.ServerListManager.CurServerInfo : null;
		if (server == null || server.ResVerList.Count == 0)
		{
			return;
		}
		Toolbox.SavedataManager.SetResourceVersion(server.ResVerList[server.ResVerList.Count - 1]);
	}
}
