/*
 * Holds the item acquisition history parsed from a JSON array, one ItemAcquireHistory per element
 * in array order; the parameterless constructor leaves Histories null.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard.Scripts.Network.Data.TaskData
{
	/// <summary>
	/// 獲得アイテム履歴情報
	/// </summary>
	public class ItemAcquireHistoryInfo
	{
		/// <summary>
		/// 獲得履歴の一覧
		/// </summary>
		public List<TableData.ItemAcquireHistory> Histories { get; private set; }

		public ItemAcquireHistoryInfo()
		{
		}

		public ItemAcquireHistoryInfo(JsonData data)
		{
			Histories = new List<TableData.ItemAcquireHistory>();

			for (int i = 0; i < data.Count; i++)
			{
				TableData.ItemAcquireHistory history = new TableData.ItemAcquireHistory(data[i]);

				Histories.Add(history);
			}
		}
	}
}
