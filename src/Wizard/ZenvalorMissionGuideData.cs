namespace Wizard
{
	/// <summary>
	/// A row of the mission guide: a step of a mission's guide, its texts and where its button
	/// jumps to.
	/// </summary>
	public class ZenvalorMissionGuideData : ZenvalorCommonData
	{
		public int id;
		public int missionId;
		// 0: 通常のガイド, それ以外: 画像付きのガイド
		public int isNormal;
		public int JumpId;
		public string name;
		public string desc;
		public string tips;
		public string icon;
		public string url;
		public int chara_id;
		public int chapter_id;
		public int section_id;

		/// <summary>
		/// Columns: id, mission id, kind, jump id, name, description, tips, icon, url, class id,
		/// chapter id, section id.
		/// </summary>
		public ZenvalorMissionGuideData(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			missionId = SafeConvertInt(columns[index++]);
			isNormal = SafeConvertInt(columns[index++]);
			JumpId = SafeConvertInt(columns[index++]);
			name = columns[index++];
			desc = columns[index++];
			tips = columns[index++];
			icon = columns[index++];
			url = columns[index++];
			chara_id = SafeConvertInt(columns[index++]);
			chapter_id = SafeConvertInt(columns[index++]);
			section_id = SafeConvertInt(columns[index++]);
		}
	}
}
