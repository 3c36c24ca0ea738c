namespace Wizard
{
	/// <summary>
	/// A row of the battle information table shown in the battle log: the condition under which
	/// it shows, the expression of its value, the text key of its description and its place in
	/// the list (-1: not shown).
	/// </summary>
	public class BattleInformation : Master.ReadFromCsv
	{
		public int Priority { get; private set; }
		public string Condition { get; private set; }
		public string Value { get; private set; }
		public string Desc { get; private set; }

		/// <summary>
		/// Columns: priority, condition, value, description text key. A priority that is not a
		/// number gives -1.
		/// </summary>
		public void ReadCsvColumns(string[] columns)
		{
			int index = 0;
			int priority;
			Priority = int.TryParse(columns[index++], out priority) ? priority : -1;
			Condition = columns[index++];
			Value = columns[index++];
			Desc = columns[index++];
		}
	}
}
