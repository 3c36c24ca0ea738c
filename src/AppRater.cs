using Wizard;

/// <summary>
/// Asks the player to rate the app after a good moment (a purchase, a pack, a win). The store's
/// review prompt is a platform service that does not run here, so the request is only recorded
/// in the trace log.
/// </summary>
public class AppRater
{
	public int RequestCount { get; private set; }

	public void CallRater()
	{
		RequestCount++;
		LocalLog.AccumulateTraceLog("AppRater: review prompt requested");
	}
}
