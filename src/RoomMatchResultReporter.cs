/*
 * Adapts a room match result from Data.RoomMatchFinish.data to the IBattleResultReporter contract.
 * It creates a RoomMatchReportEndAgent like the reporters that send requests, but its Report sends
 * nothing. Report writes the local check log and marks the agent finished at once, so IsEnd is
 * true as soon as Report returns. Every experience, streak and bonus value is zero.
 */
using LitJson;
using System.Collections.Generic;
using Cute;
using Wizard;
using UnityEngine;

public class RoomMatchResultReporter : IBattleResultReporter
{
    private readonly GameObject m_reportEndAgentObj;
    private readonly RoomMatchReportEndAgent m_reportEndAgent;

    public bool IsEnd { get { return m_reportEndAgent.IsEnd; } }
    public int RankExp { get { return GetRankExp(); } }
    public int AfterRankExp { get { return GetAfterRankExp(); } }
    public int ClassExp { get { return GetClassExp(); } }
    public int WinCount { get { return GetWinCount(); } }
    public int RankExpBonus { get { return GetRankExpBonus(); } }
    public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
    public List<UserMission> UserMission { get { return GetUserMissionList(); } }
    public List<ReceivedReward> MissionRewards { get { return Data.RoomMatchFinish.data._missionRewards; } }
    public List<ReceivedReward> VictoryRewards { get { return null; } }
    /// <summary>
    /// Only a null check, with no IsProcessed test, unlike the free and rank match reporters.
    /// </summary>
    public bool IsDataExist { get { return Data.RoomMatchFinish.data != null; } }
    public MyPageHomeDialogData HomeDialogData { get { return null; } }
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Data.RoomMatchFinish.data.AchievedInfo._lotteryData; } }
    public RoomMatchResultReporter()
    {
        m_reportEndAgentObj = new GameObject();
        m_reportEndAgent = m_reportEndAgentObj.AddComponent<RoomMatchReportEndAgent>();
    }

    public void Report(bool isWin)
    {
        LocalLog.RecordCheckLog(LocalLog.RecordType.HADES, isWin);
        // Finishing synchronously means IsEnd does not depend on whether the room match data has
        // arrived. IsDataExist reports that separately.
        m_reportEndAgent.Finished();
    }

    public JsonData GetFinishResponseData()
    {
        return Data.RoomMatchFinish.data._responseData;
    }

    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.RoomMatchFinish.data.achieved_achievement_list;
    }

    public List<UserMission> GetUserMissionList()
    {
        return Data.RoomMatchFinish.data.achieved_mission_list;
    }

	public void Destroy()
	{
	    // Removes the agent object created in the constructor. Nothing else in this class releases
	    // it.
	    UnityEngine.Object.Destroy(m_reportEndAgentObj);
	}

	public int GetRankExp()
	{
	   return 0;
	}
	
	public int GetAfterRankExp()
	{
	    return 0;
	}
	
	public int GetClassExp()
	{
	    return 0;
	}
	
	public int GetWinCount()
	{
	    return 0;
	}
	
	public int GetRankExpBonus()
	{
	    return 0;
	}

}
