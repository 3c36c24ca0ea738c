/*
 * Adapts a ranked match result that other code stores in Data.RankMatchFinish.data to the
 * IBattleResultReporter contract, without sending a request itself. Report only writes a local
 * check log. IsEnd turns true once the shared data object exists, while IsDataExist also requires
 * it to be processed. Unlike the other reporters here, every getter reads the response, including
 * victory rewards, home dialog data, win streak and bonus.
 */
using LitJson;
using System.Collections.Generic;
using Wizard;

public class RankMatchResultReporter : IBattleResultReporter {
    public bool IsEnd { get { return Data.RankMatchFinish.data != null; } }
    public int RankExp { get { return GetRankExp(); } }
    public int AfterRankExp { get { return GetAfterRankExp(); } }
    public int ClassExp { get { return GetClassExp(); } }
    public int WinCount { get { return GetWinCount(); } }
    public int RankExpBonus { get { return GetRankExpBonus(); } }
    public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
    public List<UserMission> UserMission { get { return GetUserMissionList(); } }
    public List<ReceivedReward> MissionRewards { get { return Data.RankMatchFinish.data._missionRewards; } }
    public List<ReceivedReward> VictoryRewards { get { return Data.RankMatchFinish.data._victoryRewards; } }
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Data.RankMatchFinish.data.AchievedInfo._lotteryData; } }
    public MyPageHomeDialogData HomeDialogData { get { return Data.RankMatchFinish.data.HomeDialogData; } }
    public bool IsDataExist { get { return Data.RankMatchFinish.data != null && Data.RankMatchFinish.data.IsProcessed; } }
    
	public void Report (bool isWin) {
		LocalLog.RecordCheckLog(LocalLog.RecordType.HADES, isWin);
	}
	
	public void Destroy() {
	}
	
	public JsonData GetFinishResponseData() {
		return Data.RankMatchFinish.data._responseData;
	}
	
	public List<UserAchievement> GetUserAchievementList() {
		return Data.RankMatchFinish.data.achieved_achievement_list;
	}
	
	public List<UserMission> GetUserMissionList() {
		return Data.RankMatchFinish.data.achieved_mission_list;
	}
	
	/// <summary>
	/// The response holds both kinds of points, and whether the current format is in master rank
	/// picks which one is returned.
	/// </summary>
	public int GetRankExp() {
	    if (!PlayerStaticData.IsMasterRankCurrentFormat())
	    {
	        return Data.RankMatchFinish.data.battle_point;
	    }
	    
	    return Data.RankMatchFinish.data.master_point;
	}
	
	/// <summary>
	/// Uses the same test as GetRankExp, so the before and after values come from the same kind of
	/// point as long as that state does not change between the calls.
	/// </summary>
	public int GetAfterRankExp () {
	    if (!PlayerStaticData.IsMasterRankCurrentFormat())
	    {
	        return Data.RankMatchFinish.data.after_battle_point;
	    }
	    
	    return Data.RankMatchFinish.data.after_master_point;
	}
	
	public int GetClassExp () {
	    return Data.RankMatchFinish.data.get_class_chara_experience;
	}
	
	public int GetWinCount () {
	    return Data.RankMatchFinish.data.successive_win_number;
	}
	
	public int GetRankExpBonus () {
	    return Data.RankMatchFinish.data.successive_win_bonus;
	}
}
