namespace Wizard
{
	/// <summary>
	/// A tip of the loading screen: its title, text and image.
	/// </summary>
	public class ZenvalorLoadingTipData : ZenvalorCommonData
	{
		public int id;
		public string title;
		public string desc;
		public string image;

		/// <summary>
		/// Columns: id, title, text, image.
		/// </summary>
		public ZenvalorLoadingTipData(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			title = columns[index++];
			desc = columns[index++];
			image = columns[index++];
		}
	}
}
