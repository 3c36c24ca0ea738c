/*
 * Turns one row of string columns into a battle fail condition record: an id, a '#'-joined list of
 * content ids, and every column after those two as a condition string.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class NtBattleFailConditionMaster
	{
		public int id;

		public List<int> contentIds;

		public string content = "";

		public List<string> conditions;

		/// <summary>A row without content ids or conditions.</summary>
		public NtBattleFailConditionMaster()
		{
			contentIds = new List<int>();
			conditions = new List<string>();
		}

		public NtBattleFailConditionMaster(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			content = columns[index++];
			conditions = new List<string>();
			contentIds = new List<int>();
			// Each '#' piece must be an integer, so content "3#7" gives contentIds [3, 7], while
			// an empty content column makes int.Parse throw.
			string[] list = content.Split('#');
			for (int i = 0; i < list.Length; ++i)
			{
				contentIds.Add(int.Parse(list[i]));
			}

			for (int i = index; i < columns.Length; ++i)
			{
				conditions.Add(columns[i]);
			}
		}
	}
}
