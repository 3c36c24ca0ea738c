/*
 * Builds one plate per choice inside a grid, lays the plates out and fades them in. Each plate's
 * click action is a closure over its own index. It fades every plate out, and only after the
 * chosen plate's fade finishes does it run that choice's own callback and then report a result,
 * built from the list and index, to the caller.
 */
using Cute;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class ScenarioChoicesUI : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _platesGrid;

		[SerializeField]
		private ScenarioChoicePlate _choicePlatePrefab;

		private List<ScenarioChoicePlate> _plates;


		public void Init(IReadOnlyList<ScenarioChoiceData> choiceDataList, Action<ScenarioChoicesChosenResult> chooseCallback)
		{
			CreateChoicePlates(choiceDataList, chooseCallback);
			_platesGrid.Reposition();

			FadeinChoicePlates();
		}

		private void CreateChoicePlates(IReadOnlyList<ScenarioChoiceData> choiceDataList, Action<ScenarioChoicesChosenResult> chooseCallback)
		{
			_plates = new List<ScenarioChoicePlate>();

			for (var i = 0; i < choiceDataList.Count; ++i)
			{
				var chooseAction = CreateChooseAction(choiceDataList, i, chooseCallback);
				var plate = CreateChoicePlate(choiceDataList[i].Text, chooseAction);

				_plates.Add(plate);
			}
		}

		private ScenarioChoicePlate CreateChoicePlate(string choiceText, Action onChoose)
		{
			var plate = _platesGrid.gameObject.AddChild(_choicePlatePrefab.gameObject).GetComponent<ScenarioChoicePlate>();
			plate.Init(choiceText, onChoose);

			return plate;
		}

		/// <summary>
		/// chosenIndex is captured separately for each plate, so each closure reports its own
		/// position in choiceDataList.
		/// </summary>
		private Action CreateChooseAction(IReadOnlyList<ScenarioChoiceData> choiceDataList, int chosenIndex, Action<ScenarioChoicesChosenResult> chooseCallback)
		{
			return () =>
			{
				FadeoutChoicePlates(chosenIndex, () =>
				{
					choiceDataList[chosenIndex].ChooseCallback?.Call();

					var chosenResult = new ScenarioChoicesChosenResult(choiceDataList, chosenIndex);

					chooseCallback?.Call(chosenResult);
				});
			};
		}

		private void FadeinChoicePlates()
		{
			_plates.ForEach(plate => plate.Fadein());
		}

		private void FadeoutChoicePlates(int chosenIndex, Action finishCallback)
		{
			// Only the chosen plate receives finishCallback, so the per-choice and caller
			// callbacks fire from its fade alone; the other plates fade without a callback.
			for (var i = 0; i < _plates.Count; ++i)
			{
				if (i == chosenIndex)
				{
					_plates[i].FadeoutWhenChosen(finishCallback);
				}
				else
				{
					_plates[i].Fadeout();
				}
			}
		}
	}
}
