/*
 * Reports the result of a tutorial battle. On a win outside tutorial replay mode, it maps the
 * stored tutorial step to the next step, sends it with a TutorialUpdateTask, and marks the agent
 * finished when the request calls back. In any other case it marks the agent finished right away.
 * Callers poll IsEnd and call Destroy afterwards. The other result values are fixed: zeros, fresh
 * empty lists, nulls and empty lottery data.
 */
using UnityEngine;
using LitJson;
using Cute;
using Wizard;
using Wizard.Battle.Tutorial;

public class TutorialResultReporter : IBattleResultReporter
{
	/// <summary>
	/// Created in the constructor. It hosts the agent that runs the network coroutine and holds the
	/// end flag. Destroy removes it.
	/// </summary>
	private readonly GameObject m_reportEndAgentObj;
	private readonly TutorialReportEndAgent m_reportEndAgent;
	/// <summary>
	/// Static, so it is shared by all instances. It is set true when step 31 is sent, and nothing
	/// in this class clears it.
	/// </summary>
	public static bool ntSetFinishTutorial = false;
	public bool IsEnd { get { return m_reportEndAgent.IsEnd; } }

	public int RankExp { get { return GetRankExp(); } }
	public int AfterRankExp { get { return GetAfterRankExp(); } }
	public int ClassExp { get { return GetClassExp(); } }
	public int WinCount { get { return GetWinCount(); } }
	public int RankExpBonus { get { return GetRankExpBonus(); } }
	public System.Collections.Generic.List<UserAchievement> UserAchievement { get { return GetUserAchievementList(); } }
	public System.Collections.Generic.List<UserMission> UserMission { get { return GetUserMissionList(); } }
	/// <summary>
	/// Rewards and home dialog data return null. The achievement and mission lists return a new
	/// empty list on each read.
	/// </summary>
	public System.Collections.Generic.List<ReceivedReward> MissionRewards { get { return null; } }
	public System.Collections.Generic.List<ReceivedReward> VictoryRewards { get { return null; } }
	public Wizard.Lottery.LotteryApplyData LotteryData { get { return Wizard.Lottery.LotteryApplyData.EmptyData(); } }
	public Wizard.MyPageHomeDialogData HomeDialogData { get { return null; } }
	public bool IsDataExist { get { return true; } }

	public TutorialResultReporter()
	{
		this.m_reportEndAgentObj = new GameObject();
		this.m_reportEndAgent = m_reportEndAgentObj.AddComponent<TutorialReportEndAgent>();
	}
	public void Report(bool isWin)
	{
		// Any stored step not in the table leaves this at 0, so, for example, stored step 5 sends
		// 0.
		int userTutorialIndex = 0;

		// Step table: 1 goes to 11, 11 to 21, 21 to 31 (which also sets a tips flag in
		// PlayerPrefs), 31 to 41, and 41 to 100.
		if (isWin && AreaSelectUI.AREASELECT_MODE != AreaSelectUI.AreaSelectMode.TutorialReplay)
		{
			if (Data.Load.data._userTutorial.tutorial_step == 1)
			{
				userTutorialIndex = 11;
			}
			else if (Data.Load.data._userTutorial.tutorial_step == 11)
			{
				userTutorialIndex = 21;
			}
			else if (Data.Load.data._userTutorial.tutorial_step == 21)
			{
				userTutorialIndex = 31;
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.FIRST_TIPS_AFTER_ROTATION_USER_FLAG, 1);
			}
			else if (Data.Load.data._userTutorial.tutorial_step == 31)
			{
				userTutorialIndex = 41;
			}
			else if (Data.Load.data._userTutorial.tutorial_step == 41)
			{
				userTutorialIndex = 100;
			}

			TutorialBattleMgrBase tutorialBattleMgr = BattleManagerBase.GetIns() as TutorialBattleMgrBase;
			// The skip flag comes from the tutorial battle manager. It is false when the current
			// manager is not a TutorialBattleMgrBase.
			bool isSkip = tutorialBattleMgr != null ? tutorialBattleMgr.IsUseTutorialSkip : false;
			StartTutorialUpdateTaskData(userTutorialIndex, isSkip, () =>
			{
				this.m_reportEndAgent.Finished();
			});
		}
		else
		{
			this.m_reportEndAgent.Finished();
		}
	}

	public void StartTutorialUpdateTaskData(int tutorial_step, bool isSkip, System.Action callback)
	{
		FinishTutorialReport(tutorial_step);
		// The static flag is set before the request is sent, not after it succeeds.
		if(tutorial_step == 31)
		{
            ntSetFinishTutorial = true;
		}
		TutorialUpdateTask task = new TutorialUpdateTask();
		task.SetParameter(tutorial_step, isSkip);

		// Runs on the agent, so destroying the agent object stops the request coroutine. The
		// callback fires only in the success callback.
		m_reportEndAgent.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode ResultCode) =>
		{
			callback.Call();
		}
		, Wizard.BaseTask.OnRequestFailed, Wizard.BaseTask.OnFailedErrorCode, true, false, true));
	}

	public LitJson.JsonData GetFinishResponseData()
	{
		return null;
	}

	public System.Collections.Generic.List<UserAchievement> GetUserAchievementList()
	{
		return new System.Collections.Generic.List<UserAchievement>();
	}

	public System.Collections.Generic.List<UserMission> GetUserMissionList()
	{
		return new System.Collections.Generic.List<UserMission>();
	}

	public void Destroy()
	{
		// Destroying the object also removes the agent, so read IsEnd only before this call.
		Object.Destroy(this.m_reportEndAgentObj);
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

	private void FinishTutorialReport(int tutorial_step)
	{
	}
}
