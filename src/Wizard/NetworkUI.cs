/*
 * Presents network loading and error UI to the networking layer by implementing Cute.INetworkUI,
 * reached through a shared, lazily made instance. Each error method builds a dialog, from fixed
 * text ids or from ErrorDialog data found by result code or key, and most keep the last one in
 * _errorDialog so IsOpenErrorDialog and CloseErrorDialog can check or dismiss it. Retry, title and
 * mypage buttons send a method name to the NetworkManager game object, which handles the choice.
 * keepLastRequest guards against stacking dialogs: the retry and mypage popups set it and return
 * early while it is set, and closing those dialogs clears it.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
    public class NetworkUI : Cute.INetworkUI
    {
        // Singleton.
        private static NetworkUI instance;
        /// <summary>
        /// The instance is made on first call and reused after that.
        /// </summary>
        public static NetworkUI GetInstance()
        {
            if (instance == null)
            {
                instance = new NetworkUI();
            }
            return instance;
        }

        /// <summary>
        /// The constructor is public, so other instances can be made apart from the shared one,
        /// each with its own flag and dialog field.
        /// </summary>
        public NetworkUI()
        {
            keepLastRequest = false;
        }

        /// <summary>
        /// Holds the last error dialog recorded here; not every popup stores itself, e.g. the
        /// retry-or-title dialog and the store dialog leave it as it was.
        /// </summary>
        DialogBase _errorDialog;

        /// <summary>
        /// Shared panel depth given to the dialogs built in this class.
        /// </summary>
        const int DEAPTH = 6000;
        const int PC_ERROR_NEW_VERSION_AVAILABLE = 214;

        /// <summary>
        /// While true, OpenRetryAndToTitleErrorPopUp and OpenGoToMypageErrorPopUp do nothing, so
        /// only one of them shows at a time.
        /// </summary>
        public bool keepLastRequest;

        public bool IsKeepLastRequest()
        {
            return keepLastRequest;
        }

        public void SetKeepLastRequest(bool flag)
        {
            keepLastRequest = flag;
        }

        public void StartLoading(bool notEditor)
        {
            if (notEditor)
            {
                UIManager.GetInstance().createInSceneCenterLoading(true, false, false, null);
            }
            else
            {
                UIManager.GetInstance().createInSceneCenterLoading(true, false, false, null);
            }
        }

        public void StopLoading()
        {
            // The null check lets this run when no UIManager exists yet.
            if (UIManager.GetInstance() != null)
            {
                UIManager.GetInstance().closeInSceneCenterLoading(false, false);
            }
        }

        /// <summary>
        /// システムメッセージ取得
        /// </summary>
        public string GetText(string code)
        {
            // When the lookup is null or empty the code itself is returned, e.g. a missing
            // "System_0012" shows as "System_0012".
            string text = "";
            text = Data.SystemText.Get(code);
            if (string.IsNullOrEmpty(text))
                text = code;
            return text;
        }

        public void GoToMypage()
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
        }

        public void SoftwareRest()
        {
            SoftwareReset.exec();
        }

        public void OpenRetryAndToTitleErrorPopUp(string title, string message, string errorCode)
        {
            // A second call while a guarded dialog is up is dropped.
            if (keepLastRequest)
            {
                return;
            }
            keepLastRequest = true;
            // The loading indicator is closed first so it does not stay over the dialog.
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(DEAPTH);
            dialog.SetTitleLabel(title);
            dialog.SetText(message);
            // The first button sends "Retry" and the second "ReturnToTitle" to the NetworkManager
            // object.
            dialog.SetReturnMsg(Toolbox.NetworkManager.gameObject, "Retry", "ReturnToTitle");
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            dialog.SetButtonText(GetText("System_0012"), GetText("System_0006"));
            dialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
            dialog.SetVisibleContactButton(true, errorCode);
            // Clearing the flag on close lets the next network error open a dialog again.
            dialog.OnClose = () =>
            {
                keepLastRequest = false;
            };
        }

        public void OpenGoToMypageErrorPopUp(string title, string message, string errorCode)
        {
            if (keepLastRequest)
            {
                return;
            }
            keepLastRequest = true;
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(DEAPTH);
            // Empty title or message are swapped for default error text; null is not, since only
            // "" is compared.
            dialog.SetTitleLabel(title == "" ? GetText("Error_0002") : title);
            dialog.SetText(message == "" ? GetText("System_0011") : message);
            dialog.SetReturnMsg(Toolbox.NetworkManager.gameObject, "GoToMypage");
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(GetText("System_0010"));
            dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
            dialog.SetVisibleContactButton(true, errorCode);
            dialog.OnClose = () =>
            {
                keepLastRequest = false;
            };
            _errorDialog = dialog;
        }

	    public void OpenGoToTitleErrorPopUp(string title, string message, string errorCode)
	    {
            // This popup clears the guard rather than setting it and has no close handler, so it
            // does not block the guarded popups.
            keepLastRequest = false;
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(DEAPTH);
            dialog.SetTitleLabel(title);
            dialog.SetText(message);
            dialog.SetReturnMsg(Toolbox.NetworkManager.gameObject, "ReturnToTitle");
            // A title equal to the System_0022 text gets an OK-only layout; any other title gets a
            // gray return-to-title button.
            if (title == GetText("System_0022"))
            {
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            }
            else
            {
                dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
                dialog.SetButtonText(GetText("System_0006"));
                dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
            }
            dialog.SetVisibleContactButton(true, errorCode);
            _errorDialog = dialog;
	    }

        public void OpenCloseOnlyErrorPopUp(int resultCode)
        {
            // Title, text and buttons all come from ErrorDialog data for the result code.
            _errorDialog = ErrorDialog.Dialog.Create(resultCode);
        }

        public void OpenAccountBlockErrorPopUp(int resultCode, string message)
        {
            _errorDialog = ErrorDialog.Dialog.Create(resultCode);

            if (!string.IsNullOrEmpty(message))
            {
                _errorDialog.SetText(message);
            }
        }

        public void OpenAccountLimitedBlockErrorPopUp(int resultCode, string endTimeText)
        {
            SystemText st = Data.SystemText;
            ErrorDialog.Data data = ErrorDialog.Dialog.FindData(resultCode);
            DialogBase dialog = ErrorDialog.Dialog.Create(resultCode);
            // The body text id comes from the code's ErrorDialog data, and the block end time is
            // put into it as local long-format text.
            dialog.SetText(st.Get(data.BodyId, ConvertTime.ToLocal(endTimeText, ConvertTime.FORMAT.TIME_DATE_LONG)));
            _errorDialog = dialog;
        }

        public void OpenSessionErrorPopUp()
        {
            // Session errors always use result code 201.
            _errorDialog = ErrorDialog.Dialog.Create(201);
        }

        public bool isCloseDialogGroupError(int resultCode)
        {
            return NetworkDefine.IsCloseOnlyDialogError(resultCode);
        }

        public void OpenOtherServerErrorPopUp(int resultCode)
        {
            _errorDialog = ErrorDialog.Dialog.Create(resultCode);
        }
        

        /// <summary>
        /// The store dialog does not set _errorDialog or keepLastRequest.
        /// </summary>
        public void OpenGotoStoreErrorPopup(System.Action callback = null)
        {
            DialogBase m_dialog = UIManager.GetInstance().CreateDialogClose(true);
            m_dialog.SetTitleLabel(Data.SystemText.Get("Nt_AppVersion_001"));
            m_dialog.SetSize(DialogBase.Size.S);
            m_dialog.AddButton(DialogBase.ButtonType.Blue, true, Data.SystemText.Get("Nt_AppVersion_004"));
            m_dialog.AddButton(DialogBase.ButtonType.Blue, true, Data.SystemText.Get("Nt_AppVersion_003"));

            // The first button only runs the callback, if one was given; the second opens the
            // information page in a web view, resets the software when that view closes, and
            // closes this dialog itself.
            m_dialog.SetButtonDelegate(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(CustomPreference.GetInformationUrl(), "", null,
                () => { SoftwareReset.exec(); }, 0, null);
                m_dialog.Close();
            }, null);

            // Neither button closes the window on its own, so the dialog stays until code closes
            // it.
            m_dialog.isNotCloseWindowButton1 = true;
            m_dialog.isNotCloseWindowButton2 = true;
            m_dialog.SetText(Data.SystemText.Get("Nt_AppVersion_002"));
            m_dialog.SetFadeButtonEnabled(false);
            m_dialog.CloseOnOff(false);
            m_dialog.SetPanelDepth(DEAPTH);
            m_dialog.SetPanelSortingOrder(2);
            m_dialog.SetBackViewToNotCloseDialog();
        }

        public void OpenRetryFailErrorPopup()
        {
            keepLastRequest = false;
            // A fade is opened before the dialog, and this dialog is created with false unlike the
            // others.
            UIManager.GetInstance().CreatFadeOpen(null);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(DEAPTH);
            dialog.SetTitleLabel(GetText("Error_0002"));
            dialog.SetText(GetText("System_0018"));
            dialog.SetReturnMsg(Toolbox.NetworkManager.gameObject, "ReturnToTitle");
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(GetText("System_0006"));
            dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
            _errorDialog = dialog;
        }

        public void OpenTimeOutErrorPopUp()
        {
            // These popups use fixed ErrorDialog keys instead of result codes.
            _errorDialog = ErrorDialog.Dialog.Create("TIMEOUT");
        }

        public void OpenHttpStatusErrorPopUp()
        {
            _errorDialog = ErrorDialog.Dialog.Create("COMMUNICATION");
        }

        public void OpenResourceVersionUpPopUp()
        {
            _errorDialog = ErrorDialog.Dialog.Create("RES_VERSION_UP");
        }

        public void OpenAllMaintenancePopUp(int resultCode, string endTime)
        {
            SystemText st = Data.SystemText;

            // With no end time, the urgent maintenance entry is used and Common_0118 text fills
            // the spot where the time would go.
            if (string.IsNullOrEmpty(endTime))
            {
                string result = "URGENCY_MAINTENANCE";
                ErrorDialog.Data data = ErrorDialog.Dialog.FindData(result);
                DialogBase dialog = ErrorDialog.Dialog.Create(result);
                dialog.SetText(st.Get(data.BodyId, st.Get("Common_0118")));
                _errorDialog = dialog;
            }
            else
            {
                // With an end time, the entry for the result code is used and the time is shown as
                // local long-format text.
                ErrorDialog.Data data = ErrorDialog.Dialog.FindData(resultCode);
                DialogBase dialog = ErrorDialog.Dialog.Create(resultCode);
                dialog.SetText(st.Get(data.BodyId, ConvertTime.ToLocal(endTime, ConvertTime.FORMAT.TIME_DATE_LONG)));
                _errorDialog = dialog;
            }
        }

        public void OpenStrictServerErrorPopUp(int resultCode)
        {
            _errorDialog = ErrorDialog.Dialog.Create(resultCode);
        }

        public void OpenEachFunctionMaintenancePopUp(int resultCode)
        {
            _errorDialog = ErrorDialog.Dialog.Create(resultCode);
        }

        public void OpenSocialServiceNoResponseErrorPopup()
        {
            SystemText st = Data.SystemText;
            DialogBase dialog = ErrorDialog.Dialog.Create("SOCIAL_SERVICE_NO_RESPONSE");
            // The social service name is put into the body text of the SOCIAL_SERVICE_NO_RESPONSE
            // entry.
            string replaceServieName = Cute.SocialServiceUtility.GetSocialServiceName();
            ErrorDialog.Data data = ErrorDialog.Dialog.FindData("SOCIAL_SERVICE_NO_RESPONSE");
            dialog.SetText(st.Get(data.BodyId, replaceServieName));
            _errorDialog = dialog;
        }

        /// <summary>
        /// ダイアログ開いてるか
        /// </summary>
        /// <returns></returns>
        public bool IsOpenErrorDialog()
        {
            return _errorDialog != null;
        }

        /// <summary>
        /// ダイアログ閉じる
        /// </summary>
        public void CloseErrorDialog()
        {
            // The field is cleared even when no dialog was open, so IsOpenErrorDialog returns
            // false afterwards.
            if (_errorDialog != null)
                _errorDialog.Close();
            _errorDialog = null;
        }
        //チャレンジモードの番手変更のエラーポップアップのみなTOP以外から開きたいときなどはこちらで
        public void OpenChangeBanshuSessionErrorPopUp()
        {
            // Always uses result code 99202.
            _errorDialog = ErrorDialog.Dialog.Create(99202);
        }

        public void OpenNetworkSolutionAlert()
        {
            // MEMO : バグ箇所探し時に定数にしてある値を忘れるので、変数に代入して置く
            var url = GetText("Nt_Url_002");
            var title = GetText("Nt_Error_001");
            var message = GetText("Nt_Error_002");
            var buttonLabelRetry = GetText("Nt_Error_003");
            var buttonLabelDevAccount = GetText("Nt_Error_004");
            var returnTargetName = "ServerListManager";
            var returnMethodRetry = "Retry";
            // The native alert reports back to the object named ServerListManager with the method
            // Retry, not to NetworkManager.
            NtCustomPlugin.OpenNetworkSolutionAlert(url, title, message, buttonLabelRetry, buttonLabelDevAccount, returnTargetName, returnMethodRetry);

            // コールバック到達時にUIリアクションが存在しない為、以降のリトライは連打guard用の制御を行わない
            keepLastRequest = true;
        }
        
	    public void OpenOverseasIpBlockErrorPopUp() 
        {
            SystemText st = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(st.Get("Nt_IpBlock_001"));
            dialog.SetText(st.Get("Nt_IpBlock_002"));
            dialog.SetVisibleContactButton(false, "");
            dialog.SetPanelDepth(DEAPTH);
            dialog.SetPanelSortingOrder(2);

            // With the transfer flag on, button 1 opens QR code scanning, button 2 opens the
            // appeal popup, and closing without a choice resets the software.
            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.TRANSFER_BUTTON_FLAG))
            {
                dialog.AddButton(DialogBase.ButtonType.Red, false, st.Get("Nt_IpBlock_023"));
                dialog.AddButton(DialogBase.ButtonType.Blue, true, st.Get("Nt_IpBlock_003"));

                dialog.onPushButton1 = () =>
                {
                    this.CloseErrorDialog();
                    UIManager.OpenQrCodeScan();
                };
                dialog.onPushButton2 = () =>
                {
                    this.CloseErrorDialog();
                    this.OpenOverseasIpBlockAppealPopUp();
                };

                dialog.onCloseWithoutSelect = () =>
                {
                    SoftwareReset.exec();
                };
            }
            else
            {
                // With the flag off, button 1 opens the appeal popup and button 2 returns to the
                // title.
                dialog.SetFadeButtonEnabled(false);
                dialog.AddButton(DialogBase.ButtonType.Blue, false, st.Get("Nt_IpBlock_003"));
                dialog.AddButton(DialogBase.ButtonType.BackToTitle, true);

                dialog.onPushButton1 = () =>
                { 
                    this.CloseErrorDialog();
                    this.OpenOverseasIpBlockAppealPopUp();
                };
            }
            
            // Any open web view dialog is closed so it does not cover this one.
            UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(false);
            _errorDialog = dialog;
        }

        public void OpenOverseasIpBlockAppealPopUp()
        {
            // Must run while the current scene's UI is a TitleUI; otherwise the cast gives null
            // and the call throws.
            var dialog = (UIManager.GetInstance().GetUiBaseOfCurrentScene() as TitleUI).CreateOverseasIpBlockAppealPop();

            UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(false);
            _errorDialog = dialog;
        }
            
        public void OpenOverseasIpBlockAppealFinishedPopUp()
        {
            SystemText st = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(st.Get("Nt_IpBlock_009"));
            dialog.SetText(st.Get("Nt_IpBlock_010"));
            dialog.SetVisibleContactButton(false, "");
            // This dialog's only button returns to the title.
            dialog.AddButton(DialogBase.ButtonType.BackToTitle, true);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetPanelDepth(DEAPTH);
            dialog.SetPanelSortingOrder(2);
            
            UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(false);
            _errorDialog = dialog;
        }
    }

}
