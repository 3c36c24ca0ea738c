/*
 * Collects choice data for one branch point and, on request, spawns a choices UI from a prefab
 * under this object. When the player picks, the manager destroys the UI and clears the collected
 * data before it forwards the result, so the next branch starts from an empty list.
 */
using Cute;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class ScenarioChoicesManager : MonoBehaviour
	{
		public bool ExistsChoices => 0 < _choiceDataList.Count;

		public bool IsShowingChoicesUI => _choicesUI != null;


		[SerializeField]
		private ScenarioChoicesUI _choicesUIPrefab;

		private ScenarioChoicesUI _choicesUI;

		public void Dispose()
		{
			if (_choicesUI != null)
			{
				Destroy(_choicesUI.gameObject);
			}

			_choiceDataList.Clear();
		}

		public void AddChoiceData(ScenarioChoiceData data)
		{
			_choiceDataList.Add(data);
		}

		public void CreateChoicesUI(Action<ScenarioChoicesChosenResult> chooseCallback)
		{
			// With no choices collected, no UI is created and the callback is never called.
			if (_choiceDataList.Count == 0)
			{
				return;
			}

			_choicesUI = gameObject.AddChild(_choicesUIPrefab.gameObject).GetComponent<ScenarioChoicesUI>();
			_choicesUI.Init(_choiceDataList, result =>
			{
				Dispose();
				chooseCallback?.Call(result);
			});
		}

		private readonly List<ScenarioChoiceData> _choiceDataList = new List<ScenarioChoiceData>();
	}
}
