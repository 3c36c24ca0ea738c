/*
 * Exposes the result of a colosseum battle to the result screen through IBattleResultReporter,
 * reading Wizard.Data.ColosseumBattleFinish.data on each access and storing nothing itself. It
 * matches the arena reporter except that the win count here is fixed at 0. Rank experience values
 * are 0, victory rewards and home dialog data are null, and lottery data is an empty set.
 */
using System.Collections.Generic;
using LitJson;
using Wizard;

/// <summary>
/// リザルト通知
/// ※一旦２０１５/07/1時点のPHPBattleFinishとAergiaResultを流用
/// </summary>
public class ColosseumResultReporter : IBattleResultReporter
{
    /// <summary>
    /// Present finish data is enough for IsEnd; IsDataExist also requires that data to be
    /// processed.
    /// </summary>
    public bool IsEnd { get { return Wizard.Data.ColosseumBattleFinish.data != null; } }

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
    /// Dereferences the finish data directly, like the class experience, response and list getters,
    /// so it may only be read once IsEnd is true.
    /// </summary>
    public List<ReceivedReward> MissionRewards { get { return Wizard.Data.ColosseumBattleFinish.data._missionRewards; } }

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
            return Data.ColosseumBattleFinish.data != null && Data.ColosseumBattleFinish.data.IsProcessed;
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
        return Data.ColosseumBattleFinish.data._responseData;
    }

    /// <summary>
    /// 達成した実績の情報リストを取得する
    /// </summary>
    /// <returns>実績情報リスト</returns>
    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.ColosseumBattleFinish.data.achieved_achievement_list;
    }

    /// <summary>
    /// ミッション情報リストを取得する
    /// </summary>
    /// <returns>ミッション情報リスト</returns>
    public List<UserMission> GetUserMissionList()
    {
        return Data.ColosseumBattleFinish.data.achieved_mission_list;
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
        return Data.ColosseumBattleFinish.data.get_class_chara_experience;
    }

    /// <summary>
    /// Colosseum results carry no win count here; the value stays 0 whatever the finish data holds.
    /// </summary>
    public int GetWinCount()
    {
        return 0;
    }

    public int GetRankExpBonus()
    {
        return 0;
    }
}
