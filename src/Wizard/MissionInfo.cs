/*
 * Reads the mission list answer into lists of UserMission and UserAchievement plus the receive
 * type. MissionInfo carries this detail beside the header. The constructor fills the achievements
 * first, then the missions, adding rows in answer order. Each field falls back to 0, empty text or
 * false when its key is missing.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The answer of the mission list.
	/// </summary>
	public class MissionInfo : HeaderData
	{
		/// <summary>
		/// Built with null, so a MissionInfo made without an answer holds empty lists and the Auto
		/// receive type.
		/// </summary>
		public MissionInfoDetail data = new MissionInfoDetail(null);
	}

	/// <summary>
	/// The player's missions as the mission answers send them (each mission's first reward is the
	/// one shown), the achievements' next levels and how cleared missions are received.
	/// </summary>
	public class MissionInfoDetail
	{
		// 報酬の受け取り方
		public enum eMissionReceiveType
		{
			Manual = 0,
			Auto = 1,
		}

		public List<UserMission> user_mission_list = new List<UserMission>();
		public List<UserAchievement> user_achievement_list = new List<UserAchievement>();
		/// <summary>
		/// Stays Auto unless the answer sends mission_receive_type. A number other than 0 or 1 is
		/// still cast and kept.
		/// </summary>
		public eMissionReceiveType mission_receive_type = eMissionReceiveType.Auto;

		public MissionInfoDetail(JsonData data)
		{
			if (data == null || !data.IsObject)
			{
				return;
			}
			if (Has(data, "mission_receive_type"))
			{
				mission_receive_type = (eMissionReceiveType)data["mission_receive_type"].ToInt();
			}
			if (Has(data, "user_achievement_list") && data["user_achievement_list"].IsArray)
			{
				JsonData achievements = data["user_achievement_list"];
				for (int i = 0; i < achievements.Count; i++)
				{
					JsonData row = achievements[i];
					UserAchievement achievement = new UserAchievement();
					achievement.achievement_type = Has(row, "achievement_type") ? row["achievement_type"].ToInt() : 0;
					achievement.level = Has(row, "level") ? row["level"].ToInt() : 0;
					achievement.name = Has(row, "name") ? row["name"].ToString() : "";
					achievement.require_number = Has(row, "require_number") ? row["require_number"].ToInt() : 0;
					achievement.total_count = Has(row, "total_count") ? row["total_count"].ToInt() : 0;
					achievement.is_received = Has(row, "is_received") && row["is_received"].ToBoolean();
					achievement.reward_type = Has(row, "reward_type") ? row["reward_type"].ToInt() : 0;
					achievement.RewardUserGoodsId = Has(row, "reward_detail_id") ? row["reward_detail_id"].ToLong() : 0L;
					achievement.reward_number = Has(row, "reward_number") ? row["reward_number"].ToInt() : 0;
					user_achievement_list.Add(achievement);
				}
			}
			// Returning here is the last step, so a missing mission list leaves the achievements
			// already read in place.
			if (!Has(data, "user_mission_list") || !data["user_mission_list"].IsArray)
			{
				return;
			}
			JsonData missions = data["user_mission_list"];
			for (int i = 0; i < missions.Count; i++)
			{
				JsonData row = missions[i];
				UserMission mission = new UserMission();
				mission.id = Has(row, "id") ? row["id"].ToInt() : 0;
				mission.mission_name = Has(row, "mission_name") ? row["mission_name"].ToString() : "";
				mission.require_number = Has(row, "require_number") ? row["require_number"].ToInt() : 0;
				mission.total_count = Has(row, "total_count") ? row["total_count"].ToInt() : 0;
				mission.achieved_message = Has(row, "achieved_message") ? row["achieved_message"].ToString() : "";
				// Only the first entry of reward_list is read. With an empty or missing list, the
				// reward fields keep UserMission's defaults.
				if (Has(row, "reward_list") && row["reward_list"].IsArray && row["reward_list"].Count > 0)
				{
					JsonData reward = row["reward_list"][0];
					mission.reward_type = Has(reward, "reward_type") ? reward["reward_type"].ToInt() : 0;
					mission.RewardUserGoodsId = Has(reward, "reward_detail_id") ? reward["reward_detail_id"].ToLong() : 0L;
					mission.reward_number = Has(reward, "reward_number") ? reward["reward_number"].ToInt() : 0;
				}
				user_mission_list.Add(mission);
			}
		}

		private static bool Has(JsonData data, string key)
		{
			// Unlike LoadDetail's reader, this one also accepts null, so array rows can be checked
			// without a separate guard.
			return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
		}
	}
}
