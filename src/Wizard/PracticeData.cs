using LitJson;

namespace Wizard
{
	/// <summary>
	/// A practice opponent of the practice info: its class, its difficulty and the text of it, the
	/// degree shown with it, and whether it is a campaign one or under maintenance.
	/// </summary>
	public class PracticeData
	{
		public int ClassId { get; private set; }
		public int Difficulty { get; private set; }
		public string Text { get; private set; }
		public int DegreeId { get; private set; }
		public bool IsCampaign { get; private set; }
		public bool IsMaintenance { get; private set; }

		/// <summary>
		/// From class_id, difficulty, text, degree_id, is_campaign and is_maintenance.
		/// </summary>
		public PracticeData(JsonData data)
		{
			ClassId = data.GetValueOrDefault("class_id", 0);
			Difficulty = data.GetValueOrDefault("difficulty", 0);
			Text = data.GetValueOrDefault("text", "");
			DegreeId = data.GetValueOrDefault("degree_id", 0);
			IsCampaign = data.GetValueOrDefault("is_campaign", false);
			IsMaintenance = data.GetValueOrDefault("is_maintenance", false);
		}
	}
}
