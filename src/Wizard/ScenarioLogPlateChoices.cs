/*
 * Draws one logged set of choices onto a fixed set of labels and highlights the one that was
 * picked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogPlateChoices : ScenarioLogPlateBase
	{
		[SerializeField]
		private UILabel[] _choiceTextLabels;

		private readonly Color ChosenLabelColor = new Color(255f / 255f, 253f / 255f, 235f / 255f);

		private readonly Color NotChosenLabelColor = new Color(102f / 255f, 101f / 255f, 94f / 255f);


		public void Init(IReadOnlyList<string> choiceTextList, int chosenIndex)
		{
			// Choices beyond the label count are not shown. For example, 3 choices on 4 labels
			// fill labels 0 to 2 and hide label 3.
			var length = Mathf.Min(choiceTextList.Count, _choiceTextLabels.Length);

			for (var i = 0; i < length; ++i)
			{
				var label = _choiceTextLabels[i];
				label.gameObject.SetActive(true);
				label.text = choiceTextList[i];
				// If chosenIndex is out of range, every label gets the not-chosen colour.
				label.color = i == chosenIndex ? ChosenLabelColor : NotChosenLabelColor;
			}

			for (var i = length; i < _choiceTextLabels.Length; ++i)
			{
				_choiceTextLabels[i].gameObject.SetActive(false);
			}
		}
	}
}
