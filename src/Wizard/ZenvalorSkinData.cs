/*
 * Holds skin voice-line rows and before/after string pairs, each filled from string columns in a
 * fixed order.
 */
namespace Wizard
{
	public class ZenvalorSkinData
	{
		public int skin_id { get; private set; }
		public string cv_name { get; private set; }
		public string motion_type { get; private set; }
		public string line_text { get; private set; }

		/// <summary>
		/// The read cursor is a field rather than a local, so it stays at 4 after construction.
		/// </summary>
		private int index = 0;
		public ZenvalorSkinData(string[] columns)
		{
			skin_id = int.Parse(columns[index++]);
			cv_name = columns[index++];
			motion_type = columns[index++];
			line_text = columns[index++];
		}
	}

	public class ZenvalorSkinReplaceBanshu
	{
		public string before_replace = "";
		public string afer_replace = "";

		public ZenvalorSkinReplaceBanshu(string[] columns)
		{
			int index = 0;
			before_replace = columns[index++];
			afer_replace = columns[index++];
		}
	}

}
