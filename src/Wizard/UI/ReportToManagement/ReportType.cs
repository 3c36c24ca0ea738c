/*
 * Each toggle reports its 1-based position to onSelect when it turns on; the third toggle reports
 * 3. Turning a toggle off reports nothing.
 */
using UnityEngine;

namespace Wizard.UI.ReportToManagement
{
	public class ReportType : MonoBehaviour
	{
		public delegate void IntDelegate (int selectType);
		
		[SerializeField] private UIToggle[] _choices;

		public void AddSelectCallback (IntDelegate onSelect)
		{
			for (int i = 0; i < _choices.Length; i++)
			{
				// Per-iteration copies, so each closure keeps its own toggle and type.
				int type = i + 1;
				UIToggle choice = _choices[i];

				EventDelegate.Add(choice.onChange, () =>
				{
					if (choice.value)
					{
						onSelect(type);
					}
				});
			}
		}
	}
}
