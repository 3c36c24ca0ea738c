/*
 * Adapts a free match result that other code stores in Data.FreeMatchFinish.data to the
 * IBattleResultReporter contract the result screen reads. Nothing here sends a request. Report
 * only writes a local check log, and IsEnd turns true once that shared data object is non-null.
 * Rank experience, win count and bonus are fixed at zero, and victory rewards and home dialog data
 * are null.
 */
using System.Collections.Generic;
using Cute;
using LitJson;
using Wizard;

public class FreeMatchResultReporter : IBattleResultReporter
{
    public bool IsEnd { get { return Data.FreeMatchFinish.data != null; } }
    public int RankExp { get { return GetRankExp(); } }
    public int AfterRankExp { get { return GetAfterRankExp(); } }
    public int ClassExp { get { return GetClassExp(); } }
    public int WinCount { get { return GetWinCount(); } }
    public int RankExpBonus { get { return GetRankExpBonus(); } }
    public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
    public List<UserMission> UserMission { get { return GetUserMissionList(); } }
    /// <summary>
    /// Reads the shared data without a null check, so reading this before IsEnd is true throws a
    /// NullReferenceException.
    /// </summary>
    public List<ReceivedReward> MissionRewards { get { return Data.FreeMatchFinish.data._missionRewards; } }
    public List<ReceivedReward> VictoryRewards { get { return null; } }
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Wizard.Lottery.LotteryApplyData.EmptyData(); } }
    public MyPageHomeDialogData HomeDialogData { get { return null; } }
    /// <summary>
    /// Stricter than IsEnd because the data must also be marked processed, so IsEnd can be true
    /// while this is still false.
    /// </summary>
    public bool IsDataExist { get { return Data.FreeMatchFinish.data != null && Data.FreeMatchFinish.data.IsProcessed; } }

    public void Report(bool isWin)
    {
        LocalLog.RecordCheckLog(LocalLog.RecordType.HADES, isWin);
    }

    public void Destroy()
    {
    }

    public JsonData GetFinishResponseData()
    {
        return Data.FreeMatchFinish.data._responseData;
    }

    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.FreeMatchFinish.data.achieved_achievement_list;
    }

    public List<UserMission> GetUserMissionList()
    {
        return Data.FreeMatchFinish.data.achieved_mission_list;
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
        return Data.FreeMatchFinish.data.get_class_chara_experience;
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
