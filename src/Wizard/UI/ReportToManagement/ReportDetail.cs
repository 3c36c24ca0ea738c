/*
 * Report text input with a live character counter. Awake uses EventDelegate.Set, which replaces
 * the onChange and onSelect lists. AddChangeCallback and AddSelectCallback must therefore be
 * called after Awake, or their handlers are lost.
 */
using UnityEngine;

namespace Wizard.UI.ReportToManagement
{
	public class ReportDetail : MonoBehaviour
	{
		public delegate void StringDelegate (string inputText);
		
		[SerializeField] private UIInputWizard _input;
		[SerializeField] private UILabel _nowInputLengthLabel;
		[SerializeField] private UILabel _maxInputLengthLabel;

		public const int MAX_INPUT_LENGTH = 500;

		private void Awake ()
		{
			SetNowInputLengthText(0);
			
			EventDelegate.Set(_input.onChange, () =>
			{
				SetNowInputLengthText(_input.value.Length);
			});
			
			EventDelegate.Set(_input.onSelect, () =>
			{
			});
		}
		
		public void AddChangeCallback (StringDelegate onChange)
		{
			EventDelegate.Add(_input.onChange, () =>
			{
				onChange(_input.value);
			});
		}

		public void AddSelectCallback (System.Action onSelect)
		{
			EventDelegate.Add(_input.onSelect, () =>
			{
				onSelect();
			});
		}

		private void SetNowInputLengthText (int length)
		{
			_nowInputLengthLabel.text = length.ToString();
			// The counter turns red outside 1 to MAX_INPUT_LENGTH: 0 is red, 1 through 500 are
			// normal, and 501 is red.
			bool isInvalid = (length <= 0 || MAX_INPUT_LENGTH < length);
			_nowInputLengthLabel.color = isInvalid ? LabelDefine.TEXT_COLOR_RED : LabelDefine.TEXT_COLOR_NORMAL;
		}
	}
}
