/*
 * Handles the My Page button for the two-pick arena. A player who has not joined gets an entry
 * dialog, and picking a payment there opens a confirmation dialog. Confirming closes the entry
 * dialog and switches to the two-pick scene with the chosen payment. A player who has already
 * joined gets a resume dialog that switches to the same scene with no payment. Scene setup is
 * handed over through static fields on TwoPickUI, which are set before each scene change.
 */
using UnityEngine;

namespace Wizard
{
	public class MyPageTransitionButton2Pick : MyPageTransitionButton
	{
		/// <summary>
		/// Panel depth applied only to the confirmation dialog; the entry dialog keeps its default
		/// depth.
		/// </summary>
		private const int		ENTRY_CONFIRM_DIALOG_DEPTH	= 10;
		/// <summary>
		/// Stored by ShowEntryDialog so the confirmation's blue button can close it before the
		/// scene change.
		/// </summary>
		private DialogBase		_entryDialog;
		[SerializeField]
		private ArenaCommonEntryDialog _entryDialogPrefab;
		[SerializeField]
		private ArenaBuyDialog _entryConfirmDialogPrefab;

		private ArenaTwoPickData	EntryData{ get{ return Data.ArenaData.TwoPickData; } }

		protected override void ButtonClickCallback()
		{
			if (!EntryData.isJoin)
			{
				ShowEntryDialog();
			} else {
				ShowResumeConfirmDialog();
			}
		}

		private void ShowEntryDialog()
		{
			SystemText systemText	= Data.SystemText;

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(systemText.Get("Dia_Arena_001_Title"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			ArenaCommonEntryDialog content	= Instantiate(_entryDialogPrefab.gameObject).GetComponent<ArenaCommonEntryDialog>();
			// The content reports the chosen payment type through this delegate, which opens the
			// confirmation for that type.
			content.Init(systemText.Get("TwoPick_Entry_0001"), systemText.Get("Arena_0035"), WebViewHelper.WebViewType.NONE, EntryData, delegate(ArenaData.eARENA_PAY payType){
				ShowEntryConfirmDialog(payType);
			}, dialog);
			dialog.SetObj(content.gameObject);
			_entryDialog = dialog;
		}

		private void ShowEntryConfirmDialog(ArenaData.eARENA_PAY payType)
		{
			SystemText systemText	= Data.SystemText;

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();

			dialog.SetPanelDepth(ENTRY_CONFIRM_DIALOG_DEPTH);

			dialog.SetTitleLabel( systemText.Get("Arena_0005") );
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText( systemText.Get("Dia_Arena_003_Button") );
			dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
			// The entry dialog is closed first, then the scene change starts with the confirmed
			// payment type.
			dialog.onPushButton1 =
				() => {
				_entryDialog.Close();
				Entry2Pick(payType);
			};
			var dialogObj = 	Instantiate(_entryConfirmDialogPrefab.gameObject);
			dialog.SetObj(dialogObj.gameObject);
			ArenaBuyDialog buyDialogComponent = dialogObj.GetComponent<ArenaBuyDialog>();
			// Each case passes the cost and current balance for its own currency; any other value
			// calls no Set method, so the content is left unfilled.
			switch (payType)
			{
			case ArenaData.eARENA_PAY.Ticket:
				// "Arena_0042" contains no "Colosseum", so the ticket dialog takes its
				// common-ticket text branch.
				buyDialogComponent.SetTicketConfirmDialog(EntryData.ticketCost, PlayerStaticData.UserTwoPickTicketNum, "Arena_0042", "icon_2pick_s");
				break;
			case ArenaData.eARENA_PAY.Rupy:
				buyDialogComponent.SetRupyConfirmDialog(EntryData.rupyCost, PlayerStaticData.UserRupyCount, "Arena_0042");
				break;
			case ArenaData.eARENA_PAY.Crystal:
				buyDialogComponent.SetClystalConfirmDialog(EntryData.crystalCost, PlayerStaticData.UserCrystalCount, "Arena_0042");
				break;
			}
		}

		private void Entry2Pick(ArenaData.eARENA_PAY payType)
		{
			// The static mode and pay type are set before the scene change so the two-pick scene
			// can read them.
			TwoPickUI.mode		= TwoPickUI.eARENA_MODE.TWOPICK;
			TwoPickUI.payType	= payType;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick);
		}

		private void ShowResumeConfirmDialog()
		{
			SystemText systemText	= Data.SystemText;

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();

			dialog.SetTitleLabel(systemText.Get("TwoPick_Resume_0001"));
			dialog.SetText(systemText.Get("TwoPick_Resume_0002"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(systemText.Get("TwoPick_Resume_0003"));
			dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
			dialog.onPushButton1 =
				Resume2Pick;
		}

		private void Resume2Pick()
		{
			TwoPickUI.mode		= TwoPickUI.eARENA_MODE.TWOPICK;
			// Resuming takes no new payment, so None is passed as the pay type.
			TwoPickUI.payType	= ArenaData.eARENA_PAY.None;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick);
		}
	}
}
