/// <summary>
/// The recording and live streaming service of the other menu, turned on and off there and
/// stopped when the game quits. This platform has no such service, so only whether it is on
/// is kept.
/// </summary>
public class CcRecordMgr
{
	private static CcRecordMgr _instance;

	public bool IsRunning { get; private set; }

	public static CcRecordMgr getInstance()
	{
		if (_instance == null)
		{
			_instance = new CcRecordMgr();
		}
		return _instance;
	}

	public void ToggleCCService()
	{
		IsRunning = !IsRunning;
	}

	public void StopCcService()
	{
		IsRunning = false;
	}
}
