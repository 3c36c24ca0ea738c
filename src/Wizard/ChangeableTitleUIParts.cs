/*
 * Fills the serialized tap-to-start label, when one is assigned, with system text once Init is
 * called.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
	public class ChangeableTitleUIParts : MonoBehaviour
	{
		[SerializeField]
		private UILabel _labelTapToStart;

		public void Init()
		{
			SetLabelTapToStart();
		}

		/// <summary>
		/// Text "Tap To Start" の設定
		/// </summary>
		private void SetLabelTapToStart()
		{
			if (_labelTapToStart == null)
				return;
			_labelTapToStart.text = Data.SystemText.Get("System_0048");
		}
	}
}
