/*
 * Builds the account transfer dialog from one prefab whose child containers are shown or hidden
 * per display mode, so the same component serves the title screen, other screens, transfer-code
 * entry and transfer-code issuing. Init picks a mode, places this object in a new dialog and wires
 * every button. The code-entry and code-issue handlers close that dialog and ask
 * AccountTransferHelper for a new instance in the matching mode, then wire the input fields of
 * that instance's AccountBase. Button wording comes from flags in GameStartCheckTask, read once in
 * Awake. Passwords must pass CheckDataLinkPassword, and are run through Cryptographer.MakeMd5,
 * before a network task is started.
 */
using Cute;
using System;
using System.Linq;
using UnityEngine;
using Wizard.Dialog.DataLink;

namespace Wizard
{
    public class AccountBase : MonoBehaviour
    {
        // Parameter.

        // コンテナ.
        [SerializeField] private GameObject TransferContainer;
        [SerializeField] private GameObject InputContainer;
        /// <summary>
        /// Public so the handlers below can reach the input fields on the separate AccountBase that
        /// AccountTransferHelper creates for the code-entry dialog.
        /// </summary>
        [SerializeField] public IdPasswordInput _idPasswordInput;
        /// <summary>
        /// Read the same way from the AccountBase of the code-issue dialog built in
        /// OnClickPasswordSettingButton.
        /// </summary>
        [SerializeField] public PasswordSetting _passwordSetting;
        [SerializeField] private GameObject TopContainer;
        [SerializeField] private GameObject TitleContainer;
        [SerializeField] private GameObject OtherContainer;

        // 離すためのコンテナのposition
        private Vector3 AccountPos = new Vector3(0.0f, 70.0f, 0.0f);
        /// <summary>
        /// SetDisplayType moves TopContainer here in TITLE mode; AccountPos above is where
        /// TransferContainer goes in ACCOUNT_LINK mode.
        /// </summary>
        private Vector3 TopContainerPosition = new Vector3(0.0f, -110.0f, 0.0f);

        // 文言.
        private const int INDEX_TOP_LABEL = 0;
        private const int INDEX_MID_LABEL = 1;
        private const int INDEX_INPUT_LABEL = 2;
        private const int INDEX_BOTTOM_LABEL = 3;
        private const int INDEX_BUTTON_LABEL = 4;
        /// <summary>
        /// Holds the transfer buttons; Awake asks it to lay them out again after some are hidden.
        /// </summary>
        [SerializeField] private UIGrid ButtonGrid;

        // ボタン.
        // 引き継ぎコードボタン
        [SerializeField] public NguiObjs BtnTransferCode;
        // Game Centerボタン.
        [SerializeField] public NguiObjs BtnGameCenter;
        // Googleボタン.
        [SerializeField] public NguiObjs BtnGoogle;
        // facebookボタン.
        [SerializeField] public NguiObjs BtnFaceBook;
        // Appleボタン.
        [SerializeField] public NguiObjs BtnApple;
        // 引き継ぎボタン.
        [SerializeField] public NguiObjs ButtonGetCode;
        // 上のラベル
        [SerializeField] public UILabel CommonLabelTop;
        // 下のラベル
        [SerializeField] public UILabel CommonLabelBtm;

        // 定数.
        private const int MIN_PASSWORD_LENGTH = 8;
        /// <summary>
        /// Inclusive bounds used by CheckDataLinkPassword: lengths 8 and 16 pass, 7 and 17 fail.
        /// </summary>
        private const int MAX_PASSWORD_LENGTH = 16;

        // Framework method.

        private void Awake()
        {
            // SetLabels is only called here, so wording that depends on later flag changes appears
            // only on a newly created instance.
            SetLabels();
            // Only the transfer-code, Facebook and issue-code buttons stay visible; Init still
            // wires handlers for these three, but inactive objects receive no clicks.
            BtnGameCenter.gameObject.SetActive(false);
            BtnGoogle.gameObject.SetActive(false);
            BtnApple.gameObject.SetActive(false);
            // Set after hiding the buttons so the grid recomputes its layout from the buttons
            // still active.
            ButtonGrid.repositionNow = true;
        }
        // Inside method.

