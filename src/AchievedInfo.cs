/*
 * Turns the achievement part of a server answer into lists the caller reads. Read fills a list
 * only when its key holds a JSON array, so one answer can update some lists and leave the others
 * as they were. Both constructors start from empty lists and an empty lottery entry, so no field
 * is null after construction unless an answer supplies one.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.Lottery;

/// <summary>
/// What an answer says the player achieved: the rewards received, the missions and
/// achievements reached, and a lottery entry earned.
/// </summary>
public class AchievedInfo
{
	public List<ReceivedReward> _rewards = new List<ReceivedReward>();
	public List<UserMission> _missions = new List<UserMission>();
	public List<UserAchievement> _achievements = new List<UserAchievement>();
	public LotteryApplyData _lotteryData = LotteryApplyData.EmptyData();

	public AchievedInfo()
	{
	}

	public AchievedInfo(JsonData data)
	{
		Read(data);
	}

	/// <summary>
	/// Reads reward_list, achieved_mission_list, achieved_achievement_list and lottery_data;
	/// a list missing keeps what was there.
	/// </summary>
	public void Read(JsonData data)
	{
		if (data == null || !data.IsObject)
		{
			return;
		}
		JsonData list;
		// A key that is present but null, or that is not an array, counts as missing, and the old
		// list is kept rather than cleared.
		if (TryGetArray(data, "reward_list", out list))
		{
			// A fresh list replaces the old one, so reading the same answer twice does not double
			// the rewards.
			_rewards = new List<ReceivedReward>();
			for (int i = 0; i < list.Count; i++)
			{
				_rewards.Add(new ReceivedReward(list[i]));
			}
		}
		if (TryGetArray(data, "achieved_mission_list", out list))
		{
			_missions = new List<UserMission>();
			for (int i = 0; i < list.Count; i++)
			{
				// Only these four mission fields are read; a missing one becomes "" or 0.
				UserMission mission = new UserMission();
				mission.mission_name = list[i].GetValueOrDefault("mission_name", "");
				mission.require_number = list[i].GetValueOrDefault("require_number", 0);
				mission.total_count = list[i].GetValueOrDefault("total_count", 0);
				mission.achieved_message = list[i].GetValueOrDefault("achieved_message", "");
				_missions.Add(mission);
			}
		}
		if (TryGetArray(data, "achieved_achievement_list", out list))
		{
			_achievements = new List<UserAchievement>();
			for (int i = 0; i < list.Count; i++)
			{
				UserAchievement achievement = new UserAchievement();
				achievement.achieved_message = list[i].GetValueOrDefault("achieved_message", "");
				_achievements.Add(achievement);
			}
		}
		JsonData lottery;
		// lottery_data is taken whenever the key exists, without the null or type check the lists
		// get.
		if (data.TryGetValue("lottery_data", out lottery))
		{
			_lotteryData = new LotteryApplyData(lottery);
		}
	}

	private static bool TryGetArray(JsonData data, string key, out JsonData list)
	{
		return data.TryGetValue(key, out list) && list != null && list.IsArray;
	}
}
