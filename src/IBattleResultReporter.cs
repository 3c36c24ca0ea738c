/*
 * Declares a battle result reporter: Report takes the win flag, IsEnd and IsDataExist expose its
 * state, and further properties expose rewards, missions, achievements, experience, lottery and
 * home dialog data.
 */
using System.Collections.Generic;

using LitJson;

using Wizard;
using Wizard.Lottery;

using Debug = UnityEngine.Debug;

public interface IBattleResultReporter
{
	bool IsEnd { get; }

	void Report(bool isWin);

	void Destroy();

	JsonData GetFinishResponseData();

	List<UserAchievement> UserAchievement { get; }

	List<UserMission> UserMission { get; }

	List<ReceivedReward> MissionRewards { get; }

	List<ReceivedReward> VictoryRewards { get; }

	int RankExp { get; }

	int AfterRankExp { get; }

	int ClassExp { get; }

	int WinCount { get; }

	int RankExpBonus { get; }

	bool IsDataExist { get; }

	LotteryApplyData LotteryData { get; }

	MyPageHomeDialogData HomeDialogData { get; }
}
