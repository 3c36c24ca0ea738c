/*
 * Story result with experience values, the raw response JSON, and achieved missions, achievements
 * and rewards. The three lists forward to one AchievedInfo, which the constructor creates so they
 * never read through null.
 */
using System.Collections.Generic;

public class StoryFinishDetail
{
    public LitJson.JsonData _responseData;
    public int get_class_chara_experience;
    public int class_chara_experience;
    public int class_chara_level;

    public List<UserMission> achieved_mission_list { get { return AchievedInfo._missions; } }
    public List<UserAchievement> achieved_achievement_list { get { return AchievedInfo._achievements; } }
    public List<ReceivedReward> Rewards { get { return AchievedInfo._rewards; } }

    public AchievedInfo AchievedInfo { get; private set; }

    public StoryFinishDetail()
    {
        AchievedInfo = new AchievedInfo();
    }

}
