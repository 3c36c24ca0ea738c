/*
 * Dialog for reporting a player to management. Create builds an XL dialog with the prefab held by
 * UIManager, passes it the battle ID and routes the first button to OnPushConfirmButton without
 * closing. Start registers callbacks that keep the chosen report type and the typed detail.
 * OnPushConfirmButton checks the report interval, that both fields are filled and the length
 * limit, then asks for confirmation before sending BattleReportTask. OnReportFinished records the
 * report time, shows a success dialog, closes the form and, for a battle report, sends the last
 * trace log.
 */
using UnityEngine;
using System;
using static Cute.Toolbox;
using Cute;

namespace Wizard.UI.ReportToManagement
{
    public class DialogReportToManagement : MonoBehaviour
    {

        [SerializeField]
        private ReportType _reportTypeComp;
        [SerializeField]
        private ReportDetail _reportDetailComp;

        [SerializeField]
        private UISlider _scrollBar;

        private DialogBase _rootDialog;
        private long _battleId;
        /// <summary>
        /// Minimum number of minutes between reports, measured from LAST_REPORT_DATETIME.
        /// </summary>
        private const int REPORTABLE_INTERVAL_MIN = 10;

        private const int UNSET_REPORT_TYPE = -1;
        /// <summary>
        /// Default for Create; a report with this ID is not tied to a battle and sends no trace
        /// log.
        /// </summary>
        public const long UNSET_BATTLE_ID = -1;

        /// <summary>
        /// -1 means no report type has been picked yet.
        /// </summary>
        private int _selectedReportType = UNSET_REPORT_TYPE;
        private string _inputtedReportDetail;

        public static DialogBase Create(long battleId = UNSET_BATTLE_ID)
        {
            var sysText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.XL);
            dialog.SetTitleLabel(sysText.Get("Con_Management_002_Title"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(sysText.Get("Con_Management_005_Button"), null, null, null);

            var obj = (GameObject)UnityEngine.Object.Instantiate(UIManager.GetInstance().DialogReportToManagement.gameObject);
            obj.GetComponentInChildren<UIInput>().selectAllTextOnFocus = false;

            DialogReportToManagement dialogScript = obj.GetComponent<DialogReportToManagement>();
            dialogScript.Init(dialog, battleId);
            dialog.SetObj(obj);

            dialog.onPushButton1 = () =>
            {
                dialogScript.OnPushConfirmButton(); 
            };

            // Keeps the form open after the first button so a failed check leaves the input;
            // OnReportFinished closes it.
            dialog.isNotCloseWindowButton1 = true;

            return dialog;
        }

        void Start()
        {
            _reportTypeComp.AddSelectCallback(ReportTypeSelectCallback);
            _reportDetailComp.AddChangeCallback(ReportDetailChangeCallback);
            _reportDetailComp.AddSelectCallback(ReportDetailSelectCallback);
        }

        private void ReportTypeSelectCallback(int selectType)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            _selectedReportType = selectType;
        }

        private void ReportDetailChangeCallback(string inputDetail)
        {
            _inputtedReportDetail = inputDetail;
        }

        private void ReportDetailSelectCallback()
        {
            // Selecting the detail field moves the scroll bar to its end value.
            _scrollBar.value = 1.0f;
        }

        public void Init(DialogBase rootDialog, long battleId)
        {
            _rootDialog = rootDialog;
            _battleId = battleId;
        }

        public void OnPushConfirmButton()
        {
  
            // 通報間隔チェック
            var lastTime = DateTime.Parse(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_REPORT_DATETIME));
            // E.g. a last report at 09:55 gives 8 minutes at 10:03, so the error dialog shows; at
            // 10:05 it is exactly 10, which is not less than 10, so the report goes on.
            if ((System.DateTime.Now - lastTime).TotalMinutes < REPORTABLE_INTERVAL_MIN)
            {
                ErrorDialog.Dialog.Create(1251);
                return;
            }

            // 未入力チェック
            if (_selectedReportType == UNSET_REPORT_TYPE || string.IsNullOrEmpty(_inputtedReportDetail))
            {
                // The type must have been set by its callback and the detail must be non-empty.
                ErrorDialog.Dialog.Create(1252);
                return;
            }

            // リクエスト文字数チェック
            if (_inputtedReportDetail.Length > 500)
            {
                // Length counts UTF-16 characters, so 500 passes and 501 is refused.
                ErrorDialog.Dialog.Create(1253);
                return;
            }

            // (※)ここまで来たら通報処理を実行できます

            // 通報確認ダイアログ
            var sysText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            //通報確認ダイアログのPanelDepthを上げて、通報された相手名ダイアログと被らないようにする。
            dialog.SetPanelDepth(_rootDialog.GetPanelDepth()+5);
            dialog.SetTitleLabel(sysText.Get("Con_Management_002_Title"));
            dialog.SetText(sysText.Get("Con_Management_006_Body"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(sysText.Get("Con_Management_004_Button"), null, null, null);
            dialog.onPushButton1 = () =>
            {
                BattleReportTask task = new BattleReportTask();
                task.SetParameter(_battleId, _selectedReportType, _inputtedReportDetail);
                // Only the success callback is passed; both failure handlers are null.
                StartCoroutine(Toolbox.NetworkManager.Connect(task, OnReportFinished, null, null, true, false, true, true));
            };

        }

        /// <summary>
        /// The time is stored only here, after a successful send, so a failed send does not start
        /// the interval. DateTime.Now.ToString() and the DateTime.Parse in OnPushConfirmButton both
        /// use the current culture.
        /// </summary>
        private void OnReportFinished(NetworkTask.ResultCode error)
        {
            //通報日時を記録
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_REPORT_DATETIME, System.DateTime.Now.ToString());

            // 報告成功ダイアログ
            var sysText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetTitleLabel(sysText.Get("Con_Management_003_Title"));
            dialog.SetText(sysText.Get("Con_Management_007_Body"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            //最初のダイアログを閉じる
            _rootDialog.Close();

            // 対戦通報の場合ログ送信
            if (_battleId != UNSET_BATTLE_ID)
            {
                // Only reports made with a real battle ID send the trace log.
                LocalLog.SendLastTraceLog(() =>
                    {

                    });
            }
        }

    }
}
