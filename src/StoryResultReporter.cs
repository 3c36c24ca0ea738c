/*
 * Reports the end of a story chapter to the server and exposes the stored response to the result
 * screen. Report goes through StartFinishStory, which sends either a single sub-chapter finish or
 * an all-sub-chapter finish. Both run as coroutines on a StoryReportEndAgent created in the
 * constructor, whose IsEnd flag flips only when the chosen request succeeds. The single
 * sub-chapter path also updates static state in AreaSelectUI and StoryNextSceneSelector.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Cute;
using Wizard;
using UnityEngine;

public class StoryResultReporter : IBattleResultReporter
{
    private readonly GameObject m_reportEndAgentObj;
    private readonly StoryReportEndAgent m_reportEndAgent;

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
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Data.StoryFinish.data.AchievedInfo._lotteryData; } }
    public MyPageHomeDialogData HomeDialogData { get { return null; } }
    public bool IsDataExist { get { return true; } }

    public StoryResultReporter()
    {
        m_reportEndAgentObj = new GameObject();
        m_reportEndAgent = m_reportEndAgentObj.AddComponent<StoryReportEndAgent>();
    }

    public void Report(bool isWin)
    {
        StartFinishStory(() => {
            m_reportEndAgent.Finished();
        });
    }

    public void StartFinishStory(Action callback)
    {
        // int.MaxValue in SelectSubChapter selects the all-sub-chapter request. Any other value,
        // such as 2, finishes that single sub-chapter.
        if (AreaSelectUI.SelectSubChapter == int.MaxValue)
        {
            AllSubChapterClear(callback);
        }
        else
        {
            UnitChapterClear(callback);
        }
    }

    public void UnitChapterClear(Action callback)
    {
        NetworkManager network = Toolbox.NetworkManager;
        var paTask = new StoryFinishTask(Data.StorySection.IsLimitedStory);

        BattleManagerBase battleMgr = BattleManagerBase.GetIns();
        // A story finish may run without a battle manager, so the reads before the request
        // parameters fall back to defaults.
        bool isControllerExists = battleMgr != null;
        
        // With no battle manager the chapter counts as successful (1). Otherwise the manager's int
        // flag is used, and any non-zero value counts as success.
        int is_success = isControllerExists ? battleMgr.isStorySuccessful : 1;
        
        // A success moves the area selection to the after-battle story, and a failure moves it
        // back to the before-battle story.
        if (Convert.ToBoolean(is_success))
            AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.AfterBattle;
        else
            AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.BeforeBattle;
        
        int effect_count = isControllerExists ? battleMgr.BattlePlayer._cumulativeEvolutionCount : 0;
        int total_turn_count = isControllerExists ? battleMgr.BattlePlayer.Turn : 0;
        
        var log = NtLogManager.GetInstance().getBattleLog();
        // The log is updated only when it belongs to the currently selected story, so a log from
        // another story is left alone.
        if (log != null && log.storyId == AreaSelectUI._selectStoryId)
        {
            log.endTime = NtLogManager.timeScene1970();
            log.cemetary_card_count = isControllerExists ? battleMgr.BattlePlayer.CemeteryList.Count : 0;
            log.total_turn_count = isControllerExists ? battleMgr.BattlePlayer.Turn : 0;
        }

        // The finish story id comes from the selected class, chapter and sub-chapter, and is sent
        // with both request variants.
        int storyId =
            AreaSelectUtility.GetChapterFinishStoryId(AreaSelectUI.SelectStoryClassId,
                                                      AreaSelectUI._selectChapter,
                                                      AreaSelectUI.SelectSubChapter);
        // Full battle statistics are sent only when the story has a battle that was actually
        // played. A skipped or battle-less story sends just the id.
        if (AreaSelectUI._isExistStoryBattle && !AreaSelectUI._isUsingBattleSkip)
        {
            var poDataMgr = GameMgr.GetIns().GetDataMgr();
            // When an empty deck is selected, the deck id sent is the player class id plus 90, so
            // class 3 gives 93. Otherwise the selected deck id is sent. Each side's damage is
            // normal plus hero damage.
            paTask.SetParameter(storyId,
                                is_success,
                                effect_count,
                                total_turn_count,
                                poDataMgr.IsSelectEmptyDeck() ? poDataMgr.GetPlayerClassId() + 90 : poDataMgr.GetSelectDeckId(),
                                poDataMgr.IsPreBuildDeck,
                                poDataMgr.GetSelectDeckFormat(),
                                poDataMgr.GetPlayerClassId(),
                                NtLogManager.getNtAttackTimes(true, NtLogManager.ATTACK_TIMES_TYPE.DIRECT),
                                NtLogManager.getNtAttackTimes(true, NtLogManager.ATTACK_TIMES_TYPE.SPELL),
                                NtLogManager.getNtAttackTimes(false, NtLogManager.ATTACK_TIMES_TYPE.DIRECT),
                                NtLogManager.getNtAttackTimes(false, NtLogManager.ATTACK_TIMES_TYPE.SPELL),
                                battleMgr.BattleResultControl.EnemyStatisticsData.NormalDamage +
                                battleMgr.BattleResultControl.EnemyStatisticsData.HeroDamage,
                                battleMgr.BattleResultControl.PlayerStatisticsData.NormalDamage +
                                battleMgr.BattleResultControl.PlayerStatisticsData.HeroDamage,
                                NtLogManager.NtPlayererMaxDamage,
                                NtLogManager.NtPlayererMaxDamageCardId,
                                BattleManagerBase.GetIns().BattlePlayer.NtFisrtPp,
                                BattleManagerBase.GetIns().BattlePlayer.NtMaxPp);
        }
        else
        {
            paTask.SetParameterNoBattle(storyId);
        }

        m_reportEndAgent.StartCoroutine(network.Connect(paTask, ResultCode =>
        {
            // The rental lose counter changes only when a battle manager exists, and only after
            // the server accepted the finish. A failure adds one, so 2 becomes 3, and a success
            // resets it to 0.
            if (battleMgr != null)
            {
                if (battleMgr.isStorySuccessful == 0)
                {
                    StoryNextSceneSelector.SetDeckRentalLoseCount(StoryNextSceneSelector.GetDeckRentalLoseCount() + 1);
                }
                else
                {
                    StoryNextSceneSelector.SetDeckRentalLoseCount(0);
                }
            }

            // Runs after the counter update, so IsEnd turns true only once the new count is
            // stored.
            callback.Call();
        }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode,
            true, false, true, true));
    }

    public void AllSubChapterClear(Action callback)
    {
        NetworkManager network = Toolbox.NetworkManager;
        var paTask = new StoryAllFinishTask(Data.StorySection.IsLimitedStory);

        // The all-sub-chapter path always sets the story type to after-battle and sends only the
        // selected story info, with no battle statistics.
        AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.AfterBattle;

        paTask.SetParameter(AreaSelectUI.SelectStoryInfoData);

        m_reportEndAgent.StartCoroutine(network.Connect(paTask, ResultCode =>
        {
            callback.Call();
        }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode,
            true, false, true, true));
    }

    public void Destroy()
    {
        // Stops any pending finish request coroutine along with the agent object.
        UnityEngine.Object.Destroy(m_reportEndAgentObj);
    }

    public JsonData GetFinishResponseData()
    {
        return Data.StoryFinish.data._responseData;
    }

    public List<UserAchievement> GetUserAchievementList()
    {
        return Data.StoryFinish.data.achieved_achievement_list;
    }

    public List<UserMission> GetUserMissionList()
    {
        return Data.StoryFinish.data.achieved_mission_list;
    }
    public List<ReceivedReward> GetRewardsList()
    {
        return Data.StoryFinish.data.Rewards;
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
        return Data.StoryFinish.data.get_class_chara_experience;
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
