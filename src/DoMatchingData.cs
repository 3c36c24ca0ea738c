/*
 * Matching-request response holding state codes, timeout and retry periods, battle id and node
 * server URL. It also holds winner reward info that only the two methods below can change.
 */
using Wizard;
using Wizard.Net;

public class DoMatchingDetail
{
	public int matchingState;
	public int timeoutPeriod;
	public int retryPeriod;
	public int charaId = 1;
	public string battleId;
	public string nodeServerUrl;
	public int finishLoadTask_MatchingState;
	
	public bool isEnableWinnerReward { get; private set; }
	public int winnerRewardGrade { get; private set; }
	public string winnerRewardMessage { get; private set; }

	/// <summary>
	/// Raises the flag and stores grade and message together, so they are always updated as a set.
	/// </summary>
	public void SetWinnerRewardInfo(int grade, string message)
	{
		this.isEnableWinnerReward = true;
		this.winnerRewardMessage = message;
		this.winnerRewardGrade = grade;
	}
	
	/// <summary>
	/// Only lowers the flag, and grade and message keep their last values, so read them only while
	/// isEnableWinnerReward is true.
	/// </summary>
	public void ClearWinnerRewardInfo()
	{
		this.isEnableWinnerReward = false;
	}
}

public class DoMatchingData : HeaderData 
{
    public DoMatchingDetail data;
}
