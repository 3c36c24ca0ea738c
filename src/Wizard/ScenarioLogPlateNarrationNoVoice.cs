/*
 * Backlog plate for unvoiced narration; it shows only the narration text, wrapped to the label.
 */
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogPlateNarrationNoVoice : ScenarioLogPlateBase
	{
		[SerializeField]
		private UILabel _narrationLabel;

		public void Init(string narration)
		{
			_narrationLabel.SetWrapText(narration);
		}
	}
}
