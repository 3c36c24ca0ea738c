/*
 * Response wrapper that carries the user's achievement list in its data field, alongside the
 * standard header.
 */
using System.Collections.Generic;
using Wizard;

public class AchievementInfo : HeaderData 
{
    public AchievementInfoDetail data;
}

public class AchievementInfoDetail
{
    public List<UserAchievement> user_achievement_list;
}