        private void SetLabels()
        {
            SystemText text = Data.SystemText;
            BtnTransferCode.labels[INDEX_TOP_LABEL].text = text.Get("Account_0094");     // 引き継ぎコードを入力する
            // A social button shows the in-progress text when its account type is already in
            // IsSocialAccountDataTransSet; otherwise it offers to start that transfer. The same
            // test repeats for the four account types.
            if (GameStartCheckTask.IsSocialAccountDataTransSet.Contains(CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY))
            {
                BtnGoogle.labels[INDEX_TOP_LABEL].text = text.Get("Account_0090");   // 引き継ぎ中
            }
            else
            {
                BtnGoogle.labels[INDEX_TOP_LABEL].text = text.Get("Account_0067");   // Googleアカウントを引き継ぐ
            }
            if (GameStartCheckTask.IsSocialAccountDataTransSet.Contains(CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER))
            {
                BtnGameCenter.labels[INDEX_TOP_LABEL].text = text.Get("Account_0090");   // 引き継ぎ中
            }
            else
            {
                BtnGameCenter.labels[INDEX_TOP_LABEL].text = text.Get("Account_0066");   // Game Centerを引き継ぐ
            }
            if (GameStartCheckTask.IsSocialAccountDataTransSet.Contains(CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK))
            {
                BtnFaceBook.labels[INDEX_TOP_LABEL].text = text.Get("Account_0090");     // 引き継ぎ中
            }
            else
            {
                BtnFaceBook.labels[INDEX_TOP_LABEL].text = text.Get("Account_0068");     // Facebookアカウントを引き継ぐ
            }
            if (GameStartCheckTask.IsSocialAccountDataTransSet.Contains(CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID))
            {
                BtnApple.labels[INDEX_TOP_LABEL].text = text.Get("Account_0090");        // 引き継ぎ中
            }
            else
            {
                BtnApple.labels[INDEX_TOP_LABEL].text = text.Get("Account_0160");        // Apple IDを引き継ぐ 
            }
            // Once IsSetTransitionPassword is true, which the success handler in
            // OnClickPasswordSettingButton sets, this button offers to change the code instead of
            // issuing one.
            ButtonGetCode.labels[INDEX_TOP_LABEL].text = GameStartCheckTask.IsSetTransitionPassword ? text.Get("Account_0100") : text.Get("Account_0099");    // 引き継ぎコード変更する : 引き継ぎコードを発行する
            CommonLabelTop.text = text.Get("Account_0095");     // 新端末で利用する場合に必要な引き継ぎコードを発行します。
            CommonLabelBtm.text = text.Get("Account_0073");     // iCloud一括引き継ぎに失敗している場合以下から引き継ぎを行ってください。
        }

