using System.Collections.Generic;

/// <summary>
/// The answer to the end of a practice battle: the class experience got, and what was achieved.
/// </summary>
public class PracticeFinishDetail
{
    public LitJson.JsonData _responseData;
    public int get_class_chara_experience;
    public int class_chara_experience;
    public int class_chara_level;

    public List<UserMission> achieved_mission_list { get { return AchievedInfo._missions; } }
    public List<UserAchievement> achieved_achievement_list { get { return AchievedInfo._achievements; } }
    public List<ReceivedReward> Rewards { get { return AchievedInfo._rewards; } }

    public AchievedInfo AchievedInfo { get; private set; }

    public PracticeFinishDetail()
    {
        AchievedInfo = new AchievedInfo();
    }
}
