using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// The advice a lost battle's result screen shows: the defeat advice rows of the master and
	/// the jump links their content ids name.
	/// </summary>
	public class BattleFailedNtManager
	{
		private static BattleFailedNtManager _instance;

		public static BattleFailedNtManager GetInstance()
		{
			if (_instance == null)
			{
				_instance = new BattleFailedNtManager();
			}
			return _instance;
		}

		/// <summary>
		/// The advice to show: the row of the lowest id whose condition cells are all blank, or,
		/// when every row has conditions, the row of the lowest id. With no rows loaded, an advice
		/// without content.
		/// </summary>
		public NtBattleFailConditionMaster getBattleFailContent()
		{
			IDictionary<int, NtBattleFailConditionMaster> rows = Data.Master.NtBattleFailConditionDic;
			if (rows == null || rows.Count == 0)
			{
				return new NtBattleFailConditionMaster();
			}
			List<NtBattleFailConditionMaster> ordered = rows.Values.OrderBy(row => row.id).ToList();
			NtBattleFailConditionMaster unconditioned = ordered.FirstOrDefault(row => row.conditions.All(string.IsNullOrEmpty));
			return unconditioned ?? ordered[0];
		}

		/// <summary>The jump link of a content id, or null when the master has none.</summary>
		public NtBattleFailJumpItemMaster getBattleJumpItem(int contentId)
		{
			IDictionary<int, NtBattleFailJumpItemMaster> items = Data.Master.NtBattleFailJumpItemDic;
			NtBattleFailJumpItemMaster item;
			if (items == null || !items.TryGetValue(contentId, out item))
			{
				return null;
			}
			return item;
		}
	}
}
