using LitJson;

namespace Wizard
{
	/// <summary>
	/// One mission of a quest: its name and points, and how far the player has come towards its
	/// target.
	/// </summary>
	public class QuestMissionData
	{
		public int MissionId { get; private set; }
		public string Name { get; private set; }
		public int Point { get; private set; }
		public int CurrentNum { get; private set; }
		public int TargetNum { get; private set; }
		public bool IsClear { get; private set; }

		/// <summary>From mission_id, name, point, current_num, target_num and is_clear.</summary>
		public QuestMissionData(JsonData data)
		{
			MissionId = data["mission_id"].ToInt();
			Name = data["name"].ToString();
			Point = Has(data, "point") ? data["point"].ToInt() : 0;
			CurrentNum = Has(data, "current_num") ? data["current_num"].ToInt() : 0;
			TargetNum = Has(data, "target_num") ? data["target_num"].ToInt() : 0;
			// A mission without its own flag is clear once its count reaches the target.
			IsClear = Has(data, "is_clear") ? data["is_clear"].ToBoolean() : TargetNum > 0 && CurrentNum >= TargetNum;
		}

		private static bool Has(JsonData data, string key)
		{
			return data.Keys.Contains(key) && data[key] != null;
		}
	}
}
