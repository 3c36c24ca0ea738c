/*
 * Shows the current gathering's settings in a close-only dialog and lets the user stop the
 * gathering. Create builds the dialog and the prefab instance and passes both to Initialize, which
 * keeps the dialog so StopGathering can hide it later. The stop button asks for confirmation, then
 * sends an interrupt request. When the resulting notice starts closing, it calls
 * Gathering.BackToMyPageForDrop.
 */
using System;
using UnityEngine;

namespace Wizard
{
	public class GatheringSettingDialog : MonoBehaviour
	{
		[SerializeField]
		private GatheringRuleView _ruleView;

		[SerializeField]
		private UIButton _stopButton;

		private const int ADDITIONAL_DIALOG_DEPTH = 15;

		private DialogBase _dialog;

		public static void Create(GameObject prefab, GatheringInfo info)
		{
			DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
			UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<GatheringSettingDialog>().Initialize(info, dialogBase);
		}

		private void Initialize(GatheringInfo info, DialogBase dialog)
		{
			this._dialog = dialog;
			dialog.SetObj(base.gameObject);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			dialog.SetTitleLabel(Data.SystemText.Get("Gathering_Information_0012"));
			dialog.SetSize(DialogBase.Size.M);
			this._ruleView.SetGatheringInfo(info);
		}

		private void Start()
		{
			// The click handler is attached in Start, which runs after Create has already called
			// Initialize.
			this._stopButton.onClick.Add(new EventDelegate(delegate
			{
				this.OnClickStopButton();
			}));
		}


		private void OnClickStopButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
			SystemText systemText = Data.SystemText;
			dialogBase.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialogBase.SetButtonText(systemText.Get("Gathering_Information_0018"), systemText.Get("Common_0005"), null, null);
			dialogBase.SetText(systemText.Get("Gathering_Information_0017"), false);
			dialogBase.SetTitleLabel(Data.SystemText.Get("Gathering_Information_0020"));
			dialogBase.SetSize(DialogBase.Size.S);
			// Depth 15, the same value as ADDITIONAL_DIALOG_DEPTH, is also given to the completion
			// notice in StopGathering.
			dialogBase.SetPanelDepth(15);
			dialogBase.onPushButton1 = delegate
			{
				this.StopGathering();
			};
		}

		private void StopGathering()
		{
			GatheringInterruptTask gatheringInterruptTask = new GatheringInterruptTask();
			// The result code is not inspected; the settings dialog is hidden and the notice shown
			// whenever the request finishes.
			base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(gatheringInterruptTask, delegate(Cute.NetworkTask.ResultCode code)
			{
				this._dialog.SetActive(false);
				DialogBase dialogBase = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Gathering_Information_0019"), "", null, "");
				dialogBase.SetPanelDepth(15);
				dialogBase.OnCloseStart = delegate
				{
					Gathering.BackToMyPageForDrop();
				};
			}, null, null, true, false, true, true));
		}
	}
}
