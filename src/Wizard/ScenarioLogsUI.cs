/*
 * Turns the logged entries into plates in a grid inside a scroll view, picking a prefab for each
 * entry type, then repositions the grid so the plates are laid out. Voiced narration reuses the
 * message prefab with an empty name, while unvoiced narration has its own prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogsUI : MonoBehaviour
	{
		public UIScrollView ScrollView => _platesScrollView;

		public float ScrollStartValue
		{
			get
			{
				// Compares the stacked height of all grid children, each counted at the grid's
				// cell height, with the panel height. For example, a cellHeight of 120 and 5
				// plates give 600, which is above a 500 panel, so 1 is returned; otherwise the
				// result is 0.
				if (_platesGrid.cellHeight * _platesGrid.transform.childCount > _platesScrollView.panel.height)
				{
					return 1f;
				}

				return 0f;
			}
		}


		[SerializeField]
		private UIScrollView _platesScrollView;

		[SerializeField]
		private UIGrid _platesGrid;

		[SerializeField]
		private ScenarioLogPlateMessage _logPlateMessagePrefab;

		[SerializeField]
		private ScenarioLogPlateChoices _logPlateChoicesPrefab;

		[SerializeField]
		private ScenarioLogPlateNarrationNoVoice _logPlateNarrationNoVoicePrefab;


		public void Init(IReadOnlyList<ScenarioLogData> logDataList)
		{
			CreateLogPlates(logDataList);
			_platesGrid.Reposition();
		}

		private void CreateLogPlates(IReadOnlyList<ScenarioLogData> logDataList)
		{
			if (logDataList.Count == 0)
			{
				return;
			}

			// Tracks the last plate actually created so its separator line can be hidden. Unknown
			// entries are skipped and never become lastPlate.
			ScenarioLogPlateBase lastPlate = null;
			foreach (var logData in logDataList)
			{
				if (logData.Type == ScenarioLogData.LogType.Unknown) continue;

				lastPlate = CreateLogPlate(logData);
			}

			// Still null when every entry was Unknown.
			if (lastPlate != null)
			{
				lastPlate.HideLine();
			}
		}

		private ScenarioLogPlateBase CreateLogPlate(ScenarioLogData logData)
		{
			switch (logData.Type)
			{
				case ScenarioLogData.LogType.Message:
					var plateMessage = _platesGrid.gameObject.AddChild(_logPlateMessagePrefab.gameObject).GetComponent<ScenarioLogPlateMessage>();
					plateMessage.Init(logData.Name, logData.Message, logData.VoicePlayButtonClickCallback);
					return plateMessage;

				case ScenarioLogData.LogType.Choices:
					var plateChoices = _platesGrid.gameObject.AddChild(_logPlateChoicesPrefab.gameObject).GetComponent<ScenarioLogPlateChoices>();
					plateChoices.Init(logData.ChoiceTextList, logData.ChosenIndex);
					return plateChoices;

				case ScenarioLogData.LogType.NarrationWithVoice:
					var plateNarrationWithVoice = _platesGrid.gameObject.AddChild(_logPlateMessagePrefab.gameObject).GetComponent<ScenarioLogPlateMessage>();
					plateNarrationWithVoice.Init(string.Empty, logData.Narration, logData.VoicePlayButtonClickCallback);
					return plateNarrationWithVoice;

				case ScenarioLogData.LogType.NarrationNoVoice:
					var plateNarrationNoVoice = _platesGrid.gameObject.AddChild(_logPlateNarrationNoVoicePrefab.gameObject).GetComponent<ScenarioLogPlateNarrationNoVoice>();
					plateNarrationNoVoice.Init(logData.Narration);
					return plateNarrationNoVoice;

				// Reached only for type values outside the listed cases, since the caller already
				// filters out Unknown.
				default:
					return null;
			}
		}
	}
}