        /// <summary>
        /// Only toggles containers and moves two of them. A mode that does not mention a container
        /// leaves it as it was, so OTHER keeps TopContainer and OtherContainer in whatever state
        /// the prefab or an earlier call left them. NONE has no case and changes nothing.
        /// </summary>
        public void SetDisplayType(AccountBase.DisplayType type)
        {
            switch (type)
            {
                case DisplayType.TITLE:  // タイトル画面
                    TransferContainer.SetActive(true);
                    InputContainer.SetActive(false);
                    _idPasswordInput.gameObject.SetActive(false);
                    _passwordSetting.gameObject.SetActive(false);
                    OtherContainer.SetActive(false);
                    TitleContainer.SetActive(false);
                    // TITLE moves the top block to TopContainerPosition and hides its child named
                    // "line", so TopContainer must have such a child.
                    TopContainer.transform.localPosition = TopContainerPosition;
                    TopContainer.transform.Find("line").gameObject.SetActive(false);
                    break;
                case DisplayType.OTHER: // その他タイトルにないとき
                    TransferContainer.SetActive(true);
                    InputContainer.SetActive(false);
                    _idPasswordInput.gameObject.SetActive(false);
                    _passwordSetting.gameObject.SetActive(false);
                    TitleContainer.SetActive(false);
                    break;
                case DisplayType.ACCOUNT_LINK:  // データ引継ぎ画面
                    TransferContainer.SetActive(true);
                    // With TopContainer and OtherContainer hidden, TransferContainer moves to
                    // AccountPos, 70 units above the origin.
                    TransferContainer.transform.localPosition = AccountPos;
                    InputContainer.SetActive(false);
                    _idPasswordInput.gameObject.SetActive(false);
                    _passwordSetting.gameObject.SetActive(false);
                    TopContainer.SetActive(false);
                    OtherContainer.SetActive(false);
                    break;
                case DisplayType.ID_PASSWORD_INPUT:  // 引継ぎコード入力画面
                    TransferContainer.SetActive(false);
                    InputContainer.SetActive(false);
                    // The entry and issue modes show only their own component and leave the top,
                    // title and other containers untouched.
                    _idPasswordInput.gameObject.SetActive(true);
                    _passwordSetting.gameObject.SetActive(false);
                    break;
                case DisplayType.PASSWORD_SETTING:  // 引継ぎコード発行画面
                    TransferContainer.SetActive(false);
                    InputContainer.SetActive(false);
                    _idPasswordInput.gameObject.SetActive(false);
                    _passwordSetting.gameObject.SetActive(true);
                    break;
            }
        }

        public enum DisplayType
        {
            /// <summary>
            /// SetDisplayType has no case for this value.
            /// </summary>
            NONE,
            TITLE,              // タイトル画面
            OTHER,              // その他
            ACCOUNT_LINK,       // アカウント引き継ぎ画面
            ID_PASSWORD_INPUT,  // 引継ぎコード入力画面
            PASSWORD_SETTING,   // 引継ぎコード発行画面
        }

