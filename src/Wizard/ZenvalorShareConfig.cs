namespace Wizard
{
	/// <summary>
	/// A row of the share settings: the title, description and the text for each channel.
	/// </summary>
	public class ZenvalorShareConfig : ZenvalorCommonData
	{
		public int id;
		public string title;
		public string desc;
		public string weibo;
		public string weixin_friend;
		public string weixin_circle;

		/// <summary>
		/// Columns: id, title, description, Weibo text, Weixin friend text, Weixin moments text.
		/// </summary>
		public ZenvalorShareConfig(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			title = columns[index++];
			desc = columns[index++];
			weibo = columns[index++];
			weixin_friend = columns[index++];
			weixin_circle = columns[index++];
		}
	}
}
