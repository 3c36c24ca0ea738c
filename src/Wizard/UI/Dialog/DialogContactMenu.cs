/*
 * Handles a contact menu's two buttons. Each button plays the decide sound, opens the support
 * dialog or the report dialog, and then closes the dialog passed to SetDialog.
 */
using UnityEngine;
using Wizard.UI.ReportToManagement;

namespace Wizard.UI.Dialog
{
    public class DialogContactMenu : MonoBehaviour
    {
        // 所属するダイアログ
        private DialogBase _dialog;

        /// <summary>
        /// 所属するダイアログをセット
        /// </summary>
        public void SetDialog(DialogBase dialog)
        {
            _dialog = dialog;
        }

        public void OnBtnContact()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogSupport.Create();
            // SetDialog must be called first, or _dialog is null here and Close throws.
            _dialog.Close();
        }

        public void OnBtnReport()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogReportToManagement.Create();
            _dialog.Close();
        }
    }
}
