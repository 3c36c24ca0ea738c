using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A row of the class information list: the classes shown, in order, for a chaos id.
	/// </summary>
	public class ClassInfomationOrder : Master.ReadFromCsv
	{
		public int ChaosId { get; private set; }
		public List<int> ClassIds { get; private set; }

		/// <summary>
		/// Columns: chaos id, then the class ids (one a column, or several split by ':').
		/// </summary>
		public void ReadCsvColumns(string[] columns)
		{
			ChaosId = int.Parse(columns[0]);
			ClassIds = new List<int>();
			for (int i = 1; i < columns.Length; i++)
			{
				foreach (string id in columns[i].Split(':'))
				{
					if (!string.IsNullOrEmpty(id))
					{
						ClassIds.Add(int.Parse(id));
					}
				}
			}
		}
	}
}
