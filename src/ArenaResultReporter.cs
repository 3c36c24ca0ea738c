/*
 * Exposes the result of an arena battle to the result screen through IBattleResultReporter. It
 * keeps no state of its own and reads every value from the shared
 * Wizard.Data.ArenaBattleFinish.data object at the moment it is asked. Each property forwards to
 * the matching Get method. Rank experience, after-rank experience and rank bonus are fixed at 0.
 * Victory rewards and home dialog data are null, and lottery data is a fresh empty set on each
 * read. Only class experience, win count, achievements, missions, mission rewards and the raw
 * response come from the finish data.
 */
using System.Collections.Generic;
using LitJson;
using Wizard;

/// <summary>
/// リザルト通知
/// ※一旦２０１５/07/1時点のPHPBattleFinishとAergiaResultを流用
/// </summary>
public class ArenaResultReporter :IBattleResultReporter
{
    /// <summary>
    /// True as soon as finish data exists, even before it is processed; IsDataExist also requires
    /// IsProcessed.
    /// </summary>
    public bool IsEnd { get { return Wizard.Data.ArenaBattleFinish.data != null; } }

    public int RankExp { get { return GetRankExp(); } }

    public int AfterRankExp { get { return GetAfterRankExp(); } }

    public int ClassExp { get { return GetClassExp(); } }

    public int WinCount { get { return GetWinCount(); } }

    public int RankExpBonus { get { return GetRankExpBonus(); } }
   
    /// <summary> 達成実績リスト </summary>
    public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }

    /// <summary> ミッションリスト </summary>
    public List<UserMission> UserMission { get { return GetUserMissionList(); } }

    /// <summary>
    /// Reads the finish data without a null check, as the response, list and class experience
    /// getters below also do, so these require IsEnd to be true.
    /// </summary>
    public List<ReceivedReward> MissionRewards { get { return Wizard.Data.ArenaBattleFinish.data._missionRewards; } }

    public List<ReceivedReward> VictoryRewards { get { return null; } }

    public Wizard.Lottery.LotteryApplyData LotteryData
    {
        get
        {
            return Wizard.Lottery.LotteryApplyData.EmptyData();
        }
    }

    public bool IsDataExist
    {
        get
        {
            return Data.ArenaBattleFinish.data != null && Data.ArenaBattleFinish.data.IsProcessed;
        }
    }

    public Wizard.MyPageHomeDialogData HomeDialogData
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// ローカルログに戦闘結果を記録する
    /// </summary>
    /// <param name="isWin">勝敗フラグ</param>
    public void Report(bool isWin)
    {
        // ローカルログにハデス戦闘記録
        LocalLog.RecordCheckLog(LocalLog.RecordType.HADES, isWin);
    }

    public void Destroy(){}

    public JsonData GetFinishResponseData()
    {
        return Data.ArenaBattleFinish.data._responseData;
    }

    /// <summary>
    /// 達成した実績の情報リストを取得する
    /// </summary>
    /// <returns>実績情報リスト</returns>
    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.ArenaBattleFinish.data.achieved_achievement_list;
    }

    /// <summary>
    /// ミッション情報リストを取得する
    /// </summary>
    /// <returns>ミッション情報リスト</returns>
    public List<UserMission> GetUserMissionList()
    {
        return Data.ArenaBattleFinish.data.achieved_mission_list;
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
        return Data.ArenaBattleFinish.data.get_class_chara_experience;
    }

    public int GetWinCount()
    {
        // The win count comes from the nested twoPickResult; a finish response without
        // twoPickResult reports 0 wins.
        if (Data.ArenaBattleFinish.data.twoPickResult != null)
        {
            return Data.ArenaBattleFinish.data.twoPickResult.winCount;
        }
        return 0;
    }

    public int GetRankExpBonus()
    {
        return 0;
    }
}
