/*
 * Viewer ID entry dialog: Create instantiates the prefab, and Init places it in a common close
 * dialog with an empty field and a confirm button that is disabled until the input is valid.
 */
using System;
using UnityEngine;

namespace Wizard
{
	public class DialogInputViewerId : UIBase
	{
		[SerializeField] private UIInputWizard _uiInputViewerId;
		public static void Create(string title,string rightBtnText,Action<int> onPushRightBtn)
		{
			var obj = GameObject.Instantiate(Resources.Load("UI/layoutParts/DialogInputViewerId")) as GameObject;
			obj.GetComponent<DialogInputViewerId>().Init(title,rightBtnText,onPushRightBtn);
		}

		public void Init(string title, string rightBtnText, Action<int> onPushRightBtn)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();

			dialog.SetTitleLabel(title);
			dialog.SetSize(DialogBase.Size.S);
			
			dialog.SetObj(this.gameObject);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(rightBtnText);


			dialog.onPushButton1 = () =>
			{
				// Reachable only while the button is enabled, which the onChange check allows only
				// for input UIUtil.IsValidViewerId accepts; the parsed number goes to the caller.
				onPushRightBtn.Invoke(Int32.Parse(this._uiInputViewerId.value));
			};
			// The first flag disables the blue button until a valid ID is typed.
			dialog.SetButtonDisable(true, false, false, false);
			this._uiInputViewerId.value = string.Empty;
			// Clearing first keeps a single validation listener on the field.
			this._uiInputViewerId.onChange.Clear();
			this._uiInputViewerId.onChange.Add(new EventDelegate(() =>
			{
				dialog.SetButtonDisable(!UIUtil.IsValidViewerId(_uiInputViewerId.value),false, false, false);
			}));
		}
	}
}
