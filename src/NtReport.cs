/*
 * Sets up a report form with a selector over three report reasons taken from system text. Its text
 * input greys out the parent dialog's first button while empty. Init must run with a DialogBase on
 * the parent object. The reason button opens a DrumrollDialog whose callback stores the chosen
 * index and text, and pressing decide copies that text into reportType.
 */
using System.Collections.Generic;

using UnityEngine;

using Cute;

using Wizard;

public class NtReport : MonoBehaviour {
	[SerializeField] private UIButton btnChange;
	[SerializeField]private GameObject notice;
	public UILabel reportType;
	public UIInput reportInput;
	private List<string> textList;
	private int defaultIndex;
	private DialogBase dialogBase;
	private string selectText;

	public void Init(){
		textList = new List<string> (){
			Wizard.Data.SystemText.Get("Nt_Report_006"),
			Wizard.Data.SystemText.Get("Nt_Report_007"),
			Wizard.Data.SystemText.Get("Nt_Report_008")
		};
		reportType.text = textList [defaultIndex];
		dialogBase = transform.parent.gameObject.GetComponent<DialogBase> ();
		reportInput.onChange.Clear ();
		reportInput.onChange.Add (new EventDelegate (new EventDelegate.Callback (OnInputValueChange)));

		//report类型
		UIEventListener.Get(btnChange.gameObject).onClick = (go) => 
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			System.Action<int> dockIndex = (index) =>
			{
				// Keeping defaultIndex makes the drumroll reopen on the last chosen reason.
				defaultIndex = index;
				selectText = textList[index];
			};

			//第2引数はスクロールレイヤーの関係でちゃんと変更できない。

			var m_DrumrollDialog = Wizard.DrumrollDialog.Create(textList, defaultIndex, dockIndex);
			m_DrumrollDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Report_001"));
			m_DrumrollDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			m_DrumrollDialog.SetPanelDepth(7);
			m_DrumrollDialog.onPushButton1 = () => {
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				// selectText stays null until the drumroll reports a choice, so deciding without
				// scrolling keeps the current label.
				if (selectText != null)
				{
					reportType.text = selectText;
				}
			};
		};
	}

	//根据输入文本长度判断确定按钮能否点击
	private void OnInputValueChange(){
		// Any non-empty text enables the first button and hides the notice; clearing the input
		// greys the button and shows the notice again.
		if (!string.IsNullOrEmpty( this.reportInput.value)) {
			notice.SetActive (false);
			UIManager.SetObjectToGrey(dialogBase.button1.gameObject,false,true);
		} else {
			notice.SetActive (true);
			UIManager.SetObjectToGrey(dialogBase.button1.gameObject,true,true);
		}
	}
}
