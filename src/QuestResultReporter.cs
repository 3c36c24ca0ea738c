/*
 * Reports a finished quest or puzzle quest to the server and exposes the stored response to the
 * result screen. A QuestReportEndAgent on a GameObject created in the constructor hosts the
 * network coroutine. Its IsEnd flag flips only in the request's success callback. StartFinishQuest
 * sends either a puzzle request carrying only the puzzle id and win flag, or a regular request
 * carrying stage, deck, turn-order and mission data. The getters read Data.QuestFinish.data
 * afterwards.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Cute;
using Wizard;
using UnityEngine;

public class QuestResultReporter : IBattleResultReporter {

	private readonly GameObject _reportEndAgentObj;
	private readonly QuestReportEndAgent _reportEndAgent;
	public bool IsEnd { get { return _reportEndAgent.IsEnd; } }
	public int RankExp { get { return GetRankExp(); } }
    public int AfterRankExp { get { return GetAfterRankExp(); } }
    public int ClassExp { get { return GetClassExp(); } }
    public int WinCount { get { return GetWinCount(); } }
	public int RankExpBonus { get { return GetRankExpBonus(); } }
	public List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
	public List<UserMission> UserMission { get { return GetUserMissionList(); } }
	public List<ReceivedReward> MissionRewards { get { return GetRewardsList(); } }
	public List<ReceivedReward> VictoryRewards { get { return null; } }
    public Wizard.Lottery.LotteryApplyData LotteryData { get { return Data.QuestFinish.data.AchievedInfo._lotteryData; } }
	public MyPageHomeDialogData HomeDialogData { get { return null; } }
	public bool IsDataExist { get { return true; } }
	
	public QuestResultReporter () {
		_reportEndAgentObj = new GameObject();
		_reportEndAgent = _reportEndAgentObj.AddComponent<QuestReportEndAgent>();
	}

	public void Report (bool isWin) {
		StartFinishQuest(isWin, () => {
			_reportEndAgent.Finished();
		});
	}

    public void StartFinishQuest(bool isWin, System.Action callback)
    {
        var poDataMgr = GameMgr.GetIns().GetDataMgr();
        var controller = BattleManagerBase.GetIns();

        LocalLog.RecordCheckLog(LocalLog.RecordType.CERBERUS, isWin);

        // Builds an option value from the mission_info expression, and its integer is later sent
        // with a regular quest.
        var skillOptionValue = new SkillOptionValue(SkillCreator.ParseContentInfos("mission_info={me.main_place.class.turn}"));

        // The third argument is passed as null. Only the local player's pair and class are
        // supplied to evaluate the expression.
        SkillCollectionBase.SetupOptionValue(
            skillOptionValue,
            controller.GetBattlePlayerPair(true),
            null,
            controller.GetBattlePlayer(true).Class
            );

        QuestFinishTask paTask = null;
        // IsPuzzleMgr decides the branch. puzzleMgr is the same manager cast down and is
        // dereferenced only when that flag is true.
        bool isPuzzleQuest = BattleManagerBase.GetIns().IsPuzzleMgr;
        var puzzleMgr = BattleManagerBase.GetIns() as PuzzleBattleManager;
        if (isPuzzleQuest)
        {
            int puzzleQuestId = puzzleMgr.PuzzleQuestData.Id;
            // The constructor flag matches the branch: true here for the puzzle request, false
            // below for a regular quest.
            paTask = new QuestFinishTask(true);
            paTask.SetParameterForPuzzle(puzzleQuestId,
                                        isWin);
        }
        else
        {
            paTask = new QuestFinishTask(false);
            // A regular quest also reports whether the deck was prebuilt, the selected trial deck,
            // whether the player went first, and the mission_info integer computed above.
            paTask.SetParameter(poDataMgr.QuestBattleData.QuestStageId,
                                poDataMgr.GetSelectDeckId(),
                                isWin,
                                poDataMgr.GetSelectDeckFormat(),
                                poDataMgr.IsPreBuildDeck,
                                poDataMgr.GetSelectTrialDeck(),
                                controller.IsFirst,
                                skillOptionValue.GetInt(SkillFilterCreator.ContentKeyword.mission_info));
        }

        // Only success runs callback, and ResultCode is ignored. Failures go to the shared
        // BaseTask handlers without marking the agent finished.
        _reportEndAgent.StartCoroutine(Toolbox.NetworkManager.Connect(paTask, ResultCode =>
        {
            callback.Call();
        }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode,
            true, false, true, true));
    }
	
	public void Destroy () {
		UnityEngine.Object.Destroy(_reportEndAgentObj);
	}
	
	public JsonData GetFinishResponseData() {
		return Data.QuestFinish.data._responseData;
	}
		
	public List<UserAchievement> GetUserAchievementList () {
		return Data.QuestFinish.data.achieved_achievement_list;
	}
	
	public List<UserMission> GetUserMissionList () {
		return Data.QuestFinish.data.achieved_mission_list;
	}

    public List<ReceivedReward> GetRewardsList()
    {
        return Data.QuestFinish.data.Rewards;
    }

	public int GetRankExp () {
	    return 0;
	}
	
	public int GetAfterRankExp () {
	    return 0;
	}
	
	public int GetClassExp () {
	    return Data.QuestFinish.data.get_class_chara_experience;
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
