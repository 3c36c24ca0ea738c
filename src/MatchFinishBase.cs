using System.Collections.Generic;

/// <summary>
/// The answer to the end of a match, common to the kinds of match: how it ended, the class
/// experience got, what was achieved and the rewards of missions and of the victory.
/// IsProcessed is set once the answer has been read into it.
/// </summary>
public class MatchFinishBase
{
	public LitJson.JsonData _responseData;
	public BattleManagerBase.BATTLE_RESULT_TYPE battleResult;
	public int get_class_chara_experience;
	public int class_chara_experience;
	public int class_chara_level;
	// 連敗数
	public int continue_lose;
	public List<ReceivedReward> _missionRewards = new List<ReceivedReward>();
	public List<ReceivedReward> _victoryRewards = new List<ReceivedReward>();
	public bool IsProcessed;

	public AchievedInfo AchievedInfo { get; set; }

	public List<UserMission> achieved_mission_list { get { return AchievedInfo._missions; } }
	public List<UserAchievement> achieved_achievement_list { get { return AchievedInfo._achievements; } }

	public MatchFinishBase()
	{
		AchievedInfo = new AchievedInfo();
	}
}
