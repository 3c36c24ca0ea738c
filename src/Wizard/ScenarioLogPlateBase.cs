/*
 * Base for backlog plates; it shows a separator line on Awake, and the backlog hides that line on
 * its last plate.
 */
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogPlateBase : MonoBehaviour
	{
		[SerializeField]
		private GameObject _line;


		public void Awake()
		{
			_line.SetActive(true);
		}

		public void HideLine()
		{
			_line.SetActive(false);
		}
	}
}
