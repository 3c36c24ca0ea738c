/*
 * Drives the buttons of an "other" menu page. Init decides which buttons are shown from the
 * certification state, open flags, SDK features and player rank. It moves the chosen buttons from
 * a hidden pool into a grid, lays them out once and then freezes the layout. Most click handlers
 * play a decide sound, then open a dialog, change the view scene, or run a network task in a
 * coroutine whose callback builds the result dialog. Start and OnEnable sync the labels for phone
 * binding, push and personalized recommendation from stored values. The gift-code flow runs
 * OnBtnCodeInput, then OnChangeCodeInput while typing, then ReturnCodeInput, and finally
 * OnSuccessCodeInput or OnErrorCodeInput, all sharing the dialog and input fields.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cute;
using static Cute.Toolbox;

using Zenvalor;
using NtAas;
using BrivoRix.Unity3d;
using Wizard.Dialog.Setting;
using Wizard.Scripts.Network.Task;
using Wizard.Scripts.Network.Task.ItemAcquireHistory;
using Wizard.Scripts.Network.Task.MailTop;
using Wizard.UI.Dialog;
using Wizard.UI.Dialog.Achievement;

namespace Wizard {
/// <summary>
/// Holds the scene's button, label and prefab references for the menu; which buttons are actually
/// visible is decided at runtime by Init, not by how they are arranged in the scene.
/// </summary>
public class MyPageOtherButtons : UIBase
{
		[SerializeField]
		private GameObject _dialogNotificationMenu;

		[SerializeField]
		private GameObject _dialogContactMenu;

		[SerializeField]
		private GameObject _dialogRewardScroll;

		[SerializeField]
		private GameObject _dialogUserTicketCountPrefab;
		[SerializeField]
		private UILabel _labelVideoHosting;
		/// <summary>
		/// Buttons made visible by the most recent Init; it stays null until the first Init, and
		/// the next Init uses it to send those buttons back to the pool.
		/// </summary>
		public List<UIButton> _enableOtherButtons { get; private set; }

		/// <summary>
		/// Parent for buttons that are not shown; Init deactivates it last, which hides every
		/// button left under it.
		/// </summary>
		[SerializeField]
		private GameObject _buttonPool;
		/// <summary>
		/// Receives the chosen buttons; Init repositions it once and then disables the component,
		/// so the layout stays as computed at that moment.
		/// </summary>
		[SerializeField]
		private UIGrid _girdButtons;
		/// <summary>
		/// Repositioned and disabled alongside the first grid, but Init never moves buttons into
		/// it.
		/// </summary>
		[SerializeField]
		private UIGrid _girdButtons1;

		/// <summary>
		/// Init never moves this button or the ranking button back to the pool, even if they appear
		/// in the previously shown list.
		/// </summary>
		[SerializeField]
		private UIButton   _btnProfile;
		[SerializeField]
		private UIButton   _btnFriend;
		[SerializeField]
		private UIButton   _btnRanking;

		[SerializeField]
		private GameObject _achievementIcon;

		[SerializeField]
		private GameObject _achievementIconAndroid;

		[SerializeField]
		private UIButton   _btnSetting;
		[SerializeField]
		private UIButton   _btnReplay;
		[SerializeField]
		private UIButton   _btnHelp;
		[SerializeField]
		private UIButton   _btnGameGuide;
		[SerializeField]
		private UIButton   _btnItemsHistory;
		[SerializeField]
		private UIButton   _btnAchievement;
		public UIButton btnAchievement
		{
				get {
						return this._btnAchievement;
				}
		}
		[SerializeField]
		private UIButton   _btnData;
		[SerializeField]
		private UIButton   _btnAccountConnect;
		[SerializeField]
		private UIButton   _btnContact;
		[SerializeField]
		private UIButton   _btnNotification;
		[SerializeField]
		private UIButton   _btnSwitchLanguage;
		[SerializeField]
		private UIButton _btnVideoHosting;
		[SerializeField]
		private UIButton   _btnCodeInput;
		[SerializeField]
		private UIButton   _btnReturnTitle;
		[SerializeField]
		private UIButton   _btnPortalSite;
		[SerializeField]
		private UIButton   _btnOffcialSite;
		[SerializeField]
		private UIButton _btnShutdown;
		[SerializeField]
		private UIButton _btnSignInOut;
		[SerializeField]
		private UIButton _btnTicketCount;

		[SerializeField]
		private UIButton  _informationButton;

		[SerializeField]
		private GameObject _adjustSettingDialogPrefab;


		[SerializeField]
		private UIButton _btnAdjustSetting;

		// SIGN IN/OUT.
		[SerializeField]
		private UILabel _btnSignInOutLabel;

		/// <summary>
		/// Passed as both size arguments to InputDialog.Create; the field's own character limit is
		/// set separately to 10 in OnBtnCodeInput.
		/// </summary>
		private const int CODE_NUMBER_MAX = 16;

		/// <summary>
		/// The open code-input dialog and its text field; OnChangeCodeInput, the paste delegate and
		/// ReturnCodeInput all read them, and each press of the code button overwrites them with
		/// the newest dialog.
		/// </summary>
		private DialogBase _dialogCodeInput;

		private UIInput input;

		[SerializeField]
		private UILabel _friendBadgeLabel;
		public UILabel FriendBadgeLabel
		{
				get {
						return this._friendBadgeLabel;
				}
		}
		public UIButton FriendButton
		{
				get {
						return this._btnFriend;
				}
		}


		[SerializeField]
		private UIButton _btnGameQuality;

		[SerializeField]
		private UIButton _btnGameScan;

		[SerializeField]
		private UIButton _btnRecordAndLive;

		[SerializeField]
		private UIButton _btnConnectPhone;

		[SerializeField]
		private UIButton _btnGM;

		[SerializeField]
		private UIButton _btnPush;

		[SerializeField]
		private UIButton _btnWatchLive;
		[SerializeField]
		private UILabel txtWatchLive;

		[SerializeField]
		private UILabel _txtRecord;

		[SerializeField]
		private UILabel _pushLabel;
		[SerializeField]
		private UIButton _btnUserCenter;

		[SerializeField]
		private UIButton _btnPersonalizedRecommendation;

		[SerializeField]
		private UILabel _personalizedReLabel;

		private GameObject _deckIntroductionPrefab;

		private static bool _selectFlag;


		[SerializeField]
		private UIButton _btnRegistName;

		[SerializeField]
		private UIButton _btnContestQuizzes;

		/// <summary>
		/// Syncs the labels once at startup: 1 stored under a key means "on", any other value
		/// "off".
		/// </summary>
		void Start()
		{
				_labelVideoHosting.text = VideoHostingUtil.GetVideoHostingSettingTitle();
				// Kept hidden until OnBtnConnectPhone passes this object to the binding dialog
				// manager.
				_GameNtPhoneBindingObj.SetActive(false); 

				OnUpdateBindingState();
				int isOpen = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION);
				OnUpdatePushButton(isOpen);

				int isPerR = PlayerPrefsWrapper.GetValue (PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE);
				OnUpdatePersonalizedRecommendation (isPerR);
		}

		/// <summary>
		/// One-shot hook: Init invokes it with this instance at its very end and then sets it to
		/// null, so a registration serves only the next Init.
		/// </summary>
		public static System.Action<MyPageOtherButtons> CallbackOnStart;

		/// <summary>
		/// Builds the visible button set; buttons enter the grid transform in the order they are
		/// added to the list.
		/// </summary>
		public void Init()
		{
				var list = new List<UIButton>();
				list.Add(_btnSetting);

				// When this certification check is true, the only buttons listed are settings plus
				// the flag-gated code input, live watch, name registration, contest quizzes and
				// personalized recommendation buttons.
				if (!Certification.IsBanshuOpen) {
						list.Add (_btnGameQuality);
						
						list.Add (_btnReplay);
						
						if (OpenFlagMgr.IsEnabled (OpenFlagType.ENCYCLOPEDIA_FLAG)) {
								list.Add (_btnGameGuide);
						}
						
						list.Add (_btnTicketCount);
						
						list.Add (_btnItemsHistory);
						
						if (OpenFlagMgr.IsEnabled (OpenFlagType.QRCODE_SCAN_FLAG)) {
								list.Add (_btnGameScan);
						}
						
						
						if (OpenFlagMgr.IsEnabled (OpenFlagType.LIVE_SCREEN_RECORD_FLAG)) {
								list.Add (_btnRecordAndLive);
						}
						
						// Both conditions must hold; the rank check passes once either format's
						// rank reaches 5.
						if (isHasReachD0Rank() && OpenFlagMgr.IsEnabled (OpenFlagType.BIND_MOBILE_FLAG)) {
								list.Add (_btnConnectPhone);
						}
						
						if (OpenFlagMgr.IsEnabled (OpenFlagType.PUSH_SETTING_FLAG)) {
								list.Add (_btnPush);
						}		
						
						if (OpenFlagMgr.IsEnabled (OpenFlagType.GAME_WIZARD_FLAG)) {
								list.Add (_btnGM);
						}
						// Shown when the SDK reports the feature, otherwise only if the app
						// channel contains the given substring; OnBtnUserCenter applies the same
						// substring test to choose between logout and the manager.
						if (SdkU3d.hasFeature ("FEATURE_HAS_MANAGER")) {
								list.Add (_btnUserCenter);
						} 
						else {
								if (UnisdkMgr.GetInstance ().App_channel.Contains ("yykj")) {
										list.Add (_btnUserCenter);
								}
						}
				}
				
						// Sits outside the certification block, so the code input can appear even
						// when the block above is skipped.
						if (OpenFlagMgr.IsEnabled (OpenFlagType.PACKS_CODE_FLAG)) {
								list.Add (_btnCodeInput);
						}
				
				if (OpenFlagMgr.IsEnabled (OpenFlagType.LIVE_WATCH_FLAG)) {
						list.Add (_btnWatchLive);
				}
				NtAasManager aasMgr = NtAasManager.GetInstance();
				// Shown only when the flag is open and the manager allows registering again.
				if (aasMgr.IsAAsFlagOpen() && aasMgr.IsCanRegistNameAgain())
				{
						list.Add (_btnRegistName);
				}
				
				if (OpenFlagMgr.IsEnabled (OpenFlagType.CONTEST_QUIZZES_FLAG)) {
						list.Add (_btnContestQuizzes);
				}
				
				if( OpenFlagMgr.IsEnabled( OpenFlagType.PERSONALIZED_RECOMMENDATION_FLAG ) )
				{
						list.Add( _btnPersonalizedRecommendation );
				}

				// On repeat calls, first returns the previous buttons to the pool. For example, if
				// the push flag was on before and off now, _btnPush goes back to the pool and is
				// hidden when the pool is deactivated below.
				if (_enableOtherButtons == null)
				{
						_enableOtherButtons = new List<UIButton>();
				}
				else
				{
						// 使用中の場合は、プレハブのtransformに再設定する
						for (int i = 0; i < _enableOtherButtons.Count; i++) {
								if (_enableOtherButtons[i] != _btnProfile && _enableOtherButtons[i] != _btnRanking) {
										_enableOtherButtons[i].transform.parent = _buttonPool.transform;
								}
						}
				}

				// 表示させるボタンはnguiのtransformを再設定する
				for (int i = 0; i < list.Count; i++) {
						list[i].transform.parent = _girdButtons.transform;
				}

				// Clear and AddRange replace the contents while keeping the same list instance.
				_enableOtherButtons.Clear ();
				_enableOtherButtons.AddRange (list);

				// Each button is activated on its own, because in Unity an object counts as active
				// only if it is active itself and so are its parents.
				for (int i = 0; i < _enableOtherButtons.Count; ++i) {
						_enableOtherButtons[i].gameObject.SetActive (true);
				}

				// The order matters: this object is activated and the grids are laid out while the
				// chosen buttons sit under them, then the grids are disabled, and the pool is
				// switched off last.
				gameObject.SetActive (true);
				_girdButtons.Reposition ();
				_girdButtons.enabled = false;
				_girdButtons1.Reposition();
				_girdButtons1.enabled = false;
				_buttonPool.SetActive (false);

				// The red point tracks whether the GM SDK holds a server message; OnBtnGM hides it
				// again and clears the message.
				if (string.IsNullOrEmpty(GMSDK.instance.ServerMessage)) {
					_gmRedPoint.SetActive(false);
				}
				else {
					_gmRedPoint.SetActive(true);
				}

				CallbackOnStart.Call(this);
				CallbackOnStart = null;
            
				// The list is cleared before the handler is added, so repeated Init calls still
				// run OnClickInformation only once per click.
				_informationButton.onClick.Clear();
				_informationButton.onClick.Add(new EventDelegate(delegate()
				{
						OnClickInformation();
				}));
		}

		
		void OnClickInformation()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				GMSDK.instance.OpenGMPage();
		}

		/// <summary>
		/// Picks between two text keys by login state, and returns early when no label is assigned;
		/// OnBtnAchievement calls it after the achievements view reports back.
		/// </summary>
		private void UpdateSignInOutText()
		{
				if (_btnSignInOutLabel == null) {
						return;
				}
				SystemText text = Data.SystemText;
				if (SocialServiceUtility.Instance.IsLoggedIn) {
						_btnSignInOutLabel.text = text.Get ("OtherTop_0036");
				} 
				else {
						_btnSignInOutLabel.text = text.Get ("OtherTop_0035");
				}
		}

		protected override void OnDestroy()
		{
				base.OnDestroy();
		}

		public void OnBtnProfile()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Profile);
		}

		public void OnBtnFriend()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Friend);
		}

		public void OnBtnRanking()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Ranking);
		}

		public void OnBtnSetting()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SettingBase.CreateDialog(SettingBase.Type.NORMAL, "OtherTop_0003");
		}

		/// <summary>
		/// Requests replay info, then creates the replay dialog in the callback without checking
		/// the result code.
		/// </summary>
		public void OnBtnReplay()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		
				var replayInfoTask = new ReplayInfoTask();
				replayInfoTask.SetParameter ();
				StartCoroutine( Toolbox.NetworkManager.Connect( replayInfoTask, delegate(NetworkTask.ResultCode r ) {
						ReplayDialog.Create();
				}));
		}

		public void OnBtnHelp()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				UIManager.GetInstance().WebViewHelper.OpenWebView( WebViewHelper.WebViewType.HELP );
		}
		
		public void OnBtnRegistName(){
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				NtAasManager aasMgr = NtAasManager.GetInstance();
				
				//名績付ボタンの押下
				aasMgr.CreateDialogNameRegist(Data.SystemText.Get("Nt_RealName_003"), true);
		}

		public void OnBtnGameGuide()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// Loads the prefab from Resources on the first press only and caches it in the
				// field for later presses.
				if (_deckIntroductionPrefab == null)
				{
						_deckIntroductionPrefab = Resources.Load("UI/layoutParts/MyPage/DeckIntroduction") as GameObject;
				}

				DeckIntroduction.Create(_deckIntroductionPrefab, MyPageMenu.Instance.OtherMenu.gameObject, -1, Format.Rotation);
		}

		/// <summary>
		/// Creates the shell dialog first, then instantiates the content prefab, hands it the shell
		/// through Init, and attaches it with SetObj.
		/// </summary>
		public void OnBtnUserTicketCount()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetSize(DialogBase.Size.M);
				dialog.SetTitleLabel(Data.SystemText.Get("OtherTop_0062"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

				GameObject obj = Instantiate(_dialogUserTicketCountPrefab) as GameObject;

				UserTicketCountDialog userTicketCountDialog = obj.GetComponent<UserTicketCountDialog>();
				userTicketCountDialog.Init(dialog);

				dialog.SetObj(obj);
		}

		/// <summary>
		/// On success the task calls _DisplayItemHistory; request failures and error codes go to
		/// the shared BaseTask handlers.
		/// </summary>
		public void OnBtnItemHistory() {
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				var task = new ItemAcquireHistoryInfoTask();
				task.SetParameter ();
				
				StartCoroutine (Toolbox.NetworkManager.Connect (task, _DisplayItemHistory,
				                                        BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode));
		}

		/// <summary>
		/// Achievements open only through the video hosting check's callback; afterwards the
		/// sign-in label is refreshed whatever the success flag says.
		/// </summary>
		public void OnBtnAchievement() {            
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				VideoHostingUtil.CheckVideoHostingAndShowAchievement(()=>{
						AchievementImpl.instance.ShowAchievements (delegate(bool success) {
								UpdateSignInOutText ();
						});
				});
		}

		public void OnBtnData()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				// While recording or publishing is active, only the privacy dialog is shown and
				// the data-transfer dialog is not opened.
				if (VideoHostingManager.instance.IsRecording () || VideoHostingManager.instance.IsPublising ()) {
						VideoHostingUtil.CreateDialogPrivacyAccount();
						return;
				}
				CreateDataLinkDialog ();
		}

		/// <summary>
		/// Static, so it can be called without an instance; only the first button gets a delegate,
		/// which opens the account transfer dialog in OTHER mode.
		/// </summary>
		public static void CreateDataLinkDialog()
		{
				SystemText systemText = Data.SystemText;
				
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				
				// 上書きOKボタンを押した時は、引き継ぎコードを使ったデータ上書きへ進む.
				EventDelegate buttonDelegate;
				buttonDelegate = new EventDelegate(delegate () {
						UIManager.GetInstance().AccountTransferHelper.CreateAccountTransferDialog(AccountBase.DisplayType.OTHER, AccountBase.TransitionOriginalScreen.OTHER);
				});
				
				dialog.SetButtonDelegate(buttonDelegate, null, null, null);
				dialog.SetTitleLabel(systemText.Get("Account_0001"));
				dialog.SetButtonText(systemText.Get("Account_0089"));
				dialog.SetText(systemText.Get("Account_0098"), false);
				dialog.SetSize(DialogBase.Size.M);
		}

		public void OnBtnAccountConnect()
		{
				// ボタン押下効果音を再生
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// Uses the same recording and publishing guard as OnBtnData before the
				// account-link dialog.
				if (VideoHostingManager.instance.IsRecording () || VideoHostingManager.instance.IsPublising ()) {
						VideoHostingUtil.CreateDialogPrivacyAccount();
						return;
				}

				// アカウント連携のダイアログを表示
				CreateDialogAccountLink();
		}

		/**
		 * @brief	アカウント連携ダイアログを表示する
		 *
		 * @param	close_callback	ダイアログが閉じた時に実行するコールバック
		 * @return	なし
		 */
		public static void CreateDialogAccountLink(System.Action close_callback = null)
		{
				// システム文言データを取得
				SystemText systemText = Data.SystemText;

				// アカウント連携ダイアログの生成と設定
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				// close_callback reaches the transfer dialog only when the blue button is pressed;
				// this method never invokes it itself.
				EventDelegate buttonDelegate;

				buttonDelegate = new EventDelegate(delegate () {
						UIManager.GetInstance().AccountTransferHelper.CreateAccountTransferDialog(AccountBase.DisplayType.ACCOUNT_LINK, AccountBase.TransitionOriginalScreen.OTHER, close_callback);
				});

				dialog.SetTitleLabel(systemText.Get("Account_0087"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dialog.SetButtonText(systemText.Get("Account_0084"));
				dialog.SetButtonDelegate(buttonDelegate);
				dialog.SetText(systemText.Get("Account_0083"), false);
				dialog.SetSize(DialogBase.Size.M);
		}

    public void OnBtnContactSupport()
    {
				// ボタン押下効果音を再生
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// 閉じるボタンのあるダイアログを生成し各種設定を行う
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

				// ダイアログのサイズを設定
				dialog.SetSize(DialogBase.Size.M);

				// ダイアログのタイトルを設定
				dialog.SetTitleLabel(Data.SystemText.Get("Con_Management_001_Title"));

				// ダイアログのボタンレイアウトを「閉じる」のみに設定
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

				// ダイアログクリック時の動作を設定
				GameObject obj = GameObject.Instantiate(_dialogContactMenu) as GameObject;
				// The contact menu content gets the shell dialog through SetDialog before it is
				// attached as the dialog body.
				obj.GetComponent<Wizard.UI.Dialog.DialogContactMenu>().SetDialog(dialog);

				// コンテンツをダイアログに設定
				dialog.SetObj(obj);
    }

		public void OnBtnNotification()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// 閉じるボタンのあるダイアログを生成し各種設定を行う
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

				// ダイアログのタイトルを設定
				dialog.SetTitleLabel(Data.SystemText.Get("OtherTop_0014"));

				// ダイアログのボタンレイアウトを「閉じる」のみに設定
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

				// コンテンツをダイアログに設定
				GameObject obj = GameObject.Instantiate( _dialogNotificationMenu ) as GameObject;
				dialog.SetObj( obj );
		}

		public void OnBtnSwitchLanguage()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// When the switch dialog calls back, the language-change flag is saved as "TRUE" and
			// then the software reset runs.
			UIManager.GetInstance().CreateSwitchLanguageDialog(false, () => {
				Cute.Toolbox.SavedataManager.SetString(Cute.SavedataManager.LANGUAGE_CHANGE, "TRUE");
				SoftwareReset.exec();
			});
		}

		public void OnBtnReturnTitle()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				SystemText systemText = Data.SystemText;
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(systemText.Get("OtherTop_0026"));
				dialog.SetText(systemText.Get("OtherTop_0027"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dialog.SetButtonText(systemText.Get("OtherTop_0028"));
				// The reset runs only from the first button; cancelling just leaves the dialog.
				dialog.onPushButton1 = delegate ()
				{
						SoftwareReset.exec();
				};
		}

		public void OnBtnVideoHosting()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				ActivateVideoHosting ();
		}

		void ActivateVideoHosting()
		{
				// Opens the settings only when video hosting is supported, otherwise the
				// not-supported dialog.
				if (VideoHostingManager.instance.IsVideoHostingSupported ()) {
						VideoHostingUtil.CreateVideoHostingSetting();
				}
				else {
						VideoHostingUtil.CreateDialogNotSupported();
				}
		}

		public void OnBtnPortalSite()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				SystemText systemText = Data.SystemText;
				UIManager.ShowDialogUrl(systemText.Get("OtherTop_0030"), systemText.Get("URL_0002"));
		}

		public void OnBtnOffcialSite()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				SystemText systemText = Data.SystemText;

				// The text key is built by appending a fixed suffix to the base key, and the
				// combined key is then looked up in the system text.
				String offcialUrlId = "URL_0014";
				offcialUrlId = offcialUrlId + "_dmm";  

				// オフィシャルページをオープンする
				UIManager.ShowDialogUrl(systemText.Get("OtherTop_0031"), systemText.Get(offcialUrlId));
		}

		/// <summary>
		/// Builds the gift-code dialog. The field is limited to 10 characters, and the submit
		/// button is disabled while the field is empty. The default layout is replaced by two added
		/// buttons: the blue one submits, the gray one pastes.
		/// </summary>
		public void OnBtnCodeInput()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				_dialogCodeInput = InputDialog.Create(CODE_NUMBER_MAX, CODE_NUMBER_MAX, UIInput.KeyboardType.Default);
				_dialogCodeInput.InputAreaObjs.labels [2].text = Data.SystemText.Get ("Nt_Serialcode_002");
				_dialogCodeInput.InputAreaObjs.labels [3].text = "";
				_dialogCodeInput.SetTitleLabel (Data.SystemText.Get ("Nt_Serialcode_001"));
				input = _dialogCodeInput.GetComponentInChildren<UIInput> ();

				input.defaultText = Data.SystemText.Get ("Nt_Serialcode_003");
				input.characterLimit = 10;
				// The field's change handlers are cleared before OnChangeCodeInput is added, so
				// only this check runs when the text changes.
				input.onChange.Clear ();
				EventDelegate.Add (input.onChange, OnChangeCodeInput);
				_dialogCodeInput.SetButtonDisable (string.IsNullOrEmpty (input.value));
				_dialogCodeInput.SetButtonLayout (DialogBase.ButtonLayout.NONE);
				_dialogCodeInput.AddButton (DialogBase.ButtonType.Blue, true, Data.SystemText.Get ("Nt_Serialcode_005"));
				_dialogCodeInput.AddButton (DialogBase.ButtonType.Gray, true, Data.SystemText.Get ("Nt_Serialcode_004"));
				_dialogCodeInput.SetButtonDelegate (delegate () {
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
						ReturnCodeInput ();
				},  delegate () {
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
						String copy_text = SdkU3d.GetStringFromClipboard();
						copy_text = copy_text.Replace("\n", "");
						if (!string.IsNullOrEmpty (copy_text)) {
							input.value = copy_text;
						}
				});
				// ボタンが押された場合には、ダイアログを自動では閉じない.
				_dialogCodeInput.isNotCloseWindowButton2 = true;
		}
		/// <summary>
		/// Re-evaluates the submit button on every text change: it is disabled when the value is
		/// empty.
		/// </summary>
		private void OnChangeCodeInput() {
				_dialogCodeInput.SetButtonDisable (string.IsNullOrEmpty (input.value));
		}

		/// <summary>
		/// Sends the text of label index 0, upper-cased, so "ab12" becomes "AB12". The task's own
		/// error popups are turned off and no failure callback is given, so OnErrorCodeInput is the
		/// one that reports result errors.
		/// </summary>
		private void ReturnCodeInput() {
				String giftCode = _dialogCodeInput.InputAreaObjs.labels [0].text.ToUpper (); 
				var giftCodeTask = new GiftCodeTask ();
			  giftCodeTask.SkipAllCuteResultCodeCheckErrorPopup ();
				giftCodeTask.SetParameter (giftCode);
				StartCoroutine (
						Toolbox.NetworkManager.Connect (giftCodeTask,
				                        OnSuccessCodeInput,
				                        null,
				                        OnErrorCodeInput));
		}
	
		/// <summary>
		/// Shows a success dialog; pressing OK refreshes mail data and then switches to the mail
		/// scene without checking the result code.
		/// </summary>
		void OnSuccessCodeInput(NetworkTask.ResultCode errorcode)
		{
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("OtherCode_0011"));
				dialog.SetText(Data.SystemText.Get("Nt_Serialcode_013"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialog.onPushButton1 = () => {
						
						// メール画面へ遷移
						// メールを受け取って画面遷移
						MailTopTask task = GameMgr.GetIns ().GetMailTopTask ();
						task.SetParameter (false);
						StartCoroutine (Toolbox.NetworkManager.Connect (task, (NetworkTask.ResultCode result) => {
								UIManager.GetInstance ().ChangeViewScene (UIManager.ViewScene.Mail);
						}));
				};
		}

  public void OnBtnShutdown()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    Application.Quit();
  }


		/// <summary>
		/// Toggles social sign-in. The label and the stored flag change only inside the callbacks,
		/// so a failed sign-in leaves both untouched. Exceptions thrown during the call are logged
		/// instead of propagated.
		/// </summary>
		public void OnBtnSignInOut()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				SystemText text = Data.SystemText;

				try {
						if (SocialServiceUtility.Instance.IsLoggedIn) {
								            	SocialServiceUtility.Instance.SignOut (
                                    delegate {
										_btnSignInOutLabel.text = text.Get ("OtherTop_0035");
										PlayerPrefsWrapper.SetBool (PlayerPrefsWrapper.SOCIAL_ACHIEVEMENT_SIGNIN, false);
						});
            		} else {
                SocialServiceUtility.Instance.SignIn (
                                    delegate (bool success)	{
										if (success) {
												_btnSignInOutLabel.text = text.Get ("OtherTop_0036");
												PlayerPrefsWrapper.SetBool (PlayerPrefsWrapper.SOCIAL_ACHIEVEMENT_SIGNIN, true);
										}
						});
				}
			} catch (System.Exception e) {
				LocalLog.AccumulateTraceLog ("サインイン・アウト処理失敗：" + e);
			}
		}
		
		/// <summary>
		/// Builds the history dialog from Data.ItemAcquireHistoryInfo.Histories without checking
		/// the result code. It also closes the center loading indicator.
		/// </summary>
		void _DisplayItemHistory (NetworkTask.ResultCode result) {
				//ダイアログクリック時の動作を設定
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetSize(DialogBase.Size.M);
				dialog.SetTitleLabel(Data.SystemText.Get("Mail_0050"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
				
			UIManager.GetInstance().closeInSceneCenterLoading();
			
				GameObject obj = GameObject.Instantiate( _dialogRewardScroll ) as GameObject;
				dialog.SetObj(obj);
				DialogRewardScroll scroll = obj.GetComponent<DialogRewardScroll>();

				// Adds a resource handler to this object if none exists. When the dialog closes,
				// the handler unloads everything and is destroyed, so the next open adds a fresh
				// one.
				ResourceHandler handler = gameObject.AddMissingComponent <ResourceHandler>();
				scroll.Handler = handler;
				
				scroll.CurrentList = Data.ItemAcquireHistoryInfo.Histories;
				scroll.resetScrollWrap();
				
				dialog.OnClose = () => {
						handler.UnloadAll();
						Destroy(handler);
				};
		}

		/// <summary>
		/// Maps five result codes to error text keys; any other code leaves the message empty, so
		/// the dialog shows only its title.
		/// </summary>
		void OnErrorCodeInput(int resultCode)
		{
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Nt_Serialcode_006"));
				String errorMsg = "";
				switch (resultCode) {
						case 99101:
								errorMsg = Data.SystemText.Get ("Nt_Serialcode_008");
								break;
						case 99102:
								errorMsg = Data.SystemText.Get ("Nt_Serialcode_012");
								break;
						case 99103:
								errorMsg = Data.SystemText.Get ("Nt_Serialcode_010");
								break;
						case 99104:
								errorMsg = Data.SystemText.Get ("Nt_Serialcode_011");
								break;
						case 99105:
								errorMsg = Data.SystemText.Get ("Nt_Serialcode_009");
								break;
						default:
								break;
				}
				dialog.SetText(errorMsg, false);
		}

		public void OnBtnGameQuality(){ 
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SettingBase.CreateDialog(SettingBase.Type.QUALITY, "Nt_Setting_001");
		}

		public void OnBtnGameScan(){
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				// Starts the scanner with an empty string argument.
				SdkU3d.ntScannerQRCode ("");
		}
		
		public void OnBtnRecordAndLive(){
				// Toggles the record and live service directly, without playing a sound.
				CcRecordMgr.getInstance().ToggleCCService();	
		}
		
		public void OnBtnConnectPhone(){
				// Passes this component and the binding object to the dialog manager; the binding
				// label is refreshed when the dialog calls back.
				NtPhoneBindingDialogMgr.GetInstance().ShowBindingDialog(this,this._GameNtPhoneBindingObj,delegate() {
						OnUpdateBindingState();
				});
		}
		
		/// <summary>
		/// A stored value of 1 means push is on. When it is off, a confirmation dialog is created,
		/// but the toggle request is sent right away without waiting for that dialog. The new value
		/// (0 or 1) goes to the push manager, which calls back with it to update the label.
		/// </summary>
		public void OnBtnPush(){
				bool isOpen = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION) == 1;
				if ( !isOpen ) {
						SystemText systemText = Data.SystemText;
						DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Setting_021"), "", null);
						dialog.SetTitleLabel (string.Empty);
						dialog.SetTextAlignment (NGUIText.Alignment.Center);
				}
				int value = isOpen ? 0 : 1;
				NgPushMgr.instance.ChangePushStatus (value, OnUpdatePushButton);
		}
		
		/// <summary>
		/// With no pending server message this opens the plain GM page. Otherwise it opens the page
		/// with the message, hides the red point, clears the message and sends a read notice with
		/// no callback.
		/// </summary>
		public void OnBtnGM() {
				if (string.IsNullOrEmpty(GMSDK.instance.ServerMessage)) {
					GMSDK.instance.OpenGMPage();
				}
				else {
					GMSDK.instance.OpenGMPageByParam(new string[] { GMSDK.instance.ServerMessage });
					_gmRedPoint.SetActive(false);
					GMSDK.instance.ServerMessage = string.Empty;

					var gmMsgReadTask = new GMMsgReadTask();    
					StartCoroutine(Toolbox.NetworkManager.Connect(gmMsgReadTask, null));
				}
		}
		
		public void OnBtnUserCenter(){
				if (UnisdkMgr.GetInstance ().App_channel.Contains ("yykj")) {
						SdkU3d.ntLogout ();
				} 
				else {
						SdkU3d.ntOpenManager ();
				}
		}
		
		public void OnBtnWatchLive(){
				OpenWatchLive (null);
		}
		
		//WebView リアル放送OpenCアクション OpenWatchLive 
		public void OpenWatchLive(string jumpParam){
				SystemText systemText = Data.SystemText;
				txtWatchLive.text = systemText.Get ("Nt_Live_0001");
				string url = "{0}?uid={1}&token={2}";
				string live_url = ConstProp.LIVE_URL;
				string viewID = Certification.ViewerId.ToString();
				string sessionID = Certification.SessionId;
				url = string.Format (url, live_url, viewID, sessionID);
				if (!string.IsNullOrEmpty (jumpParam)) {
						UIManager g = UIManager.GetInstance();
						g.WebViewHelper.OpenUniWebView ((url + "&jump=" + jumpParam), string.Empty, delegate() {
								txtWatchLive.text = systemText.Get ("Nt_Live_0001");
						});
				} 
				else {
						UIManager.GetInstance().WebViewHelper.OpenUniWebView(url, string.Empty, delegate() {
								txtWatchLive.text = systemText.Get ("Nt_Live_0001");
						});
				}
		}

		/// <summary>
		/// True when either the Rotation or the Unlimited rank is at least 5; ranks of 3 and 5 give
		/// true.
		/// </summary>
		bool isHasReachD0Rank(){
				int rotD = PlayerStaticData.UserRank(Format.Rotation);
				int unlD = PlayerStaticData.UserRank(Format.Unlimited);
				return rotD>=5 || unlD >= 5;
		}

		#region NT 绑定手机号 
		
		[SerializeField]
		private GameObject _GameNtPhoneBindingObj;
        
		[SerializeField]
		private GameObject _LiveRecordDialog;

		[SerializeField]
		private UILabel  _txtPhoneBinding;

		/// <summary>
		/// Runs each time the object is enabled; in Unity that comes before Start, so the binding
		/// label is set twice on first appearance.
		/// </summary>
		void OnEnable()
		{
				//ゲーム状態確認のタイミング
				this.OnUpdateBindingState();
		}
		
		/// <summary>
		/// Turns off any StaticTextForUILabel on the label, then writes the base text, with the
		/// bound-state text in parentheses when a phone is bound.
		/// </summary>
		public void OnUpdateBindingState(){
				StaticTextForUILabel obj = _txtPhoneBinding.gameObject.GetComponent<StaticTextForUILabel>();
				if(obj != null){
						obj.enabled = false;
				}

				if(NtPhoneBindingData.GetInstance().IsBindingPhone()){
						SystemText systemText = Data.SystemText;
						if(_txtPhoneBinding){
								this._txtPhoneBinding.text = systemText.Get("Nt_Setting_014") + "("+systemText.Get("NtBinding_005")+")";
						} 
				} else{
						if(_txtPhoneBinding){
								this._txtPhoneBinding.text = Data.SystemText.Get("Nt_Setting_014");
						} 
				}
			
		}

		#endregion
		#region 推送
		/// <summary>
		/// 1 selects the "on" status text and anything else the "off" text, formatted as
		/// "Title:Status".
		/// </summary>
		void OnUpdatePushButton(int enableCode) {
			string status = (enableCode == 1 ? Data.SystemText.Get("Nt_Setting_019") : Data.SystemText.Get("Nt_Setting_020"));
			_pushLabel.text = string.Format("{0}:{1}", Data.SystemText.Get("Nt_Setting_015"), status);
		}
		#endregion


		/// <summary>
		/// Uses the same 1-means-on rule and "Title:Status" format as the push label, with its own
		/// title key.
		/// </summary>
		void OnUpdatePersonalizedRecommendation( int enableCode )
		{
				string status = (enableCode == 1 ? Data.SystemText.Get("Nt_Setting_019") : Data.SystemText.Get("Nt_Setting_020"));
				_personalizedReLabel.text = string.Format("{0}:{1}", Data.SystemText.Get("Nt_Setting_025"), status);
		}

		/// <summary>
		/// The setting is only stored locally: the value is flipped and saved right away and the
		/// label is updated. A confirmation dialog appears only when switching it off.
		/// </summary>
		public void OnBtnPersonalizedRecommendation()
		{
				bool isOpen = (PlayerPrefsWrapper.GetValue (PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE) == 1);

				if( isOpen )
				{
						DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Setting_026"), "", null);
						dialog.SetTitleLabel (string.Empty);
						dialog.SetTextAlignment (NGUIText.Alignment.Center);
				}

				int value = isOpen ? 0 : 1;
				PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, value );
				OnUpdatePersonalizedRecommendation (value);
		}


		/// <summary>
		/// Stops the record service as the application quits.
		/// </summary>
		private void OnApplicationQuit()
		{
			CcRecordMgr.getInstance ().StopCcService();
		}

		/// <summary>
		/// Sets the dialog panel to depth 200 and the record content to one above it (201), then
		/// activates the content.
		/// </summary>
		private void OnOpenRecordDialog(){

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetTitleLabel ("");

			GameObject obj = Instantiate( _LiveRecordDialog ) as GameObject;

			SystemText systemText = Data.SystemText;

			dialog.SetObj(obj);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(systemText.Get("Nt_Record_001"));
			int depth = 200;
			dialog.SetPanelDepth(depth);

			LiveRecordDialog liveRecordDialog = obj.GetComponent<LiveRecordDialog>();
			if(liveRecordDialog != null)
			{
				liveRecordDialog.SetDepth(depth + 1);
				liveRecordDialog.SetBaseDialog(dialog);
			}

			obj.SetActive(true);
		}

		public void OnBtnContestQuizzes()
		{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.ContestQuizzes );
		}

		/// <summary>
		/// Shown by Init when the GM SDK has a server message, and hidden again by OnBtnGM.
		/// </summary>
		[SerializeField]
		private GameObject _gmRedPoint;
	}
}
