/*
 * Reports a finished practice battle to the server and exposes the stored response to the result
 * screen. The reporter is not a MonoBehaviour, so the constructor creates a GameObject with a
 * PracticeReportEndAgent to run the network coroutine. Report packs deck, opponent and battle
 * statistics into a PracticeFinishTask and starts the request on the agent. The agent is marked
 * finished only from the success callback, so IsEnd becomes true once the response arrives, after
 * which the getters read Data.PracticeFinish.data.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;
using UnityEngine;
using Wizard;

public class PracticeResultReporter : IBattleResultReporter
{
    /// <summary>
    /// Owned by this reporter. Destroy removes it, which also stops any coroutine still running on
    /// its agent.
    /// </summary>
    private readonly GameObject m_reportEndAgentObj;
    private readonly PracticeReportEndAgent m_reportEndAgent;

    public bool IsEnd { get { return m_reportEndAgent.IsEnd; } }
    public int RankExp { get { return GetRankExp(); } }
    public int AfterRankExp { get { return GetAfterRankExp(); } }
    public int ClassExp { get { return GetClassExp(); } }
    public int WinCount { get { return GetWinCount(); } }
    public int RankExpBonus { get { return GetRankExpBonus(); } }
    public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
    public List<UserMission> UserMission { get { return GetUserMissionList(); } }
    public List<ReceivedReward> MissionRewards { get { return GetRewardsList(); } }
    public List<ReceivedReward> VictoryRewards { get { return null; } }
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Data.PracticeFinish.data.AchievedInfo._lotteryData; } }
    public MyPageHomeDialogData HomeDialogData { get { return null; } }
    /// <summary>
    /// Always true, so only IsEnd tells whether the finish response has arrived.
    /// </summary>
    public bool IsDataExist { get { return true; } }

    public PracticeResultReporter()
    {
        m_reportEndAgentObj = new GameObject();
        m_reportEndAgent = m_reportEndAgentObj.AddComponent<PracticeReportEndAgent>();
    }

    public void Report(bool isWin)
    {
        // The task takes the result as an int, so true becomes 1 and false becomes 0.
        int is_win = isWin ? 1 : 0;
        StartFinishPractice(is_win, () =>
        {
            m_reportEndAgent.Finished();
        });

    }

    public void StartFinishPractice(int is_win, Action callback)
    {
        DataMgr poDataMgr = GameMgr.GetIns().GetDataMgr();
        NetworkManager network = Toolbox.NetworkManager;
        var paTask = new PracticeFinishTask();

        LocalLog.RecordCheckLog(LocalLog.RecordType.CERBERUS, is_win == 1);

        var controller = BattleManagerBase.GetIns();
        // Lets the cemetery count fall back to zero when no battle manager exists.
        bool isControllerExists = controller != null;

        var log = NtLogManager.GetInstance().getBattleLog();
        // The battle log is optional. When it is absent, only the server request is made.
        if (log != null)
        {
            // Stamps the end time and the final cemetery and turn counts into the log before the
            // request is built.
            log.endTime = NtLogManager.timeScene1970();
            log.cemetary_card_count = isControllerExists ? controller.BattlePlayer.CemeteryList.Count : 0;
            log.total_turn_count = controller.BattlePlayer.Turn;
        }

        // Each side's damage total is normal plus hero damage, so 12 normal and 8 hero gives 20.
        // Attack counts are fetched four times, once for each boolean side with each of the direct
        // and spell types.
        paTask.SetParameter(poDataMgr.GetSelectDeckId(),
                            is_win,
                            BattleManagerBase.GetIns().BattlePlayer._cumulativeEvolutionCount,
                            BattleManagerBase.GetIns().BattlePlayer.Turn,
                            poDataMgr.GetEnemyClassId(),
                            poDataMgr.m_EnemyAIDifficulty,
                            poDataMgr.GetSelectDeckFormat(),
                            poDataMgr.GetPlayerClassId(),
                            NtLogManager.getNtAttackTimes(true, NtLogManager.ATTACK_TIMES_TYPE.DIRECT),
                            NtLogManager.getNtAttackTimes(true, NtLogManager.ATTACK_TIMES_TYPE.SPELL),
                            NtLogManager.getNtAttackTimes(false, NtLogManager.ATTACK_TIMES_TYPE.DIRECT),
                            NtLogManager.getNtAttackTimes(false, NtLogManager.ATTACK_TIMES_TYPE.SPELL),
                            controller.BattleResultControl.EnemyStatisticsData.NormalDamage +
                            controller.BattleResultControl.EnemyStatisticsData.HeroDamage,
                            controller.BattleResultControl.PlayerStatisticsData.NormalDamage +
                            controller.BattleResultControl.PlayerStatisticsData.HeroDamage,
                            NtLogManager.NtPlayererMaxDamage,
                            NtLogManager.NtPlayererMaxDamageCardId,
                            BattleManagerBase.GetIns().BattlePlayer.NtFisrtPp,
                            BattleManagerBase.GetIns().BattlePlayer.NtMaxPp);

        // The success callback ignores ResultCode and just runs callback. Failures go to the
        // shared BaseTask handlers, and the agent is marked finished only from here.
        m_reportEndAgent.StartCoroutine(network.Connect(paTask, ResultCode =>
        {
            callback.Call();
        }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode,
            true, false, true, true));
    }

    public void Destroy()
    {
        // Destroying the GameObject stops coroutines started on its agent, so a pending request's
        // callback will not run and IsEnd stays false.
        UnityEngine.Object.Destroy(m_reportEndAgentObj);
    }

    public JsonData GetFinishResponseData()
    {
        return Data.PracticeFinish.data._responseData;
    }

    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.PracticeFinish.data.achieved_achievement_list;
    }

    public List<UserMission> GetUserMissionList()
    {
        return Data.PracticeFinish.data.achieved_mission_list;
    }
    public List<ReceivedReward> GetRewardsList()
    {
        return Data.PracticeFinish.data.Rewards;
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
        return Data.PracticeFinish.data.get_class_chara_experience;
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
