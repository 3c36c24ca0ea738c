using System.Collections.Generic;
using LitJson;

/// <summary>
/// What every network battle's finish answer tells: the leader's experience and level, the
/// result, the rewards of missions and of the win, and the missions and achievements reached.
/// BattleFinishResponsProcessing fills it from the answer.
/// </summary>
public class MatchFinishBase
{
    public JsonData _responseData;
    public int get_class_chara_experience;
    public int class_chara_experience;
    public int class_chara_level;
    public BattleManagerBase.BATTLE_RESULT_TYPE battleResult;
    public int continue_lose;
    public List<ReceivedReward> _missionRewards = new List<ReceivedReward>();
    public List<ReceivedReward> _victoryRewards = new List<ReceivedReward>();
    /// <summary>Set once the answer has been read.</summary>
    public bool IsProcessed;

    public AchievedInfo AchievedInfo { get; private set; }

    public List<UserMission> achieved_mission_list { get { return AchievedInfo._missions; } }
    public List<UserAchievement> achieved_achievement_list { get { return AchievedInfo._achievements; } }

    public MatchFinishBase()
    {
        AchievedInfo = new AchievedInfo();
    }
}