        public enum TransitionOriginalScreen
        {
            TITLE,
            OTHER,
            /// <summary>
            /// Shares TITLE's underlying value, so either name compares equal. The value is only
            /// passed through to CreateAccountTransferDialog.
            /// </summary>
            Title = TITLE,
        }
        /// <summary>
        /// Returns the dialog that hosts this object. Each handler captures dialog, from, text and
        /// close_callback, and each call adds another delegate to every button's onClick list
        /// rather than replacing what is there.
        /// </summary>
        public DialogBase Init(DisplayType type, TransitionOriginalScreen from, Action close_callback = null)
        {
            SystemText text = Data.SystemText;
            SetDisplayType(type);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            // The dialog gets this GameObject as its content, so the containers chosen by
            // SetDisplayType above are what it shows.
            dialog.SetObj(gameObject);

            // パスワード設定ダイアログの場合はタイトルを設定しない.
            if (type != DisplayType.PASSWORD_SETTING)
            {
                // PASSWORD_SETTING is skipped because OnClickPasswordSettingButton sets that
                // dialog's title and buttons itself. OTHER gets the account wording; TITLE and
                // ACCOUNT_LINK get the data wording.
                if (type == DisplayType.OTHER)
                {
                    dialog.SetTitleLabel(text.Get("Account_0001")); // アカウントを引き継ぐ
                }
                else
                {
                    dialog.SetTitleLabel(text.Get("Account_0004")); // データを引き継ぐ
                }
                dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            }

            // 引継ぎコード入力.
            BtnTransferCode.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                // Closes this dialog and opens the code-entry dialog, passing the origin screen
                // through.
                OnClickIdPasswordInputButton(dialog, from);
            }));
            // Googleアカウントの引き継ぎ.
            BtnGoogle.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                // Each social handler closes the menu dialog first and records the chosen account
                // type in PressedTransitongButton for the transfer step. It then opens a confirm
                // dialog whose blue button starts that step.
                dialog.CloseWithoutSelect();
                UIManager.GetInstance().AccountTransferHelper.PressedTransitongButton = CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                DialogBase accountConfirmDialog = UIManager.GetInstance().CreateDialogClose(false);
                accountConfirmDialog.SetSize(DialogBase.Size.M);
                accountConfirmDialog.SetTitleLabel(text.Get("Account_0015"));      // Googleアカウントの引き継ぎ
                accountConfirmDialog.SetText(text.Get("Account_0077"), false);
                accountConfirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                accountConfirmDialog.SetButtonText(text.Get("Account_0084"), text.Get("Account_0080"), null, null);
                EventDelegate decisionbtn = new EventDelegate(() =>
                {
                    // The close_callback given to Init is passed on here.
                    UIManager.GetInstance().AccountTransferHelper.DataTransfer(close_callback);
                });
                accountConfirmDialog.SetButtonDelegate(decisionbtn);
            }));
            // Game Centerアカウントの引き継ぎ.
            BtnGameCenter.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                dialog.CloseWithoutSelect();
                UIManager.GetInstance().AccountTransferHelper.PressedTransitongButton = CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                DialogBase accountConfirmDialog = UIManager.GetInstance().CreateDialogClose(false);
                accountConfirmDialog.SetSize(DialogBase.Size.M);
                accountConfirmDialog.SetTitleLabel(text.Get("Account_0055"));      // Game Centerアカウントの引き継ぎ
                accountConfirmDialog.SetText(text.Get("Account_0078"), false);
                accountConfirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                accountConfirmDialog.SetButtonText(text.Get("Account_0084"), text.Get("Account_0080"), null, null);
                EventDelegate decisionbtn = new EventDelegate(() =>
                {
                    UIManager.GetInstance().AccountTransferHelper.DataTransfer();
                });
                accountConfirmDialog.SetButtonDelegate(decisionbtn);
            }));
            // facebookアカウントの引き継ぎ.
            BtnFaceBook.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                dialog.CloseWithoutSelect();
                UIManager.GetInstance().AccountTransferHelper.PressedTransitongButton = CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                DialogBase accountConfirmDialog = UIManager.GetInstance().CreateDialogClose(false);
                accountConfirmDialog.SetSize(DialogBase.Size.M);
                accountConfirmDialog.SetTitleLabel(text.Get("Account_0058"));      // facebook_アカウントの引き継ぎ
                accountConfirmDialog.SetText(text.Get("Account_0079"), false);
                accountConfirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                accountConfirmDialog.SetButtonText(text.Get("Account_0084"), text.Get("Account_0080"), null, null);
                EventDelegate decisionbtn = new EventDelegate(() =>
                {
                    // Confirming opens a URL window of type FACEBOOK instead of calling
                    // DataTransfer.
                    UIManager.GetInstance().WebViewHelper.CreateOpenURLWindow(WebViewHelper.UrlType.FACEBOOK);
                });
                accountConfirmDialog.SetButtonDelegate(decisionbtn);
            }));
            // apple.アカウントの引き継ぎ.
            BtnApple.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                dialog.CloseWithoutSelect();
                UIManager.GetInstance().AccountTransferHelper.PressedTransitongButton = CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                DialogBase accountConfirmDialog = UIManager.GetInstance().CreateDialogClose(false);
                accountConfirmDialog.SetSize(DialogBase.Size.M);
                accountConfirmDialog.SetTitleLabel(text.Get("Account_0158"));
                accountConfirmDialog.SetText(text.Get("Account_0161"), false);
                accountConfirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                accountConfirmDialog.SetButtonText(text.Get("Account_0084"), text.Get("Account_0080"), null, null);
                EventDelegate decisionbtn = new EventDelegate(() =>
                {
                });
                accountConfirmDialog.SetButtonDelegate(decisionbtn);
            }));
            // 引継ぎコード発行.
            ButtonGetCode.buttons[0].onClick.Add(new EventDelegate(() =>
            {
                // Closes this dialog and starts the two-step code-issue flow.
                OnClickPasswordSettingButton(dialog, from);
            }));

            return dialog;
        }

        /// <summary>
        /// The IdPasswordInput wired here belongs to the new dialog's AccountBase, not to this
        /// instance, whose dialog has just been closed.
        /// </summary>
        private void OnClickIdPasswordInputButton(DialogBase previousDialog, TransitionOriginalScreen from)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            previousDialog.CloseWithoutSelect();
            DialogBase idPasswordInputDialog = UIManager.GetInstance().AccountTransferHelper.CreateAccountTransferDialog(DisplayType.ID_PASSWORD_INPUT, from);
            // Reached through the new dialog's InsideObject, so that object must carry an
            // AccountBase.
            IdPasswordInput idPasswordInputObject = idPasswordInputDialog.InsideObject.GetComponent<AccountBase>()._idPasswordInput;

            UIInputWizard idInput = idPasswordInputObject._idInput;
            UIInputWizard passwordInput = idPasswordInputObject._passwordInput;

            // ダイアログのボタン設定.
            EventDelegate checkButton = new EventDelegate(() =>
            {
                // Runs on every change. The decision button is enabled only while both fields are
                // non-empty; an ID with an empty password keeps it disabled.
                idPasswordInputDialog.SetButtonDisable(string.IsNullOrEmpty(idInput.value) || string.IsNullOrEmpty(passwordInput.value));
            });
            UIInputWizard[] inputs = new UIInputWizard[] { idInput, passwordInput };
            // A foreach variable is new on each pass, so each limit-check lambda uses the
            // characterLimit of its own field.
            foreach (UIInputWizard input in inputs)
            {
                EventDelegate textLimitCheck = new EventDelegate(() =>
                {
                    InputDialog.TextInputLimitCheck(input.characterLimit);
                });
                input.onChange.Add(checkButton);
                // The length limit is checked on submit and deselect, not on every keystroke.
                input.onSubmit.Add(textLimitCheck);
                input.onDeselect.Add(textLimitCheck);
            }

            SystemText text = Data.SystemText;
            // ダイアログのタイトルとボタン.
            idPasswordInputDialog.SetSize(DialogBase.Size.S);
            idPasswordInputDialog.SetTitleLabel(text.Get("Account_0001"));
            idPasswordInputDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            // Starts disabled because both fields start empty; the onChange delegate enables it.
            idPasswordInputDialog.SetButtonDisable();
            // Pressing the decision button does not close the dialog, so the fields stay available
            // if the request fails; the success callback closes it explicitly.
            idPasswordInputDialog.isNotCloseWindowButton1 = true;
            idPasswordInputDialog.onPushButton1 = () =>
            {
                string inputId = idInput.value;
                // The ID is sent as typed; for the password, the MakeMd5 result is sent instead of
                // the raw value.
                string inputPassword = Cryptographer.MakeMd5(passwordInput.value);
                GetGameDataByTransitionCode task = new GetGameDataByTransitionCode();
                task.SetParameter(inputId, inputPassword);
                UIManager.GetInstance().StartCoroutine(
                    Toolbox.NetworkManager.Connect(task,
                        (NetworkTask.ResultCode code) =>
                        {
                            // On success the entry dialog closes and the result code goes to the
                            // helper's confirmation step.
                            idPasswordInputDialog.Close();
                            UIManager.GetInstance().AccountTransferHelper.ShowAccountMagritionConfirmByTransferCode(code);
                        },
                        null,
                        (int code) =>
                        {
                            // Error callback: ResetInputValue is called on the entry fields and
                            // the dialog stays open for another try.
                            idPasswordInputObject.ResetInputValue();
                        },
                        true, false, true));
            };
        }

        /// <summary>
        /// Two steps: a notice dialog about the password comes first, and only its blue button
        /// builds the code-issue dialog from AccountTransferHelper.
        /// </summary>
        private void OnClickPasswordSettingButton(DialogBase previousDialog, TransitionOriginalScreen from)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            previousDialog.CloseWithoutSelect();

            SystemText text = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(text.Get("Account_0101"));    // 引継ぎコード設定
            dialog.SetText(text.Get("Account_0102"), false);   // パスワード注意文章
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(text.Get("Account_0103"), null, null, null);
            dialog.onPushButton1 = () =>
            {
                // Built only when the notice is confirmed; its AccountBase supplies the two input
                // fields, the consent toggle and the privacy policy button.
                DialogBase passwordSettingDialog = UIManager.GetInstance().AccountTransferHelper.CreateAccountTransferDialog(DisplayType.PASSWORD_SETTING, from);
                AccountBase passwordSettingAccountBase = passwordSettingDialog.InsideObject.GetComponent<AccountBase>();
                PasswordSetting passwordSettingObject = passwordSettingAccountBase._passwordSetting;
                UIInputWizard firstInput = passwordSettingObject._firstInput;
                UIInputWizard secondInput = passwordSettingObject._secondInput;

                // ダイアログのボタン設定.
                EventDelegate checkButton = new EventDelegate(() =>
                {
                    // The button needs three things: both fields filled and the consent toggle on.
                    // Two filled fields with the toggle off leave it disabled.
                    passwordSettingDialog.SetButtonDisable(string.IsNullOrEmpty(firstInput.value) || string.IsNullOrEmpty(secondInput.value) || !passwordSettingObject._acceptToggle.GetValue());
                });
                UIInputWizard[] inputs = new UIInputWizard[] { firstInput, secondInput };
                foreach (UIInputWizard input in inputs)
                {
                    EventDelegate textLimitCheck = new EventDelegate(() =>
                    {
                        InputDialog.TextInputLimitCheck(input.characterLimit);
                    });
                    input.onChange.Add(checkButton);
                    input.onSubmit.Add(textLimitCheck);
                    input.onDeselect.Add(textLimitCheck);
                }

                passwordSettingObject._privacyPolicyButton.onClick.Add(new EventDelegate(
                () =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.PRIVACY_POLICY, null);
                })
                );

                // チェックボックスの設定.
                Wizard.Dialog.Setting.ItemToggle accepttoggle = passwordSettingObject._acceptToggle;
                // The toggle is reset on every opening, so consent must be given again. Its change
                // callback runs the same button check.
                accepttoggle.SetValue(false);
                accepttoggle.AddChangeCallback(checkButton);

                // ダイアログのタイトルとボタン.
                passwordSettingDialog.SetSize(DialogBase.Size.M);
                passwordSettingDialog.SetTitleLabel(text.Get("Account_0101"));
                passwordSettingDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                passwordSettingDialog.SetButtonText(text.Get("Account_0103"), null, null, null);
                passwordSettingDialog.SetButtonDisable();
                // The dialog stays open when the button is pressed, so a failed local check can
                // reset the fields and show an error on top.
                passwordSettingDialog.isNotCloseWindowButton1 = true;
                passwordSettingDialog.onPushButton1 = () =>
                {
                    // The local rules are checked before any network call; a failure only resets
                    // the inputs.
                    if (!CheckDataLinkPassword(firstInput.value, secondInput.value))
                    {
                        passwordSettingObject.ResetInputValue();

                        // ダイアログ - パスワード不正.
                        DialogBase errorDialog = UIManager.GetInstance().CreateDialogClose(false);
                        // Five above the code-issue panel's depth, so the error dialog is drawn in
                        // front of it.
                        errorDialog.SetPanelDepth(passwordSettingAccountBase.GetComponent<UIPanel>().depth + 5);
                        errorDialog.SetTitleLabel(text.Get("Account_0101"));
                        errorDialog.SetText(text.Get("Account_0107"), false);
                        errorDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    }
                    else
                    {
                        // Unlike the code-entry dialog, this one closes before the request starts;
                        // the MakeMd5 result of the first field is sent.
                        passwordSettingDialog.Close();
                        string inputPassword = Cryptographer.MakeMd5(firstInput.value);
                        PublistTransitionCode task = new PublistTransitionCode();
                        task.SetParameter(inputPassword);
                        UIManager.GetInstance().StartCoroutine(
                            Toolbox.NetworkManager.Connect(task,
                                (NetworkTask.ResultCode resultCode) =>
                                {
                                    // SetLabels reads this flag, so the next AccountBase created
                                    // shows the change-code wording.
                                    GameStartCheckTask.IsSetTransitionPassword = true;
                                    // Loaded first so that Get can return the prefab by the same
                                    // path just below.
                                    GameMgr.GetIns().GetPrefabMgr().Load("UI/layoutParts/Dialog/PasswordConfirm");
                                    DialogBase closeDialog = UIManager.GetInstance().CreateDialogClose(false);
                                    closeDialog.SetSize(DialogBase.Size.M);
                                    closeDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                                    NguiObjs passwordConfirm = NGUITools.AddChild(closeDialog.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("UI/layoutParts/Dialog/PasswordConfirm")).GetComponent<NguiObjs>();
                                    passwordConfirm.labels[0].text = text.Get("Account_0108");     // 引き継ぎコードを発行しました。
                                    passwordConfirm.labels[1].text = text.Get("Account_0109");
                                    // The format inserts group separators and the Replace turns
                                    // commas into spaces. For example, 123456789 becomes
                                    // "123,456,789", then "123 456 789", before being passed to
                                    // GetUserIDHidden.
                                    passwordConfirm.labels[2].text = text.Get("Profile_0008") + ":  " + VideoHostingUtil.GetUserIDHidden(string.Format("{0:#,0}", PlayerStaticData.UserViewerID).Replace(",", " "));
                                    passwordConfirm.labels[3].text = text.Get("Account_0110");     // 以下のIDと発行した引き継ぎコードを忘れないように控えてください！
                                    passwordConfirm.labels[4].text = text.Get("Profile_0009");     // プロフィールIDをコピー
                                    passwordConfirm.buttons[0].onClick.Add(new EventDelegate(
                                    () =>
                                    {
                                        // Copies the plain ToString form, for example "123456789",
                                        // without the spacing or the hiding used on the label.
                                        NativePluginWrapper.SetStringToClipboard(PlayerStaticData.UserViewerID.ToString());
                                        DialogBase copyReturnDialog = UIManager.GetInstance().CreateDialogClose(false);
                                        // Fixed depth 100 is used here, not a depth relative to
                                        // the confirm dialog.
                                        copyReturnDialog.SetPanelDepth(100);
                                        copyReturnDialog.SetSize(DialogBase.Size.S);
                                        copyReturnDialog.SetText(text.Get("Profile_0015"), false);
                                        copyReturnDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                                    }
                                    ));
                                },
                                null,
                                null,
                                true, false, true));
                    }
                };
            };
        }

        /// <summary>
        /// Both entries must match exactly and be 8 to 16 characters long. Only ASCII digits and
        /// letters are allowed, and at least one digit, one lowercase and one uppercase letter are
        /// required.
        /// </summary>
        private bool CheckDataLinkPassword(string firstPass, string secondPass)
        {
            // パスワード一致チェック.
            if (firstPass != secondPass)
            {
                return false;
            }
            // 文字数.
            if (firstPass.Length < MIN_PASSWORD_LENGTH || MAX_PASSWORD_LENGTH < firstPass.Length)
            {
                return false;
            }
            // 入力文字チェック.
            int digitCount = 0;
            int smallAlpha = 0;
            int capitalAlpha = 0;
            // Any character outside 0-9, a-z and A-Z ends the check at once. For example,
            // "Abc_efg1" fails on '_', and full-width letters fail too.
            foreach (char letter in firstPass)
            {
                if ('0' <= letter && letter <= '9')
                {
                    digitCount += 1;
                }
                else if ('a' <= letter && letter <= 'z')
                {
                    smallAlpha += 1;
                }
                else if ('A' <= letter && letter <= 'Z')
                {
                    capitalAlpha += 1;
                }
                else
                {
                    return false;
                }
            }
            // Each character class must appear at least once. "Abcdefg1" has 1 digit, 6 lowercase
            // and 1 uppercase letters, so it passes; "abcdefg1" has no uppercase letter and fails.
            if (digitCount <= 0 || smallAlpha <= 0 || capitalAlpha <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
