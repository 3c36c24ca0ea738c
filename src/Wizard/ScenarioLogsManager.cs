/*
 * Accumulates backlog entries and builds the scrolling backlog UI from them on demand. Dispose
 * destroys that UI and empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogsManager : MonoBehaviour
	{
		[SerializeField]
		private ScenarioLogsUI _logsUIPrefab;
		private ScenarioLogsUI _logsUI;

		private readonly List<ScenarioLogData> _logDataList = new List<ScenarioLogData>();


		public void Dispose()
		{
			if (_logsUI != null)
			{
				Destroy(_logsUI.gameObject);
			}

			_logDataList.Clear();
		}

		public void AddLogData(ScenarioLogData data)
		{
			// The first entry for a TextId wins, so logging the same line again is ignored. Two
			// entries with a null TextId also count as equal.
			if (_logDataList.Any(d => d.TextId == data.TextId))
			{
				return;
			}

			_logDataList.Add(data);
		}

		public ScenarioLogsUI CreateLogsUI()
		{
			_logsUI = gameObject.AddChild(_logsUIPrefab.gameObject).GetComponent<ScenarioLogsUI>();
			_logsUI.Init(_logDataList);

			return _logsUI;
		}
	}
}
