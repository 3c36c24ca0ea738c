/*
 * Runs one modal NGUI dialog with a dimmed backdrop, a title, a scrolling message area, an
 * optional inserted object and up to four action buttons plus a close button. Awake wires every
 * button handler and clones the backdrop under UIManager. Callers then shape the dialog with
 * SetSize, SetText, SetObj and either SetButtonLayout or AddButton. Those turn each ButtonType
 * into a private Button descriptor and copy it onto the real buttons through the Display_N_Buttons
 * overloads. Update then moves the dialog through OPEN, WAIT, CLOSE, END and ERASE, and buttons
 * act only in WAIT. Close starts the teardown, and a couple of frames later Dispose runs OnClose,
 * then the buttons' teardown actions, then destroys the object; the static factories wrap image
 * selection panels in this flow.
 */
using Cute;
using cuteNT.UI.Dialog.ScanQRCode;
using NTScanBarCode;
using UnityEngine;
using Wizard;
using Wizard.UI;
using Wizard.UI.Dialog.ImageSelection;
using System.Collections;
using System.Collections.Generic;
using cn = cuteNT;
using BrivoRix.Unity3d;

/// <summary>
/// ダイアログ ベースクラス
/// </summary>
public class DialogBase : MonoBehaviour
{
	/// <summary>
	/// Offsets written into leftAnchor.absolute and rightAnchor.absolute by the Display_N_Buttons
	/// overloads. Every pair spans 256, for example 128 - (-128). The two-button pairs leave 16
	/// between them (-8 to 8), and the three-button pairs leave 14 (128 to 142).
	/// </summary>
	private const int ONE_BUTTON_1BUTTON_LEFT_ANCHOR = -128;
	private const int ONE_BUTTON_1BUTTON_RIGHT_ANCHOR = 128;
	private const int TWO_BUTTON_1BUTTON_LEFT_ANCHOR = 8;
	private const int TWO_BUTTON_1BUTTON_RIGHT_ANCHOR = 264;
	private const int TWO_BUTTON_2BUTTON_LEFT_ANCHOR = -264;
	private const int TWO_BUTTON_2BUTTON_RIGHT_ANCHOR = -8;
	private const int THREE_BUTTON_1BUTTON_LEFT_ANCHOR = -128;
	private const int THREE_BUTTON_1BUTTON_RIGHT_ANCHOR = 128;
	private const int THREE_BUTTON_2BUTTON_LEFT_ANCHOR = -398;
	private const int THREE_BUTTON_2BUTTON_RIGHT_ANCHOR = -142;
	private const int THREE_BUTTON_3BUTTON_LEFT_ANCHOR = 142;
	private const int THREE_BUTTON_3BUTTON_RIGHT_ANCHOR = 398;
	/// <summary>
	/// Offsets used by SetAnchors to pin WindowSprite to the dialog object: 6 in from the left and
	/// right, 18 up from the bottom and 17 down from the top.
	/// </summary>
	private const int WEBVIEW_ANCHOR_LEFT = 6;
	private const int WEBVIEW_ANCHOR_BOTTOM = 18;
	private const int WEBVIEW_ANCHOR_RIGHT = -6;
	private const int WEBVIEW_ANCHOR_TOP = -17;
	/// <summary>
	/// Alpha that the dialog, the backdrop and inserted panels start at before the open fade. The
	/// same value is loaded into timer as the seconds END counts down before Dispose.
	/// </summary>
	private const float START_ALPHA = 0.01f;
	/// <summary>
	/// Awake gives this alpha to the backdrop's first sprite, while the backdrop panel itself fades
	/// to 1.
	/// </summary>
	public const float BACKVIEW_ALPHA = 0.8f;
	/// <summary>
	/// Length in seconds of the open slide and fade; ColliderUpdate hides _collider after 80% of
	/// it, which is 0.24 s.
	/// </summary>
	private const float OPEN_TIME = 0.3f;
	public const int DELTA_PANEL_DEPTH = 5;
	private const int BATTLELOG_WINDOW_W = 600;
	private const int BATTLELOG_WINDOW_H = 600;
	private const int BATTLEMENU_PERFORMANCE_SETTING_ANCHOR_BOTTOM = 24;
	private const int BATTLEMENU_PERFORMANCE_SETTING_ANCHOR_TOP = 69;
	private const int FAQ_DEAPTH = 6100;
	public const int FRIEND_DIALOG_DEPTH = 1000;
	public const int ERROR_DIALOG_BATTLE = 5000;
	public const int ERROR_DIALOG_MATCHING_DEPTH = 5400;
	public const int ERROR_DIALOG_DEPTH = 5500;
	public const int ERROR_ASSETHANDLE_DIALOG_DEPTH = 6000;
	public const int HOME_LOGIN_BONUS_DEPTH = 10;
	public const int HOME_BATTLE_RESULT_DEPTH = 15;
	public const int QUIT_DIALOG_DEPTH = 7000;
	public const int GATHERING_STATE_CHANGE_DIALOG_DEPTH = 4000;
	/// <summary>
	/// Bottom offsets set by SetScrollBottomAnchor: 8 above the window bottom when there are no
	/// buttons, and -2 from the top of the button line when there are.
	/// </summary>
	public const int SCROLL_BOTTOM_ANCHOR_WINDOW = 8;
	public const int SCROLL_BOTTOM_ANCHOR_BUTTON_LINE = -2;
	private const int WEBVIEW_DISPLAY_MARGIN = 35;
	private const int WEBVIEW_Y_OFFSET = 2;

	/// <summary>
	/// バトルログ専用のタイトルラベルの位置
	/// </summary>
	public static readonly Vector3 BATTLELOG_TITLELABEL_POS = new Vector3(0f, 16f, 0f);
	/// <summary>
	/// バトルログ専用のウィンドウスプライトの位置
	/// </summary>
	public static readonly Vector3 BATTLELOG_WINDOWSPRITE_POS = new Vector3(-250f, 0f, 0f);

	/// <summary>
	/// ボタンのスプライト名(as public)
	/// </summary>
	public enum ButtonType
	{
		// ボタンタイプ

		Blue, // 青
		Red, // 赤
		Gray, // 灰色
		Yellow, // 黄

		OK, // "OK"→ 「確定」などに設定したい場合は第3引数で上書きしてください　※青
		Decision,  // "決定" ※青
		Close, // "閉じる" ※灰
		Cancel, // "いいえ" ※灰
		Retry, // "リトライ"  ※青
		BackToTitle, // "タイトルへ戻る" ※灰
		BackToHome, // "ホームへ戻る" ※灰
		QuitApplication, // "ゲームを終了" ※灰
		VersionUp, // "バージョンアップする" ※青
		RecommendedList,     //"推奨端末一覧"	※青
		QRCodeJoin,     // 'QRコードから参加'   ※青
	}

	/// <summary>
	/// Values index NTButtonIconSpriteName by their int value, so the enum and the array have to
	/// stay in the same order.
	/// </summary>
	public enum NTButtonIconType
	{
		None,
		QRCode,
	}

	/// <summary>
	/// Read by SetButtonIcon with (int)NTButtonIconType. The None entry is never read there,
	/// because None hides the icon instead.
	/// </summary>
	public string[] NTButtonIconSpriteName = new string[]{
		"",
		"icon_other_scan",
	};


	/// <summary>
	/// ボタンのスプライト名（private）
	/// </summary>
	private enum ButtonSprite
	{
		/// <summary>
		/// GetButtonString and GetButtonStringPush map each member to an off sprite and an on
		/// sprite; a value missing from their switch yields null.
		/// </summary>
		BLUE,
		GRAY,
		RED,
		YELLOW,
		BLUE_S,
		RED_S,
	}

	/// <summary>
	/// ダイアログのフレームのタイプ
	/// </summary>
	public enum Size
	{
		/// <summary>
		/// Cast to int to index the static Sizes array, so each member must keep the position of
		/// its entry there; S is 0 and gives 624 by 360.
		/// </summary>
		S,
		M,
		L,
		XL,
		BATTLE_LOG,
		CardEditSize,
		IPhoneX,
	}

	/// <summary>
	/// ダイアログ表示時のシーン
	/// </summary>
	public enum DialogScene
	{
		/// <summary>
		/// Update moves OPEN to WAIT on the first active frame. Close sets CLOSE, and Update turns
		/// that into END and then into ERASE once Dispose has run.
		/// </summary>
		OPEN = 0,	// 表示シーン：オープン演出中
		WAIT,	// 表示シーン：表示(入力待ち)
		CLOSE,	// 表示シーン：クローズ演出中
		END,	// 表示シーン：クローズ完了
		ERASE,	   // 表示シーン：消去
	}

	/// <summary>
	/// ダイアログのパネルの深度 (for SetPanelDepth)
	/// </summary>
	public static class DialogDepth
	{
		// チュートリアルの表示より前
		public const int DEPTH_TUTORIAL = 9000;
	}

	/// <summary>
	/// Chooses which highlight object KeyboardSelectButton shows or hides.
	/// </summary>
	public enum KeyboardDialogSelect
	{
		Button1,
		Button2,
		Button3,
		Button4,
		CloseButton,
	}

	/// <summary>
	/// Read by SetButtonLayout. Layouts with several buttons add all but the last with isParallel
	/// false, so the buttons are drawn once, with the full count.
	/// </summary>
	public enum ButtonLayout
	{
		NONE,
		OkBtn,
		DecisionBtn,
		CloseBtn,
		BackToTitleBtn,
		GrayBtn,
		RedBtn,
		YellowBtn,
		BlueBtn_CancelBtn,
		RedBtn_CancelBtn,
		BlueBtn_GrayBtn,
		BlueBtn_RedBtn,
		GrayBtn_GrayBtn,
		BlueBtn_RedBtn_GrayBtn,
		GrayBtn_CancelBtn_BlueBtn,
		GrayBtn_GrayBtn_BlueBtn,
		BattleEvolveConfirm,
		BlueButton,
		BlueButton_BlueButton,
		BlueButton_BlueButton_BlueButton,
		LINE_ONLY,
		GrayBtn_BlueBtn,
		DecisionBtn_QRCodeJoin,
	}

	/// <summary>
	/// Remembers a panel's alpha when it is built. SetObj uses it to fade an inserted panel to
	/// START_ALPHA, and the OPEN pass of Update puts the saved alpha back.
	/// </summary>
	private class UIPanelAlphaController
	{
		private UIPanel _panel;
		private float _originalAlpha;
		public UIPanelAlphaController(UIPanel panel)
		{
			_panel = panel;
			_originalAlpha = _panel.alpha;
		}

		public void SetAlpha(float alpha)
		{
			_panel.alpha = alpha;
		}

		public void ResetAlpha()
		{
			_panel.alpha = _originalAlpha;
		}
	}

	#region Private Members

	/// <summary>
	/// Descriptor made by each AddButton call. The constructor turns a ButtonType into a sprite,
	/// label text, click sound and optional click and teardown actions, which the Display_N_Buttons
	/// overloads copy onto the real NGUI buttons.
	/// </summary>
	private class Button
	{
		private ButtonType Type { get; set; }

		public ButtonSprite Sprite { get; private set; }

		public string Text { get; private set; }

		public Se.TYPE SE { get; private set; }

		public System.Action OnClick { get; private set; }

		public System.Action OnDestroy { get; private set; }

		public Button(ButtonType type, string text)
		{
			Type = type;

			// Labels come from the system text table by key. The four colour types leave Text
			// null, so SetButtonText keeps whatever label the button already shows.
			SystemText systemText = Data.SystemText;

			switch (type)
			{
				case ButtonType.Blue:
					Sprite = ButtonSprite.BLUE;
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;
				case ButtonType.Red:
					Sprite = ButtonSprite.RED;
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;
				case ButtonType.Gray:
					Sprite = ButtonSprite.GRAY;
					SE = Se.TYPE.SYS_BTN_CANCEL;
					break;
				case ButtonType.Yellow:
					Sprite = ButtonSprite.YELLOW;
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;

				case ButtonType.OK:
					Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Common_0004");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;
				case ButtonType.Decision:
					Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Common_0003");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;
				case ButtonType.Close:
					Sprite = ButtonSprite.GRAY;
					Text = systemText.Get("Common_0008");
					SE = Se.TYPE.SYS_BTN_CANCEL;
					break;
				case ButtonType.Cancel:
					Sprite = ButtonSprite.GRAY;
					Text = systemText.Get("Common_0005");
					SE = Se.TYPE.SYS_BTN_CANCEL;
					break;
				case ButtonType.Retry:
					Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Common_0133");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					// The retry coroutine runs on UIManager, so it keeps going after this dialog
					// is destroyed.
					OnClick = () => {
						UIManager.GetInstance().StartCoroutine(
								Toolbox.NetworkManager.Retry());
					};
					// Runs when the descriptor is built, that is when AddButton is called, not on
					// click. OnDestroy switches it back off at Dispose through OnClose_ForSystem.
					NetworkUI.GetInstance ().SetKeepLastRequest (true);
					OnDestroy = () => {
						NetworkUI.GetInstance ().SetKeepLastRequest (false);
					};
					break;
				case ButtonType.BackToTitle:
					Sprite = ButtonSprite.GRAY;
					Text = systemText.Get("Common_0131");
					SE = Se.TYPE.SYS_BTN_CANCEL_TRANS;
					OnClick = () =>
					{
                            // When the app channel name contains the given marker and the SDK
                            // reports a login, the SDK logout runs before the software reset.
                            if (UnisdkMgr.GetInstance().App_channel.Contains("kaopu"))
                            {
                                if (SdkU3d.hasLogin())
                                {
                                    SdkU3d.ntLogout();
                                }
                            }
                            Wizard.SoftwareReset.exec(null);
					};
					break;

				case ButtonType.BackToHome:
					Sprite = ButtonSprite.GRAY;
					Text = systemText.Get("Common_0132");
					SE = Se.TYPE.SYS_BTN_CANCEL_TRANS;
					OnClick = () =>
					{

						UIManager.GetInstance().closeInSceneCenterLoading(true);

								// The return goes through BattleEndCoroutine only in the battle
								// scene with a live battle controller; anywhere else the scene
								// changes to MyPage at once.
								if (UIManager.GetInstance().GetCurrentScene()
											== UIManager.ViewScene.Battle
									&& GameMgr.GetIns().GetBattleCtrl() != null)
						{
									// Started on UIManager because Button is not a MonoBehaviour,
									// and the dialog is destroyed shortly after the click.
									UIManager.GetInstance().StartCoroutine(BattleEndCoroutine());
						}
						else
						   UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);

					};
					break;
				case ButtonType.QuitApplication:
					Sprite = ButtonSprite.GRAY;
					Text = systemText.Get("Common_0135");
					SE = Se.TYPE.SYS_BTN_CANCEL;
					OnClick = () =>
					{
						// The mute object is closed and the static field cleared before the
						// application quit call.
						if (Toolbox.mute != null)
						{
							Toolbox.mute.Close();
							Toolbox.mute = null;
						}

						UIManager.ApplicationQuit();
					};
					break;
				case ButtonType.VersionUp:
					Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Common_0136");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					OnClick = () =>
					{
						Toolbox.NetworkManager.GoToStore();
					};
					// Like Retry, this is set when the descriptor is built; this type supplies no
					// OnDestroy.
					NetworkUI.GetInstance().SetKeepLastRequest(true);
					break;
				case ButtonType.RecommendedList:
					Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Common_0134");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					OnClick = () =>
					{
						UIManager.GetInstance().WebViewHelper.CreateOpenURLWindow(WebViewHelper.UrlType.RECOMMENDED_DEVICE);
					};
					break;


				// Has no OnClick, so the click action is whatever onPushButtonN the caller set,
				// which SetButtonDelegate keeps when given null.
				case ButtonType.QRCodeJoin:
                    Sprite = ButtonSprite.BLUE;
					Text = systemText.Get("Nt_RoomBattle_006");
					SE = Se.TYPE.SYS_BTN_DECIDE;
					break;
			}

			// A non-null text replaces the table text. For example, AddButton(ButtonType.OK, true,
			// s) shows s on a blue button with the decide sound.
			if (text != null)
			{
				Text = text;
			}
		}

		/// <summary>
		/// Waits one frame, then every frame until the battle load reports it has finished, then
		/// waits for the battle end before switching to MyPage. The OnChange callback closes the
		/// battle loading screen during that switch.
		/// </summary>
		private IEnumerator BattleEndCoroutine()
		{
			yield return null;

			SBattleLoad battleLoad
										= BattleManagerBase.GetIns().SBattleLoad;
			while (battleLoad.isLoadEnd == false)
			{
				yield return null;
			}

				yield return GameMgr.GetIns().GetBattleCtrl().BattleEnd(null);

			UIManager.ChangeViewSceneParam param
										= new UIManager.ChangeViewSceneParam();
			param.OnChange = () =>
			{
				UIManager.GetInstance().CloseInSceneLoadingBattle();
			};

			UIManager.GetInstance().ChangeViewScene(
						UIManager.ViewScene.MyPage, param, null);
		}

	}
	#endregion

	[HideInInspector]
	public NguiObjs InputAreaObjs;
	/// <summary>
	/// Shared by every dialog and indexed by the Size enum. SetSize truncates each entry to int
	/// width and height; for example, BATTLE_LOG gives 600 by 600.
	/// </summary>
	private static Vector2[] Sizes = new Vector2[]{
		new Vector2 (624f, 360f), //適当。WindowSpriteのsizeに合わせて作成。外から一応変えられる
		new Vector2 (850f, 564f), // v2.0装備編集ダイアログのサイズ
        new Vector2 (1080f, 504f), // エンドレスの報酬、MileStoneImageSelectation用
		new Vector2 (1125f, 605f), // エンドレスの報酬、EnduranceImageSelectation用
		new Vector2 (600f , 600f), //BattleLog用
		new Vector2 (1114f, 500f), //結果画面の強化素材選択
		new Vector2 (980f, 504f), //ミッションの推奨端末用
	};
	#region cache

	[SerializeField] public UISprite WindowSprite;
	/// <summary>
	/// Descriptors for the buttons added since the last SetButtonLayout; _buttonNum keeps the same
	/// count.
	/// </summary>
	private List<Button> _buttonList = new List<Button>();
	/// <summary>
	/// One controller for each inserted object that has a UIPanel. All of them are restored each
	/// time the OPEN pass runs.
	/// </summary>
	private List<UIPanelAlphaController> _insideObjectUIPanelAlphaControllerList = new List<UIPanelAlphaController>();

	/// <summary>
	/// SetButtonSprite uses the off names for the normal and hover sprites and the on names for the
	/// pressed sprite.
	/// </summary>
	private string spriteButtonBlue = "btn_common_02_m_off";
	private string spriteButtonBluePush = "btn_common_02_m_on";
	private string spriteButtonGray = "btn_common_01_m_off";
	private string spriteButtonGrayPush = "btn_common_01_m_on";
	private string spriteButtonRed = "btn_common_04_m_off";
	private string spriteButtonRedPush = "btn_common_04_m_on";
	private string spriteButtonYellow = "btn_common_03_m_off";
	private string spriteButtonYellowPush = "btn_common_03_m_on";

	private string spriteButtonRed_S = "btn_common_04_s_off";
	private string spriteButtonRedPush_S = "btn_common_04_s_on";
	private string spriteButtonBlue_S = "btn_common_02_s_off";
	private string spriteButtonBluePush_S = "btn_common_02_s_on";

	[SerializeField]
	private UIButton CloseButton;
	[SerializeField]
	private GameObject TitleObjs;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel subTitleLeftLabel;

	[SerializeField]
	private GameObject backViewOriginal;
	/// <summary>
	/// Clone of backViewOriginal made in Awake and parented under UIManager, not under the dialog.
	/// OnDestroy, SetActive and the layer setters therefore handle it separately.
	/// </summary>
	[HideInInspector]
	public GameObject backView;
	[SerializeField]
	private GameObject _collider;
	/// <summary>
	/// Counts time since the OPEN pass while _colliderUpdateEnable is set; ColliderUpdate hides
	/// _collider once it reaches 0.24 s.
	/// </summary>
	private float _colliderUpdateTimer;
	private bool _colliderUpdateEnable;

	[SerializeField]
	private UILabel DetailMsg;
	[SerializeField]
	private GameObject ButtonBase;
	[SerializeField]
	public UIButton button1;
	[SerializeField]
	private UILabel button1_Label;
	[SerializeField]
	private UIButton button2;
	[SerializeField]
	private UILabel button2_Label;
	[SerializeField]
	private UIButton button3;
	[SerializeField]
	private UILabel button3_Label;
	[SerializeField]
	private UIButton button4;
	[SerializeField]
	private UILabel button4_Label;
	[SerializeField]
	private UIButton contactButton;
	[SerializeField]
	private UILabel contactButton_Label;
	[SerializeField]
	private UIButton webviewBackButton;
	[SerializeField]
	private UISprite buttonLine;
	[SerializeField]
	public UISprite titleLine;
	[SerializeField]
	private UIRect scrollRect;
	[SerializeField]
	private UIRect scrollBarRect;

	[SerializeField]
	private UISlider vScrollBar;
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	public GameObject EscapeDialogPrefab;
	/// <summary>
	/// Current stage of the open and close cycle; it starts at OPEN, which is enum value 0.
	/// </summary>
	private DialogScene dialogNowScene;
	private ButtonLayout dialogLayout;
	/// <summary>
	/// SendMessage target. Each returnMsg_BtnN names the method that is called on it right after
	/// that button's sound.
	/// </summary>
	private GameObject returnObj;
	private string returnMsg_Btn1;
	private string returnMsg_Btn2;
	private string returnMsg_Btn3;
	private string returnMsg_Btn4;
	/// <summary>
	/// OnCloseStart runs at the end of Close and CloseSoon. OnClose runs inside Dispose, before
	/// OnClose_ForSystem.
	/// </summary>
	public System.Action OnCloseStart;
	public System.Action OnClose;
	/// <summary>
	/// Teardown actions of the current button descriptors. SetButtonDestroyDelegate replaces them
	/// as a whole on each redraw.
	/// </summary>
	private System.Action OnClose_ForSystem;
	public System.Action onPushButton1;
	public System.Action onPushButton2;
	public System.Action onPushButton3;
	public System.Action onPushButton4;
	public System.Action onCloseWithoutSelect;
	/// <summary>
	/// Actions queued by SetText. They run on every OPEN pass, so they run again after ReOpen.
	/// </summary>
	private System.Action onFirstUpdate;
	private string closeMsg;
	/// <summary>
	/// Countdown read only in the END stage.
	/// </summary>
	private float timer;
	[SerializeField]
	private GameObject _button1Select;
	[SerializeField]
	private GameObject _button2Select;
	[SerializeField]
	private GameObject _button3Select;
	[SerializeField]
	private GameObject _button4Select;
	[SerializeField]
	private GameObject _closeButtonSelect;

	/// <summary>
	/// When set, that button still plays its sound, sends its message and runs its callback, but
	/// leaves the dialog open.
	/// </summary>
	public bool isNotCloseWindowButton1 = false;
	public bool isNotCloseWindowButton2 = false;
	public bool isNotCloseWindowButton3 = false;
	public bool isNotCloseWindowButton4 = false;

	[SerializeField]
	private UISprite[] _buttonIcon;

	[SerializeField]
	private GameObject _backWebButton;

	//カード詳細ダイアログ用処理----------------------------------------------ここから
	public InputDialog InputDialog { get; set; }

    /// <summary>
    /// カード詳細ダイアログを参照する
    /// </summary>
    /// <value>The card detail dialog.</value>
    public CardDetailUI cardDetailDialog { get; set; }
	//カード詳細ダイアログ用処理-------------------------------------------ここまで

	#endregion cache

	public UIScrollView ScrollView
	{
		get { return scrollView; }
	}

	/// <summary>
	/// Number of AddButton calls since the last SetButtonLayout; it picks 1, 2, 3 or 4-button
	/// drawing.
	/// </summary>
	int _buttonNum = 0;

	public GameObject Btn1GameObject
	{ get { return button1 == null ? null : button1.gameObject; } }

	public GameObject Btn2GameObject
	{ get {return button2.gameObject; } }
	/// <summary>
	/// ウィンドウを開く際になるSE
	/// </summary>
	public Se.TYPE OpenSe { get; set; }
	/// <summary>
	/// 閉じる時になるSE
	/// </summary>
	public Se.TYPE CloseSe { get; set; }
	/// <summary>
	/// ボタン1押した時になるSE
	/// </summary>
	public Se.TYPE ClickSe_Btn1 { get; set; }
	/// <summary>
	/// ボタン2押した時になるSE
	/// </summary>
	public Se.TYPE ClickSe_Btn2 { get; set; }
	/// <summary>
	/// ボタン3押した時になるSE
	/// </summary>
	public Se.TYPE ClickSe_Btn3 { get; set; }
	/// <summary>
	/// ボタン4押した時になるSE
	/// </summary>
	public Se.TYPE ClickSe_Btn4 { get; set; }

	/// <summary>
	/// 中に入れたオブジェクト
	/// </summary>
	public GameObject InsideObject { get; private set; }

	/// <summary>
	/// Layer stored by SetLayer and applied to every object that SetObj adds later; it has no value
	/// until SetLayer runs.
	/// </summary>
	private System.Nullable<int> _layer;
	/// <summary>
	/// 汎用ダイアログを開く際になるOpenしや者を開始と同時になるための変数
	/// </summary>
	public bool IsEnableOpenSe { get; set; }

	private bool isOpenAnim = true;

	/// <summary>Whether the dialog slides and fades in as it opens.</summary>
	public bool IsOpenAnim { get { return isOpenAnim; } set { isOpenAnim = value; } }

	/// <summary>
	/// AndroidのBackKeyが押された時にダイアログを閉じるか
	/// </summary>
	/// <value><c>true</c> if possible to close; otherwise, <c>false</c>.</value>
	public bool IsPossibleToCloseByAndroidBackKey { get; set; }

	/// <summary>
	/// Set by AutoClose and never cleared, so only the first AutoClose call on a dialog starts a
	/// timer.
	/// </summary>
	private Coroutine _autoCloseCoroutine;

	/// <summary>
	/// 表示初期化処理
	/// </summary>
	public DialogBase()
	{
		// Defaults are in place before Awake. Callers can still change OpenSe before the first
		// Update plays it.
		OpenSe = Se.TYPE.SYS_DIALOG_OPEN;
		CloseSe = Se.TYPE.SYS_BTN_CANCEL;
		IsEnableOpenSe = true;
		IsPossibleToCloseByAndroidBackKey = true;
	}

	/// <summary>
	/// The backdrop sits under UIManager, so it is not destroyed along with this object and has to
	/// be destroyed here.
	/// </summary>
	void OnDestroy()
	{
		Destroy(backView);
	}

	void Awake()
	{
        //ボタンのテクスチャ名の設定
		SetButtonSprite(ButtonSprite.BLUE, ButtonSprite.GRAY, ButtonSprite.GRAY, ButtonSprite.GRAY);

		// Starts at size S, 624 by 360, until a caller picks another size.
		SetSize(Size.S);

		// Turned on here so that the backdrop check below finds the close button active and copies
		// its click list.
		CloseOnOff(true);
		// With no buttons yet, the scroll area reaches down to the window bottom; the first
		// AddButton moves it above the button line.
		SetScrollBottomAnchor(false);

		if (Data.SystemText != null)
		{
			SetTitleLabel(Data.SystemText.Get("Common_0021"));
		}

		// Each numbered handler does nothing outside WAIT, so taps before the first Update or
		// while closing are ignored. The order is sound, SendMessage, onPushButton1, then Close
		// unless isNotCloseWindowButton1 is set.
		button1.onClick.Clear();
		button1.onClick.Add(new EventDelegate(delegate()
		{
			if (dialogNowScene != DialogScene.WAIT)
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(ClickSe_Btn1);

			// Skipped when the message is the empty default from SetReturnMsg.
			if (returnObj != null && returnMsg_Btn1 != "")
				returnObj.SendMessage(returnMsg_Btn1);
			if (onPushButton1 != null)
				onPushButton1();

			if(!isNotCloseWindowButton1)
				Close();
		}));

		button2.onClick.Clear();
		button2.onClick.Add(new EventDelegate(delegate()
		{
			if (dialogNowScene != DialogScene.WAIT)
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(ClickSe_Btn2);

			if (returnObj != null && !string.IsNullOrEmpty(returnMsg_Btn2))
				returnObj.SendMessage(returnMsg_Btn2);
			if (onPushButton2 != null)
				onPushButton2();

			if (!isNotCloseWindowButton2)
				Close();
		}));

		button3.onClick.Clear();
		button3.onClick.Add(new EventDelegate(delegate()
		{
			if (dialogNowScene != DialogScene.WAIT)
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(ClickSe_Btn3);

			if (returnObj != null && !string.IsNullOrEmpty(returnMsg_Btn3))
				returnObj.SendMessage(returnMsg_Btn3);
			if (onPushButton3 != null)
				onPushButton3();

			if(!isNotCloseWindowButton3)
				Close();
		}));

		button4.onClick.Clear();
		button4.onClick.Add(new EventDelegate(delegate()
		{
			if (dialogNowScene != DialogScene.WAIT)
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(ClickSe_Btn4);

			if (returnObj != null && !string.IsNullOrEmpty(returnMsg_Btn4))
				returnObj.SendMessage(returnMsg_Btn4);
			if (onPushButton4 != null)
				onPushButton4();

			if(!isNotCloseWindowButton4)
				Close();
		}));

		// Unlike the numbered buttons, Close runs first, then the close message and
		// onCloseWithoutSelect. Close only changes the stage, so the dialog is still alive while
		// these run.
		CloseButton.onClick.Clear();
		CloseButton.onClick.Add(new EventDelegate(delegate()
		{
			if (dialogNowScene != DialogScene.WAIT)
				return;
			GameMgr.GetIns().GetSoundMgr().PlaySe(CloseSe);

			Close();
			if (returnObj != null && !string.IsNullOrEmpty(closeMsg))
			{
				returnObj.SendMessage(closeMsg);
			}
			if (onCloseWithoutSelect != null) onCloseWithoutSelect();

		}));


		// The backdrop gets the dialog's layer and unit scale at the UIManager origin. Its first
		// sprite's alpha is 0.8, and the panel starts at 0.01 when the dialog animates.
		backView = Instantiate(backViewOriginal) as GameObject;
		backView.transform.parent = UIManager.GetInstance().transform;
		backView.transform.localPosition = Vector3.zero;
		backView.transform.localScale = new Vector3(1, 1, 1);
		backView.layer = gameObject.layer;
		backView.GetComponent<NguiObjs>().sprites[0].alpha = BACKVIEW_ALPHA;
		// isOpenAnim is read here, so IsOpenAnim has to be set before Awake to change the starting
		// alpha; the tween in Update reads it again later.
		if (isOpenAnim)
		{
			backView.gameObject.GetComponent<UIPanel>().alpha = START_ALPHA;
		}

		if (backView != null && CloseButton.gameObject.activeSelf)
		{
			// Adds or reuses a UIButton on the backdrop's first sprite and gives it the very same
			// onClick list as CloseButton. A tap on the backdrop then runs the close handler, plus
			// anything added to CloseButton.onClick later.
			UIButton dummyButton = NGUITools.AddMissingComponent<UIButton>(backView.GetComponentInChildren<UISprite>().gameObject);

			// DropShadow設定を誤ってるとここの改装ると、暗転後にクリック反応しないので、復活っ。20130628
			dummyButton.dragHighlight = false;
			// Hover and pressed colours equal the default colour, so the backdrop does not tint
			// when touched.
			dummyButton.hover = dummyButton.defaultColor;
			dummyButton.pressed = dummyButton.defaultColor;

			dummyButton.onClick = CloseButton.onClick;
		}

		if (isOpenAnim)
		{
			gameObject.GetComponent<UIPanel>().alpha = START_ALPHA;
		}

		// Clears the sprite name so this object shows no image.
		_collider.GetComponent<UISprite>().spriteName = null;
	}

	/// <summary>
	/// Runs every frame from Update. After the OPEN pass enables it, it hides _collider once 0.24 s
	/// (0.3 × 0.8) have passed and resets itself.
	/// </summary>
	private void ColliderUpdate()
	{
		if (!_colliderUpdateEnable)
		{
			return;
		}

		_colliderUpdateTimer += Time.deltaTime;
		if (_colliderUpdateTimer >= OPEN_TIME * 0.8f)
		{
			_collider.SetActive(false);
			_colliderUpdateEnable = false;
			_colliderUpdateTimer = 0f;
		}
	}

	void Update()
	{
		// Without a game manager nothing advances: the dialog stays in its stage, so it neither
		// reaches WAIT nor disposes.
		if (ToolboxGame.GameManager == null)
		{
			return;
		}

		ColliderUpdate();

		switch (dialogNowScene)
		{
			// Runs on the first active frame after creation or ReOpen. It plays the sound,
			// switches to WAIT, runs the queued SetText actions, starts the tweens, arms the
			// collider timer and restores inserted panel alphas.
			case DialogScene.OPEN:
				if (IsEnableOpenSe)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(OpenSe);
				}
				dialogNowScene = DialogScene.WAIT;
				if (onFirstUpdate != null)
				{
					onFirstUpdate();
				}
				if (isOpenAnim)
				{
					// Slides up from 5 units below the current local y over 0.3 s, while the
					// dialog and backdrop panels fade from 0.01 to 1.
					iTween.MoveFrom(gameObject, iTween.Hash(
						"y", transform.localPosition.y - 5f,
						"time", OPEN_TIME,
						"movetopath", false,
						"islocal", true,
						"easetype", iTween.EaseType.easeOutCubic));
					TweenAlpha.Begin(gameObject, OPEN_TIME, 1f);
					if (backView != null)
					{
						TweenAlpha.Begin(backView.gameObject, OPEN_TIME, 1f);
					}
				}
				_colliderUpdateEnable = true;
				_colliderUpdateTimer = 0f;
				for (int i = 0; i < _insideObjectUIPanelAlphaControllerList.Count; i++)
				{
					_insideObjectUIPanelAlphaControllerList[i].ResetAlpha();
				}
				break;
			// CLOSE lasts one frame: it loads the 0.01 s countdown and moves to END.
			case DialogScene.CLOSE:
				timer = START_ALPHA;
				dialogNowScene = DialogScene.END;
				break;
			case DialogScene.END:
				// With a 0.016 s frame, timer goes from 0.01 to -0.006 on the first END frame.
				// Dispose therefore runs on the second Update after Close.
				timer -= Time.deltaTime;
				if (timer <= 0f)
				{
					Dispose();
					dialogNowScene = DialogScene.ERASE;
				}
				break;
		}
	}

	/// <summary>
	/// Runs OnClose, then the button teardown actions, then destroys the dialog; OnDestroy then
	/// removes the backdrop.
	/// </summary>
	private void Dispose()
	{
		if (OnClose != null) OnClose();
		if (OnClose_ForSystem != null) OnClose_ForSystem();
		Destroy(gameObject);
	}

	public DialogScene GetNowScene()
	{
		return dialogNowScene;
	}

	/// <summary>
	/// 表示が開き切っているかどうか
	/// </summary>
	/// <returns><c>true</c>, if open was ised, <c>false</c> otherwise.</returns>
	public bool IsOpen()
	{
		return dialogNowScene == DialogScene.OPEN || dialogNowScene == DialogScene.WAIT;
	}

	/// <summary>
	/// タイプを指定して ダイアログのウィンドウサイズを変更する
	/// </summary>
	/// <param name="s">ウィンドウのタイプ S,M,L,BATTLE_LOG</param>
	public void SetSize(Size s)
	{
		// For example, Size.L reads Sizes[2] and gives 1080 by 504.
		Vector2 sizeVec = Sizes[(int)s];
		SetDimensionsFinal((int)sizeVec.x, (int)sizeVec.y);
	}

	private void SetDimensionsFinal(int w, int h)
	{
		// Scale goes back to 1 so the size applies in plain pixels. The button line, title line
		// and scroll panel then re-anchor to the resized window.
		transform.localScale = new Vector3(1f, 1f, 1f);

		WindowSprite.SetDimensions(w, h);
		buttonLine.ResetAndUpdateAnchors();
		titleLine.ResetAndUpdateAnchors();
		scrollView.GetComponent<UIPanel>().ResetAndUpdateAnchors();
	}

	public void SetAnchors()
	{
		// ダイアログのサイズの変更時に
		WindowSprite.SetAnchor(gameObject, WEBVIEW_ANCHOR_LEFT, WEBVIEW_ANCHOR_BOTTOM, WEBVIEW_ANCHOR_RIGHT, WEBVIEW_ANCHOR_TOP);
	}

	/// <summary>
	/// ダイアログウィンドウ タイトルに使われる変数
	/// </summary>
	/// <param name="str">表示させたい文字列</param>
	public void SetTitleLabel(string str)
	{
		titleLabel.text = str;
	}

	/// <summary>
	/// サブタイトルで左上にレイヤーを示す文字列の追加 v2.0で追加
	/// </summary>
	/// <param name="str">表示させたい文字列</param>
	public void SetTitleLeftLabel(string str)
	{
		subTitleLeftLabel.text = str;
	}

	/// <summary>
	/// ダイアログウィンドウに使われるタイトルの文字列
	/// </summary>
	public string GetTitleLabelStr()
	{
		return this.titleLabel.text;
	}

	/// <summary>
	/// ダイアログタイトルラベルの表示
	/// </summary>
	/// <param name="active">表示/非表示のフラグTrue|False</param>
	public void SetTitleLabelActive(bool active)
	{
		titleLabel.gameObject.SetActive(active);
	}

	/// <summary>
	/// ダイアログウィンドウのタイトルに、パーツ (ラベル・各種画像など) を設置する
	/// </summary>
	/// <param name="obj">設定するパーツ</param>
	/// <param name="initializeCallBack">初期化処理コールバック</param>
	public void AttachObjToTitleLabel(GameObject obj, System.Action<UILabel> initializeCallBack)
	{
		// Moves the part under the title group with y fixed at 16, keeping x and z, and hands
		// titleLabel to the callback so it can place the part against it.
		obj.transform.parent = TitleObjs.transform;
		Vector3 temp = obj.transform.transform.localPosition;
		obj.transform.transform.localPosition = new Vector3(temp.x, 16, temp.z);
		initializeCallBack.Call(titleLabel);
	}

	public void SetObj(GameObject obj)
	{
		SetObj(obj, new Vector3(0f, 0f, 0f));
	}

	public void SetObj(GameObject obj, Vector3 localPos)
	{
		// Reparents under the dialog at unit scale and the dialog's own layer. InsideObject holds
		// only the latest object, while the alpha list keeps every panel added.
		obj.transform.parent = transform;
		obj.transform.localPosition = localPos;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		obj.layer = gameObject.layer;
		InsideObject = obj;
		// The layer of an earlier SetLayer call is applied down the whole new subtree.
		if (_layer.HasValue)
		{
			UIManager.GetInstance().SetLayerRecursive(obj.transform, _layer.Value);
		}

		// The panel waits at 0.01 until an OPEN pass restores its saved alpha; only that pass
		// restores it.
		UIPanel panel = obj.GetComponent<UIPanel>();
		if (panel != null)
		{
			UIPanelAlphaController alphaController = new UIPanelAlphaController(panel);
			alphaController.SetAlpha(START_ALPHA);
			_insideObjectUIPanelAlphaControllerList.Add(alphaController);
		}
	}

	/// <summary>
	/// Without wrapping, the text is set at once. Wrapped text is set on the first Update. Each
	/// call adds another action to onFirstUpdate, and nothing removes it.
	/// </summary>
	/// <summary>
	/// The dialog's message. shrink fits a long text into the box by shrinking it; anchor_left
	/// false centres the lines; hasElement tells the text shares the dialog with an object of
	/// SetObj, which lays itself out, so it changes nothing here.
	/// </summary>
	public void SetText(string text, bool isWrapText = false, bool shrink = false, bool hasElement = false, bool anchor_left = true)
	{
		DetailMsg.transform.localPosition = Vector3.zero;
		DetailMsg.gameObject.SetActive(true);
		// Only switches overflow on; nothing here switches it back, so a later call with shrink
		// false keeps ShrinkContent.
		if (shrink)
		{
			DetailMsg.overflowMethod = UILabel.Overflow.ShrinkContent;
		}
		if (!anchor_left)
		{
			SetTextLabelAlignment(NGUIText.Alignment.Center);
		}
		if (!isWrapText)
		{
			DetailMsg.text = text;
		}
		else
		{
			// Queued for the OPEN pass, so a call made once the dialog is already in WAIT leaves
			// the wrapped text unset until a ReOpen.
			onFirstUpdate += () =>
			{
				DetailMsg.SetWrapText(text);
			};
		}

		// Queued on every call. On the OPEN pass it resets the built-in scroll view when that view
		// is enabled, and if the text is taller than the view it sets the bar to value 0.
		onFirstUpdate += () =>
		{
			if (scrollView.enabled)
			{
				scrollView.ResetPosition();
				scrollView.UpdateScrollbars(true);
				if (scrollView.shouldMoveVertically)
				{
					vScrollBar.value = 0f;
				}
			}
		};
	}

	/// <summary>
	/// Applies icons by button index. For example, {None, QRCode} hides icon 0 and shows icon 1
	/// with the second sprite name. Entries beyond _buttonIcon are ignored, and a null list does
	/// nothing.
	/// </summary>
	public void SetButtonIcon(NTButtonIconType[] list)
	{
		if (list != null)
		{
			for (int index = 0; index < list.Length; index++)
			{
				if (_buttonIcon != null &&
					index < _buttonIcon.Length)
				{
					if (list[index] != NTButtonIconType.None)
					{
						MonoUtils.SetActive(_buttonIcon[index], true);
						_buttonIcon[index].spriteName = NTButtonIconSpriteName[(int)list[index]];
					}
					else
					{
						MonoUtils.SetActive(_buttonIcon[index], false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads pos as left and right pairs in button order: pos[0] and pos[1] for button1, pos[2] and
	/// pos[3] for button2, up to button4. For example, {-128, 128} re-anchors only button1, and an
	/// odd final entry sets only a left anchor.
	/// </summary>
	public void NTSetButtonPos(int[] pos)
	{
		int i = 0;
		while (i < pos.Length)
		{
			UISprite button = null;
			switch (i)
			{
				case 0:
					button = this.button1.GetComponent<UISprite>();
					break;
				case 2:
					button = this.button2.GetComponent<UISprite>();
					break;
				case 4:
					button = this.button3.GetComponent<UISprite>();
					break;
				case 6:
					button = this.button4.GetComponent<UISprite>();
					break;
			}

			if (button != null)
			{
				button.leftAnchor.absolute = pos[i++];
				if (i < pos.Length)
				{
					button.rightAnchor.absolute = pos[i++];
				}
			}
		}
	}

	/// <summary>
	/// ダイアログウィンドウの 下部にあるボタンの構成種類を指定する
	/// </summary>
	/// <param name="btLayout">ボタンの構成 OK|OKBtn,CloseBtn|CloseBtn,DecisionBtn|OKBtn_CancelBtn</param>
	public void SetButtonLayout(ButtonLayout btLayout)
	{
		dialogLayout = btLayout;
		// Resetting the count and list starts a new set. NONE hides only ButtonBase, and the
		// scroll anchor stays where the previous layout put it.
		_buttonNum = 0;
		_buttonList.Clear();
		SystemText systemText = Data.SystemText;
		switch (dialogLayout)
		{
			case ButtonLayout.NONE: {
					ButtonBase.SetActive(false);
					break;
				}

			case ButtonLayout.OkBtn: {
					AddButton(ButtonType.OK);
					break;
				}

			case ButtonLayout.DecisionBtn: {
					AddButton(ButtonType.Decision);
					break;
				}

			case ButtonLayout.CloseBtn: {
					AddButton(ButtonType.Close);
					break;
				}

			case ButtonLayout.BackToTitleBtn: {
					AddButton(ButtonType.BackToTitle);
					break;
				}

			case ButtonLayout.GrayBtn: {
					AddButton(ButtonType.Gray);
					break;
				}

			case ButtonLayout.RedBtn: {
					AddButton(ButtonType.Red);
					break;
				}

			case ButtonLayout.YellowBtn: {
					AddButton(ButtonType.Yellow);
					break;
				}

			case ButtonLayout.BlueBtn_CancelBtn: {
					AddButton(ButtonType.Blue, false);
					AddButton(ButtonType.Cancel);
					break;
				}

			case ButtonLayout.RedBtn_CancelBtn: {
					AddButton(ButtonType.Red, false);
					AddButton(ButtonType.Cancel);
					break;
				}

			case ButtonLayout.BattleEvolveConfirm:
				{
					AddButton(ButtonType.Yellow, false);
					AddButton(ButtonType.Cancel);
					break;
				}

			case ButtonLayout.BlueBtn_GrayBtn: {
					AddButton(ButtonType.Blue, false);
					AddButton(ButtonType.Gray);
					break;
				}

			case ButtonLayout.BlueBtn_RedBtn: {
					AddButton(ButtonType.Blue, false);
					AddButton(ButtonType.Red);
					break;
				}

			case ButtonLayout.GrayBtn_GrayBtn: {
					AddButton(ButtonType.Gray, false);
					AddButton(ButtonType.Gray);
					break;
				}

			case ButtonLayout.BlueBtn_RedBtn_GrayBtn: {
					AddButton(ButtonType.Blue, false);
					AddButton(ButtonType.Red, false);
					AddButton(ButtonType.Gray);
					break;
				}

			case ButtonLayout.GrayBtn_CancelBtn_BlueBtn: {
					AddButton(ButtonType.Gray, false);
					AddButton(ButtonType.Cancel, false);
					AddButton(ButtonType.Blue);
					break;
				}

			case ButtonLayout.GrayBtn_GrayBtn_BlueBtn: {
					AddButton(ButtonType.Gray, false);
					AddButton(ButtonType.Gray, false);
					AddButton(ButtonType.Blue);
					break;
				}
			case ButtonLayout.BlueButton: {
					AddButton(ButtonType.Blue);
					break;
				}
			// Both calls keep isParallel true, so the first draws one button and the second
			// redraws both; the final result is still the 2-button layout.
			case ButtonLayout.BlueButton_BlueButton: {
					AddButton(ButtonType.Blue);
					AddButton(ButtonType.Blue);
					break;
				}
			case ButtonLayout.BlueButton_BlueButton_BlueButton: {
					AddButton(ButtonType.Blue);
					AddButton(ButtonType.Blue);
					AddButton(ButtonType.Blue);
					break;
				}
			// Keeps the button line and pulls the scroll area up to it, but shows no buttons;
			// _buttonNum stays 0.
			case ButtonLayout.LINE_ONLY: {
					SetScrollBottomAnchor(true);
					ButtonBase.SetActive(true);
					button1.gameObject.SetActive(false);
					button2.gameObject.SetActive(false);
					button3.gameObject.SetActive(false);
					button4.gameObject.SetActive(false);
					break;
				}
			// The first call defers drawing. The 2-button layout is drawn by the second call's
			// count, which is 2.
			case ButtonLayout.GrayBtn_BlueBtn: {
					AddButton(ButtonType.Gray, false);
					AddButton(ButtonType.Blue);
					break;
				}

			// Decision is drawn alone first. With the scan flag on, the QR button is added second
			// and both are redrawn.
			case ButtonLayout.DecisionBtn_QRCodeJoin:{
					AddButton (ButtonType.Decision);

					if (Zenvalor.OpenFlagMgr.IsEnabled (Zenvalor.OpenFlagType.QRCODE_SCAN_FLAG)) {
						AddButton (ButtonType.QRCodeJoin);
					}
					break;
				}
		} // switch
	}

	/// <summary>
	/// ダイアログウィンドウの 下部にあるボタンのテキストを指定する
	/// </summary>
	/// <param name="text_btn1">ボタン1のテキスト</param>
	/// <param name="text_btn2">ボタン2のテキスト</param>
	/// <param name="text_btn3">ボタン3のテキスト</param>
	/// <param name="text_btn4">ボタン4のテキスト</param>
	public void SetButtonText(string text_btn1, string text_btn2 = null, string text_btn3 = null, string text_btn4 = null)
	{
		// A null text leaves that label as it is; the colour types pass null here through
		// Display_N_Buttons.
		if (text_btn1 != null)
		{
			button1_Label.text = text_btn1;
		}

		if (text_btn2 != null)
		{
			button2_Label.text = text_btn2;
		}

		if (text_btn3 != null)
		{
			button3_Label.text = text_btn3;
		}

		if (text_btn4 != null)
		{
			button4_Label.text = text_btn4;
		}
	}

	/// <summary>
	/// ダイアログウィンドウを閉じた時に、指定したオブジェクトに指定したメッセージを SendMessage で送る　(系の文字列は指定しないと送られない)
	/// </summary>
	/// <param name="obj">メッセージ受け取るオブジェクト</param>
	/// <param name="msg_btn1">ボタン1の場合のメッセージ</param>
	/// <param name="msg_btn2">ボタン2の場合のメッセージ</param>
	/// <param name="msg_btn3">ボタン3の場合のメッセージ</param>
	/// <param name="msg_close">ボタン押さずに閉じた場合のメッセージ</param>
	/// <param name="msg_btn4">ボタン4の場合のメッセージ</param>
	public void SetReturnMsg(GameObject obj, string msg_btn1 = "", string msg_btn2 = "", string msg_btn3 = "", string msg_close = "", string msg_btn4 = "")
	{
		// The defaults are empty strings, which the handlers skip. Note that the close message is
		// the fourth parameter and button 4 the fifth.
		returnObj = obj;
		returnMsg_Btn1 = msg_btn1;
		returnMsg_Btn2 = msg_btn2;
		returnMsg_Btn3 = msg_btn3;
		returnMsg_Btn4 = msg_btn4;
		closeMsg = msg_close;
	}

	/// <summary>
	/// ダイアログウィンドウを閉じた際に、呼び出して欲しい関数を指定する
	/// </summary>
	/// <param name="method_btn1">ボタン1選択時のメソッド</param>
	/// <param name="method_btn2">ボタン2選択時のメソッド</param>
	/// <param name="method_btn3">ボタン3選択時のメソッド</param>
	/// <param name="methodClose">ダイアログが閉じられた際のメソッド</param>
	public void SetButtonDelegate(EventDelegate method_btn1, EventDelegate method_btn2 = null, EventDelegate method_btn3 = null, EventDelegate methodClose = null)
	{
		// Appended to each button's own onClick list, after the built-in handler, which may
		// already have called Close. method_btn1 is added without a null check, and methodClose
		// goes into the list the backdrop shares.
		EventDelegate.Add(this.button1.onClick, method_btn1);
		if (method_btn2 != null)
			EventDelegate.Add(this.button2.onClick, method_btn2);
		if (method_btn3 != null)
			EventDelegate.Add(this.button3.onClick, method_btn3);
		if (methodClose != null)
			EventDelegate.Add(this.CloseButton.onClick, methodClose);
	}

	/// <summary>
	/// A null argument keeps the current action, so a redraw with descriptors that have no OnClick
	/// keeps the caller's actions. method_close is stored in OnClose, which runs at Dispose, not on
	/// the close button.
	/// </summary>
	public void SetButtonDelegate(System.Action method_btn1, System.Action method_btn2 = null, System.Action method_btn3 = null, System.Action method_close = null, System.Action method_btn4 = null)
	{
		if (method_btn1 != null)
			onPushButton1 = method_btn1;
		if (method_btn2 != null)
			onPushButton2 = method_btn2;
		if (method_btn3 != null)
			onPushButton3 = method_btn3;
		if (method_close != null)
			OnClose = method_close;
		if (method_btn4 != null)
			onPushButton4 = method_btn4;
	}

	private void SetButtonDestroyDelegate(params System.Action[] methods)
	{
		// Replaces rather than adds, so only the teardown actions of the latest drawn layout run
		// at Dispose. Null entries add nothing when combined.
		this.OnClose_ForSystem = null;

		for (int i = 0; i < methods.Length; i++)
		{
			this.OnClose_ForSystem += methods[i];
		}
	}

	/// <summary>
	/// ダイアログウィンドウのボタンをグレー表示にする / 押せないようにする
	/// </summary>
	/// <param name="isEnableOK">ボタン1をグレー表示、押せないようにする/flase</param>
	/// <param name="isEnableCancel">ボタン2をグレー表示、押せないようにする/flase</param>
	/// <param name="isEnableEtc">ボタン3をグレー表示、押せないようにする/flase</param>
	/// <param name="isEnableClose">閉じるボタンをグレー表示、押せないようにする/flase</param>
	public void SetButtonDisable(bool isEnableOK = true, bool isEnableCancel = false, bool isEnableEtc = false, bool isEnableClose = false)
	{
		// Each flag goes unchanged to UIManager.SetObjectToGrey for its button; button4 is not
		// touched.
		UIManager.SetObjectToGrey(button1.gameObject, isEnableOK);
		UIManager.SetObjectToGrey(button2.gameObject, isEnableCancel);
		UIManager.SetObjectToGrey(button3.gameObject, isEnableEtc);
		UIManager.SetObjectToGrey(CloseButton.gameObject, isEnableClose);
	}

	public bool Button2Grey
	{
		set { UIManager.SetObjectToGrey(this.button2.gameObject, value); }
	}

	/// <summary>
	/// ボタンのスプライトの変更
	/// </summary>
	/// <param name="btn1">ボタン1のスプライトの色アセットの変更</param>
	/// <param name="btn2">ボタン2のスプライトの色アセットの変更</param>
	/// <param name="btn3">ボタン3のスプライトの色アセットの変更</param>
	/// <param name="btn4">ボタン4のスプライトの色アセットの変更</param>
	private void SetButtonSprite(ButtonSprite btn1 = ButtonSprite.BLUE, ButtonSprite btn2 = ButtonSprite.GRAY, ButtonSprite btn3 = ButtonSprite.GRAY, ButtonSprite btn4 = ButtonSprite.GRAY)
	{
		// ボタン1のスプライトの色アセットの変更
		button1.normalSprite = button1.hoverSprite = GetButtonString(btn1);
		// Normal and hover share the off sprite, and pressed gets the on sprite. The buttons not
		// named keep GRAY through the defaults.
		button1.pressedSprite = GetButtonStringPush(btn1);
		// ボタン2のスプライトの色アセットの変更
		button2.normalSprite = button2.hoverSprite = GetButtonString(btn2);

		button2.pressedSprite = GetButtonStringPush(btn2);
		// ボタン3のスプライトの色アセットの変更

		button3.normalSprite = button3.hoverSprite = GetButtonString(btn3);

		button3.pressedSprite = GetButtonStringPush(btn3);

		button4.normalSprite = button4.hoverSprite = GetButtonString(btn4);

		button4.pressedSprite = GetButtonStringPush(btn4);
	}

	/// <summary>
	/// アセットの中のスプライトの名前を指定して取り出す
	/// </summary>
	/// <param name="style">ダイアログウィンドウの形指定</param>
	/// <returns>返却されるスプライトの名前</returns>
	private string GetButtonString(ButtonSprite style)
	{
		switch (style)
		{
			case ButtonSprite.BLUE:
				return spriteButtonBlue;
			case ButtonSprite.GRAY:
				return spriteButtonGray;
			case ButtonSprite.RED:
				return spriteButtonRed;
			case ButtonSprite.YELLOW:
				return spriteButtonYellow;
			case ButtonSprite.BLUE_S:
				return spriteButtonBlue_S;
			case ButtonSprite.RED_S:
				return spriteButtonRed_S;
			default:
				return null;
		}
	}

	/// <summary>
	/// ダイアログウィンドウのボタンを押した際の状態に切り替える
	/// </summary>
	/// <param name="style">ダイアログウィンドウの形指定</param>
	/// <returns>返却されるスプライトの名前</returns>
	private string GetButtonStringPush(ButtonSprite style)
	{
		switch (style)
		{
			case ButtonSprite.BLUE:
				return spriteButtonBluePush;
			case ButtonSprite.GRAY:
				return spriteButtonGrayPush;
			case ButtonSprite.RED:
				return spriteButtonRedPush;
			case ButtonSprite.YELLOW:
				return spriteButtonYellowPush;
			case ButtonSprite.BLUE_S:
				return spriteButtonBluePush_S;
			case ButtonSprite.RED_S:
				return spriteButtonRedPush_S;
			default:
				return null;
		}
	}

	/// <summary>
	/// Shows only button1, 256 wide between -128 and 128. The defaults leave buttons 2 to 4 with
	/// gray sprites and the decide sound.
	/// </summary>
	private void Display_1_Button(ButtonSprite sprite_btn1, string text_btn1, Se.TYPE se_btn1, System.Action onClick_btn1, System.Action onDestroy_btn1)
	{
		ButtonBase.SetActive(true);
		button1.gameObject.SetActive(true);
		button2.gameObject.SetActive(false);
		button3.gameObject.SetActive(false);
		button4.gameObject.SetActive(false);

		// ボタン1のアンカーの設定変更
		UISprite btn1_1 = button1.GetComponent<UISprite>();
		btn1_1.leftAnchor.absolute = ONE_BUTTON_1BUTTON_LEFT_ANCHOR;
		btn1_1.rightAnchor.absolute = ONE_BUTTON_1BUTTON_RIGHT_ANCHOR;


		// ボタンを覆い被す
		SetButtonSprite(sprite_btn1);
		// ボタンの文字列の登録
		SetButtonText(text_btn1);

		// ボタンを押したら鳴るSEの指定
		SetButtonSe(se_btn1);

		// ボタンが押されたら呼ばれるdelegate
		SetButtonDelegate(onClick_btn1);

		// Replaces the teardown list with this single action, so teardowns of an earlier drawing
		// are dropped.
		SetButtonDestroyDelegate(onDestroy_btn1);
	}
	private void Display_1_Button(Button btn1)
	{
		this.Display_1_Button(btn1.Sprite, btn1.Text, btn1.SE, btn1.OnClick, btn1.OnDestroy);
	}


	/// <summary>
	/// Button1 sits at 8 to 264 and button2 at -264 to -8, each 256 wide with 16 between them.
	/// </summary>
	private void Display_2_Buttons(ButtonSprite sprite_btn1, string text_btn1, Se.TYPE se_btn1, System.Action onClick_btn1, System.Action onDestroy_btn1, ButtonSprite sprite_btn2, string text_btn2, Se.TYPE se_btn2, System.Action onClick_btn2, System.Action onDestroy_btn2)
	{
		ButtonBase.SetActive(true);
		button1.gameObject.SetActive(true);
		button2.gameObject.SetActive(true);
		button3.gameObject.SetActive(false);
		button4.gameObject.SetActive(false);

		// ボタン1と2のアンカーの設定変更
		UISprite btn2_1 = button1.GetComponent<UISprite>();
		btn2_1.leftAnchor.absolute = TWO_BUTTON_1BUTTON_LEFT_ANCHOR;
		btn2_1.rightAnchor.absolute = TWO_BUTTON_1BUTTON_RIGHT_ANCHOR;
		UISprite btn2_2 = button2.GetComponent<UISprite>();
		btn2_2.leftAnchor.absolute = TWO_BUTTON_2BUTTON_LEFT_ANCHOR;
		btn2_2.rightAnchor.absolute = TWO_BUTTON_2BUTTON_RIGHT_ANCHOR;

		// ボタンを覆い被す
		SetButtonSprite(sprite_btn1, sprite_btn2);
		// ボタンの文字列の登録
		SetButtonText(text_btn1, text_btn2);

		// ボタンを押したら鳴るSEの指定
		SetButtonSe(se_btn1, se_btn2);

		// ボタンが押されたら呼ばれるdelegate
		SetButtonDelegate(onClick_btn1, onClick_btn2);
		SetButtonDestroyDelegate(onDestroy_btn1, onDestroy_btn2);
	}
	private void Display_2_Buttons(Button btn1, Button btn2)
	{
		this.Display_2_Buttons(
						btn1.Sprite, btn1.Text, btn1.SE, btn1.OnClick, btn1.OnDestroy,
						btn2.Sprite, btn2.Text, btn2.SE, btn2.OnClick, btn2.OnDestroy);
	}


	/// <summary>
	/// Button1 is at -128 to 128, button2 at -398 to -142 and button3 at 142 to 398, with 14
	/// between each.
	/// </summary>
	private void Display_3_Buttons(ButtonSprite sprite_btn1, string text_btn1, Se.TYPE se_btn1, System.Action onClick_btn1, System.Action onDestroy_btn1, ButtonSprite sprite_btn2, string text_btn2, Se.TYPE se_btn2, System.Action onClick_btn2, System.Action onDestroy_btn2, ButtonSprite sprite_btn3, string text_btn3, Se.TYPE se_btn3, System.Action onClick_btn3, System.Action onDestroy_btn3)
	{
		ButtonBase.SetActive(true);
		button1.gameObject.SetActive(true);
		button2.gameObject.SetActive(true);
		button3.gameObject.SetActive(true);
		button4.gameObject.SetActive(false);

		// ボタン1と2と3のアンカーの変更
		UISprite btn3_1 = button1.GetComponent<UISprite>();
		btn3_1.leftAnchor.absolute = THREE_BUTTON_1BUTTON_LEFT_ANCHOR;
		btn3_1.rightAnchor.absolute = THREE_BUTTON_1BUTTON_RIGHT_ANCHOR;
		UISprite btn3_2 = button2.GetComponent<UISprite>();
		btn3_2.leftAnchor.absolute = THREE_BUTTON_2BUTTON_LEFT_ANCHOR;
		btn3_2.rightAnchor.absolute = THREE_BUTTON_2BUTTON_RIGHT_ANCHOR;
		UISprite btn3_3 = button3.GetComponent<UISprite>();
		btn3_3.leftAnchor.absolute = THREE_BUTTON_3BUTTON_LEFT_ANCHOR;
		btn3_3.rightAnchor.absolute = THREE_BUTTON_3BUTTON_RIGHT_ANCHOR;

		// ボタンを覆い被す
		SetButtonSprite(sprite_btn1, sprite_btn2, sprite_btn3);
		// ボタンの文字列の登録
		SetButtonText(text_btn1, text_btn2, text_btn3);

		//	ボタンを押したら鳴るSEの指定
		SetButtonSe(se_btn1, se_btn2, se_btn3);

		// ボタンが押されたら呼ばれるdelegate
		SetButtonDelegate(onClick_btn1, onClick_btn2, onClick_btn3);

		SetButtonDestroyDelegate(onDestroy_btn1, onDestroy_btn2, onDestroy_btn3);
	}
	private void Display_3_Buttons(Button btn1, Button btn2, Button btn3)
	{
		this.Display_3_Buttons(
						btn1.Sprite, btn1.Text, btn1.SE, btn1.OnClick, btn1.OnDestroy,
						btn2.Sprite, btn2.Text, btn2.SE, btn2.OnClick, btn2.OnDestroy,
						btn3.Sprite, btn3.Text, btn3.SE, btn3.OnClick, btn3.OnDestroy);
	}

	/// <summary>
	/// Every call adds to the list and count. The first button moves the scroll bottom above the
	/// button line. With a count of four or more, the four-button layout uses the first four
	/// entries.
	/// </summary>
	/// <summary>
	/// Adds a button; isParallel lays the buttons out side by side at once (false leaves that
	/// to the next button added).
	/// </summary>
	public void AddButton(ButtonType type, bool isParallel = true, string text = null)
	{
		_buttonNum++;
		_buttonList.Add(new Button(type, text));

		if (_buttonNum == 1)
		{
			SetScrollBottomAnchor(true);
		}

		if (isParallel == false)
		{
			return;
		}

		if (_buttonNum == 1)
		{
			this.Display_1_Button(_buttonList[0]);
		}
		else if (_buttonNum == 2)
		{
			this.Display_2_Buttons(_buttonList[0], _buttonList[1]);
		}
		else if (_buttonNum == 3)
		{
			this.Display_3_Buttons(_buttonList[0], _buttonList[1], _buttonList[2]);
		}
		else
			{
				Display_4_Buttons (_buttonList [0], _buttonList [1], _buttonList [2], _buttonList [3]);
			}
	}


	/// <summary>
	/// Anchors the bottoms of both the scroll area and the vertical bar. With buttons they go to
	/// the button line's top (relative 1); otherwise they go to the window sprite's bottom
	/// (relative 0). Only the scroll area gets a new absolute offset.
	/// </summary>
	private void SetScrollBottomAnchor(bool isExistButton)
	{
		UIRect.AnchorPoint scrollBottomAnchor = scrollRect.bottomAnchor;
		UIRect.AnchorPoint vScrollBarBottomAnchor = scrollBarRect.bottomAnchor;

		if (isExistButton)
		{
			scrollBottomAnchor.target = vScrollBarBottomAnchor.target = buttonLine.transform;
			scrollBottomAnchor.relative = vScrollBarBottomAnchor.relative = 1f;
			scrollBottomAnchor.absolute = SCROLL_BOTTOM_ANCHOR_BUTTON_LINE;
		}
		else
		{
			scrollBottomAnchor.target = vScrollBarBottomAnchor.target = WindowSprite.transform;
			scrollBottomAnchor.relative = vScrollBarBottomAnchor.relative = 0f;
			scrollBottomAnchor.absolute = SCROLL_BOTTOM_ANCHOR_WINDOW;
		}

		// Reset followed by update makes NGUI pick up the new targets at once, rather than on a
		// later frame.
		scrollRect.ResetAnchors();
		scrollRect.UpdateAnchors();
		scrollBarRect.ResetAnchors();
		scrollBarRect.UpdateAnchors();
	}

	/// <summary>
	/// Buttons that are not passed get the decide sound; for example, the 1-button display leaves
	/// buttons 2 to 4 on it.
	/// </summary>
	private void SetButtonSe(
					Se.TYPE btn1 = Se.TYPE.SYS_BTN_DECIDE,
					Se.TYPE btn2 = Se.TYPE.SYS_BTN_DECIDE,
					Se.TYPE btn3 = Se.TYPE.SYS_BTN_DECIDE,
					Se.TYPE btn4 = Se.TYPE.SYS_BTN_DECIDE)
	{
		ClickSe_Btn1 = btn1;
		ClickSe_Btn2 = btn2;
		ClickSe_Btn3 = btn3;
		ClickSe_Btn4 = btn4;
	}

	/// <summary>
	/// ダイアログウィンドウに サポートセンターへボタンを表示
	/// </summary>
	/// <param name="isVisible">表示フラグTrue|False</param>
	/// <param name="errorCode">エラーコード</param>
	public void SetVisibleContactButton(bool isVisible, string errorCode)
	{
		contactButton.gameObject.SetActive(isVisible);
		contactButton.onClick.Clear();
		// On click it fetches the URL by text key, sends the trace log, opens the URL, runs a
		// software reset if a title UI exists, then closes.
		contactButton.onClick.Add(new EventDelegate(delegate()
		{
			string url = Data.SystemText.Get("Nt_Url_008");
			Wizard.LocalLog.SendLastTraceLog();
			UIManager.GetInstance().WebViewHelper.OpenUrl(url);
			if (Toolbox.TitleUI != null)
			{
				Wizard.SoftwareReset.exec(null);
			}
			Close();
		}));
		this.contactButton_Label.text = Data.SystemText.Get("OtherTop_0007");
		// Raises the scroll panel's bottom by the button collider height on every call, visible or
		// not, so two calls raise it twice.
		scrollView.GetComponent<UIPanel>().bottomAnchor.absolute += (int)contactButton.GetComponent<BoxCollider>().size.y;
	}

	/// <summary>
	///ダイアログウィンドウに外部リンクから戻るボタンを表示の状態を変更
	/// </summary> <param name="isVisible">表示フラグTrue|False</param>
	public void SetVisibleWebViewBackButton(string url, bool isVisible)
	{
		// The click handler is replaced only when the button is shown.
		webviewBackButton.gameObject.SetActive(isVisible);
		if (isVisible)
		{
			webviewBackButton.onClick.Clear();
			webviewBackButton.onClick.Add(new EventDelegate(delegate()
			{
				Cute.WebViewManager.getInstance();
			}));
		}
	}

	/// <summary>
	/// ダイアログウィンドウに スクロールバーを追加
	/// </summary>
	/// <param name="view">スクロールビューを勝手に置いて呼び出す前提@ダイアログ中心値</param>
	public void AddVScrollBar(UIScrollView view)
	{
		// There is one shared bar: it is taken from the built-in scroll view and given to view.
		view.verticalScrollBar = vScrollBar;
		this.scrollView.verticalScrollBar = null;
	}

	/// <summary>
	/// ダイアログウィンドウに スクロールビューを追加
	/// </summary>
	/// <param name="view">スクロールビュー</param>
	/// <param name="scrollStartValue">指定されたスクロールビューのOffset</param>
	public void AttachScrollView(UIScrollView view, float scrollStartValue)
	{
		// The bar is attached before its value is set, so scrollStartValue moves the newly
		// attached view.
		this.scrollView.verticalScrollBar = null;
		view.verticalScrollBar = vScrollBar;
		view.verticalScrollBar.value = scrollStartValue;
	}

	public void CloseWithoutSelect()
	{
		// ボタン演出抜け対応
		if (this == null)
		{
			// Unity's overloaded == makes this null once the object is destroyed, so a late call
			// returns here.
			return;
		}

		// Close only changes the stage, so onCloseWithoutSelect runs while the dialog is still
		// alive.
		Close();
		if (onCloseWithoutSelect != null)
		{
			onCloseWithoutSelect();
		}
	}
	/// <summary>
	/// ダイアログウィンドウを閉じさせる
	/// </summary>
	public void Close()
	{
		// A repeated call just sets CLOSE again.
		dialogNowScene = DialogScene.CLOSE;
		// Update runs only on active objects, so an inactive dialog and its backdrop are
		// reactivated in order to reach Dispose.
		if (gameObject.activeInHierarchy == false)
		{
			SetActive(true);
		}

		// Unless this is the quit dialog, closing also closes the matching loading screen.
		if ((UIManager.GetInstance() != null && this != null &&
			this == UIManager.GetInstance().ApplicationFinishManager.QuitDialog)
						== false)
		{
			UIManager.GetInstance().CloseInSceneLoadingMatching();
		}

		// Shows _collider again while closing; only a later OPEN pass hides it.
		_collider.SetActive(true);
		if (OnCloseStart != null) OnCloseStart();
	}


	/// <summary>
	/// Skips the CLOSE and END frames: OnCloseStart and Dispose run within this call, and the stage
	/// is left unchanged.
	/// </summary>
	public void CloseSoon()
	{
		if ((UIManager.GetInstance() != null && this != null &&
			this == UIManager.GetInstance().ApplicationFinishManager.QuitDialog)
			== false)
		{
			UIManager.GetInstance().CloseInSceneLoadingMatching();
		}

		if (OnCloseStart != null) OnCloseStart();

		Dispose();
	}

	/// <summary>
	/// パラメータ初期化
	/// </summary>
	public void ReOpen(bool isResetBackViewAlpha = false)
	{
		// Reactivates the dialog and backdrop, sets 0.01 alpha and OPEN. The next Update then
		// replays the sound, queued actions and tween.
		SetActive(true);
		gameObject.GetComponent<UIPanel>().alpha = START_ALPHA;
		dialogNowScene = DialogScene.OPEN;
		_collider.SetActive(true);
		if (isResetBackViewAlpha)
		{
			ResetBackViewAlpha();
		}
	}

	/// <summary>
	/// ダイアログウィンドウのタイトル部分 表示/非表示
	/// </summary>
	/// <param name="flag">表示 ON/OFF</param>
	public void TitleOnOff(bool flag)
	{
		TitleObjs.gameObject.SetActive(flag);
	}

	/// <summary>
	/// ダイアログウィンドウの閉じれるボタン部分 表示/非表示
	/// </summary>
	/// <param name="flag">表示 ON/OFF</param>
	public void CloseOnOff(bool flag)
	{
		CloseButton.gameObject.SetActive(flag);
	}

	public void SetButtonLineVisible(bool b)
	{
		buttonLine.gameObject.SetActive(b);
	}

	private void SetTextActive(bool b)
	{
		DetailMsg.gameObject.SetActive(b);
	}

	/// <summary>
	/// ダイアログウィンドウのリミット位置表示/非表示
	/// </summary>
	/// <param name="visible">表示 Off/ON</param>
	public void SetTitleLineVisible(bool visible)
	{
		if (null != titleLine)
		{
			if (titleLine.enabled != visible)
			{
				// Written only when the value differs from the current one.
				titleLine.enabled = visible;
			}
		}
	}

	/// <summary>
	/// ダイアログウィンドウの 表示に使われるスプライトのアトラスを差し替える
	/// </summary>
	/// <param name="atlasname">差し換えたいアトラス名</param>
	/// <param name="spritename">差し換えたいスプライトの名前</param>
	public void SetWindowSprite(string atlasname, string spritename)
	{
		// Finds the atlas by name; a null list or no match leaves the window sprite unchanged.
		List<UIAtlas> atlasList = UIManager.GetInstance().GetAtlasList();
		if (atlasList == null)
		{
			return;
		}

		for (int i = 0; i < atlasList.Count; ++i)
		{
			if (atlasList[i].name == atlasname)
			{
				WindowSprite.atlas = atlasList[i];
				WindowSprite.spriteName = spritename;
				break;
			}
		}
	}

	/// <summary>
	/// ダイアログウィンドウの 表示深度を変更
	/// </summary>
	/// <param name="depth">指定する階層 実際に必要なものは backView と合わせて深度2つ</param>
	public void SetPanelDepth(int depth)
	{
		// For example, depth 5000 gives the scroll panel 5001 and, after 0.1 s, the backdrop 4999.
		GetComponent<UIPanel>().depth = depth;
		scrollView.GetComponent<UIPanel>().depth = depth + 1;
		// Invoke looks the method up by its name, so renaming backViewDepth breaks this call.
		Invoke("backViewDepth", 0.1f); 
	}

	/// <summary>
	/// ダイアログウィンドウの 表示深度を取得
	/// </summary>
	public int GetPanelDepth()
	{
		return GetComponent<UIPanel>().depth;
	}

	private void backViewDepth()
	{
		UIPanel panel = this.GetComponent<UIPanel>();
		if ((panel != null) && (this.backView != null) && (this.backView.GetComponent<UIPanel>() != null))
		{
			this.backView.GetComponent<UIPanel>().depth = panel.depth - 1;
		}
	}

	/// <summary>
	/// Sets the depths at once without the delay, and leaves the scroll panel untouched.
	/// </summary>
	public void SetDepthAndSortingOrder(int depth, int sortingOrder)
	{
		UIPanel panel = GetComponent<UIPanel>();
		UIPanel backPanel = this.backView.GetComponent<UIPanel>();
		panel.depth = depth;
		backPanel.depth = depth - 1;
		panel.sortingOrder = sortingOrder;
		backPanel.sortingOrder = sortingOrder;
	}

	/// <summary>
	/// ダイアログウィンドウのレンダリング順番設定
	/// </summary>
	/// <param name="order">ダイアログウィンドウのレンダリング順番</param>
	public void SetPanelSortingOrder(int order)
	{
		GetComponent<UIPanel>().sortingOrder = order;
		// Reaches the UIPanel on the scroll area's own object, so the scroll content sorts with
		// the dialog.
		scrollRect.GetComponent<UIPanel>().sortingOrder = order;
		this.backView.GetComponent<UIPanel>().sortingOrder = order;
	}

	/// <summary>
	/// 指定したレイヤーにダイアログに置かれている全てのオブジェクトにレイヤーを適用する
	/// </summary>
	/// <param name="layerName">指定されたレイヤー名</param>
	public void SetLayer(string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		UIManager.GetInstance().SetLayerRecursive(transform, layer);
		SetBackViewLayer(layer);

		// Kept so that SetObj applies the same layer to objects added afterwards.
		_layer = layer;
	}

	/// <summary>
	/// ダイアログ自体のレイヤーの変更はできるが、backViewのオブジェクトのレイヤーは個別で
	/// 変更しなくてはならない
	/// </summary>
	/// <param name="layer"></param>
	public void SetBackViewLayer(int layer)
	{
		backView.layer = layer;
	}

	/// <summary>
	/// BackViewにあるポジションを指定する
	/// </summary>
	public void SetBackViewPosition(Vector3 position)
	{
		backView.transform.localPosition = position;
	}

	public void SetScrollViewActive(bool b)
	{
		// The bar object is toggled along with the view; when enabling, the view resets and
		// refreshes its bars.
		scrollView.verticalScrollBar.gameObject.SetActive(b);
		scrollView.enabled = b;
		if (b)
		{
			scrollView.ResetPosition();
			scrollView.UpdateScrollbars(true);
		}
	}

	/// <summary>
	/// GameObjectのActiveの切替をdialog側にある背景にも当てこむ
	/// </summary>
	public void SetActive(bool inActive)
	{
		base.gameObject.SetActive(inActive);
		// The backdrop lives under UIManager, so it has to be toggled along with the dialog.
		backView.SetActive(inActive);
	}

	public void SetDisp(bool disp)
	{
		// Changes alpha rather than the active state, so the dialog keeps updating while hidden,
		// while the backdrop is deactivated.
		SetDialogAlpha(disp);
		backView.SetActive(disp);
	}

	public void SetDialogAlpha(bool inDisp)
	{
		var alpha = inDisp == true ? 1.0f : 0.0f;
		gameObject.GetComponent<UIPanel>().alpha = alpha;
	}

	public void AttachToScrollView(Transform t)
	{
		// Reparents under the scroll view at unit scale and the origin.
		t.parent = scrollView.transform;
		t.localScale = Vector3.one;
		t.localPosition = Vector3.zero;
	}

	public void InactiveBackView()
	{
		backView.SetActive(false);
	}
	public void ResetBackViewAlpha()
	{
		backView.gameObject.GetComponent<UIPanel>().alpha = 1f;
	}
	/// <summary>
	/// 背景部分およびクローズボタンの操作制限をできる
	/// </summary>
	/// <param name="flag"></param>
	public void SetFadeButtonEnabled(bool flag)
	{
		// Switches the close button, the back key flag and the backdrop's UIButton together;
		// without a backdrop only the first two change.
		CloseOnOff(flag);
		IsPossibleToCloseByAndroidBackKey = flag;
		if (backView == null)
		{
			return;
		}

		// とりあえずは背景部分にButtonコンポーネントがあるので一致変える
		UIButton btn = backView.GetComponentInChildren<UIButton>();
		if (btn == null)
		{
			return;
		}

		btn.enabled = flag;
	}

	/// <summary>
	/// 背景部分のButtonコンポーネントを無効にする
	/// </summary>
	public void SetBackViewToNotCloseDialog()
	{
		// とりあえずは背景部分にButtonコンポーネントがあるので無効にする
		UIButton btn = backView.GetComponentInChildren<UIButton>();
		btn.enabled = false;
	}

	/// <summary>
	/// 画像選択ダイアログを作成する
	/// 閉じるボタン有り
	/// </summary>
	public static DialogBase CreateImageSelectionDialog(ImageSelection imageSelection, string titleTextId, DialogBase.Size dialogSize = DialogBase.Size.M)
	{
		// Saves the selection's transform, creates a dialog and sets its size and title. It
		// inserts the selection at its current local position, activates it, applies the dialog
		// layer and opens it. OnClose later restores the transform and hides the selection.
		var selectionObj = imageSelection.gameObject;
		var selectionTrans = imageSelection.transform;

		// Saved before SetObj reparents the object, so OnClose can put it back where it was.
		var backup = new TransformBackup();
		backup.Save(selectionTrans);

		var systemText = Data.SystemText;

		var dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(dialogSize);
		dialog.SetTitleLabel(systemText.Get(titleTextId));
		dialog.SetButtonLayout(ButtonLayout.DecisionBtn);
		dialog.OnClose = () =>
		{
			imageSelection.Close();
			backup.Restore(selectionTrans);
			selectionObj.SetActive(false);
		};
		dialog.SetObj(selectionObj, selectionTrans.localPosition);
		selectionObj.SetActive(true);

		// Runs after SetObj so the inserted selection takes the dialog's layer too.
		UIManager.GetInstance().SetLayerRecursive(dialog.transform, dialog.gameObject.layer);

		imageSelection.Open();

		return dialog;
	}

	/// <summary>
	/// 画像選択ダイアログ（フィルタリングあり）を作成する
	/// 閉じるボタン有り
	/// </summary>
	public static DialogBase CreateFilteringImageSelectionDialog(
								FilteringImageSelection selection,
								string titleTextId,
								DialogBase.Size dialogSize = DialogBase.Size.XL,
								bool isShowAll = false,
								bool notDisplay = false)
	{
		var backup = new TransformBackup();
		// Same sequence as the plain image selection, but OnClose does not call Close on the
		// selection, and Open gets the two display flags.
		backup.Save(selection.transform);

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(Size.XL);
		dialog.SetTitleLabel(Data.SystemText.Get(titleTextId));
		dialog.SetButtonLayout(ButtonLayout.DecisionBtn);
		dialog.OnClose = () =>
		{
			backup.Restore(selection.transform);
			selection.gameObject.SetActive(false);
		};
		dialog.SetObj(selection.gameObject, selection.transform.localPosition);
		selection.gameObject.SetActive(true);

		UIManager.GetInstance().SetLayerRecursive(dialog.transform, dialog.gameObject.layer);

		selection.Open(isShowAll, notDisplay);
		return dialog;
	}

	/// <summary>
	/// 画像選択ダイアログ（NT花飾りフィルタリングあり）を作成する
	/// 閉じるボタン有り
	/// </summary>
	public static DialogBase CreateFilteringNtHonourSelectionDialog(FilteringNtHonourSelection selection, string titleTextId, DialogBase.Size dialogSize = DialogBase.Size.XL)
	{
		var backup = new TransformBackup();
		backup.Save(selection.transform);

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(dialogSize);
		dialog.SetTitleLabel(Data.SystemText.Get(titleTextId));
		dialog.SetButtonLayout(ButtonLayout.DecisionBtn);
		dialog.OnClose = () =>
		{
			backup.Restore(selection.transform);
			selection.gameObject.SetActive(false);
		};
		dialog.SetObj(selection.gameObject, selection.transform.localPosition);
		selection.gameObject.SetActive(true);

		UIManager.GetInstance().SetLayerRecursive(dialog.transform, dialog.gameObject.layer);

		selection.Open();
		return dialog;
	}

	public void FadeOut()
	{
		FadeUtility.FadeOutGameObject(gameObject);
		// The backdrop fades separately because it is not a child of the dialog.
		FadeUtility.FadeOutGameObject(backView.gameObject);
	}
	/// <summary>
	/// カーソル移動用選択ボタンセット
	/// </summary>
	public void KeyboardSelectButton(KeyboardDialogSelect select, bool enable)
	{
		switch (select)
		{
			case KeyboardDialogSelect.Button1:
				_button1Select.SetActive(enable);
				break;
			case KeyboardDialogSelect.Button2:
				_button2Select.SetActive(enable);
				break;
			case KeyboardDialogSelect.Button3:
				_button3Select.SetActive(enable);
				break;
			case KeyboardDialogSelect.Button4:
				_button4Select.SetActive(enable);
				break;
			case KeyboardDialogSelect.CloseButton:
				_closeButtonSelect.SetActive(enable);
				break;
		}
	}

	/// <summary>
	/// 有効範囲を取得する
	/// </summary>
	/// <returns></returns>
	public Vector4 GetWebViewDisplayRect()
	{
		Vector4 vec = new Vector4();
		vec.x = 0f;
		vec.y = 40f;
		vec.z = 1100f;
		vec.w = 510f;
		return vec;
	}

	public void AutoClose(float second)
	{
		if (_autoCloseCoroutine != null)
		{
			return;
		}

		_autoCloseCoroutine = StartCoroutine(AutoCloseCoroutine(second));
	}

	private IEnumerator AutoCloseCoroutine(float second)
	{
		yield return new WaitForSeconds(second);

		// Closes only if the dialog is still waiting. For example, AutoClose(3) closes it 3 s
		// later unless a button has already closed it.
		if (dialogNowScene == DialogScene.WAIT)
		{
			this.Close();
		}
	}

	public void SetOnClickUrl()
	{
		// Each call adds another OpenURLOnClick to the window sprite, using DetailMsg as its
		// label.
		WindowSprite.gameObject.AddComponent<OpenURLOnClick>().ClickedUrlLabel = DetailMsg;
	}

	public void SetDialogNoClose()
	{
		this.SetBackViewToNotCloseDialog();

		// Disables only the component; the close button stays visible.
		CloseButton.enabled = false;
		IsPossibleToCloseByAndroidBackKey = false;
	}

	public void SetTextAlignment(NGUIText.Alignment align)
	{
		this.SetTextLabelAlignment(align);
	}

	private void SetTextLabelAlignment(NGUIText.Alignment align)
	{
		this.DetailMsg.alignment = align;
	}

	private void Display_4_Buttons(ButtonSprite sprite_btn1, string text_btn1, Se.TYPE se_btn1, System.Action onClick_btn1, System.Action onDestroy_btn1, ButtonSprite sprite_btn2, string text_btn2, Se.TYPE se_btn2, System.Action onClick_btn2, System.Action onDestroy_btn2, ButtonSprite sprite_btn3, string text_btn3, Se.TYPE se_btn3, System.Action onClick_btn3, System.Action onDestroy_btn3, ButtonSprite sprite_btn4, string text_btn4, Se.TYPE se_btn4, System.Action onClick_btn4, System.Action onDestroy_btn4)
	{
		ButtonBase.SetActive(true);
		button1.gameObject.SetActive(true);
		button2.gameObject.SetActive(true);
		button3.gameObject.SetActive(true);
		button4.gameObject.SetActive(true);

		// ボタン1と2と3のアンカーの変更
		UISprite btn4_1 = button1.GetComponent<UISprite>();
		// Button1 and button4 share the centre span -128 to 128, and buttons 2 and 3 take the side
		// spans of the 3-button layout.
		btn4_1.leftAnchor.absolute = ONE_BUTTON_1BUTTON_LEFT_ANCHOR;
		btn4_1.rightAnchor.absolute = ONE_BUTTON_1BUTTON_RIGHT_ANCHOR;
		UISprite btn4_2 = button2.GetComponent<UISprite>();
		btn4_2.leftAnchor.absolute = THREE_BUTTON_2BUTTON_LEFT_ANCHOR;
		btn4_2.rightAnchor.absolute = THREE_BUTTON_2BUTTON_RIGHT_ANCHOR;
		UISprite btn4_3 = button3.GetComponent<UISprite>();
		btn4_3.leftAnchor.absolute = THREE_BUTTON_3BUTTON_LEFT_ANCHOR;
		btn4_3.rightAnchor.absolute = THREE_BUTTON_3BUTTON_RIGHT_ANCHOR;

		UISprite btn4_4 = button4.GetComponent<UISprite>();
		btn4_4.leftAnchor.absolute = THREE_BUTTON_1BUTTON_LEFT_ANCHOR;
		btn4_4.rightAnchor.absolute = THREE_BUTTON_1BUTTON_RIGHT_ANCHOR;
		// Button4 alone also gets top 10 and bottom -36 anchors. The delegate call below passes
		// null for close, so OnClose is kept.
		btn4_4.topAnchor.absolute = 10;
		btn4_4.bottomAnchor.absolute = -36;
		// ボタンを覆い被す
		SetButtonSprite(sprite_btn1, sprite_btn2, sprite_btn3, sprite_btn4);
		// ボタンの文字列の登録
		SetButtonText(text_btn1, text_btn2, text_btn3, text_btn4);

		//	ボタンを押したら鳴るSEの指定
		SetButtonSe(se_btn1, se_btn2, se_btn3, se_btn4);


		// ボタンが押されたら呼ばれるdelegate
		SetButtonDelegate(onClick_btn1, onClick_btn2, onClick_btn3, null, onClick_btn4);


		SetButtonDestroyDelegate(onDestroy_btn1, onDestroy_btn2, onDestroy_btn3, onDestroy_btn4);
	}
	private void Display_4_Buttons(Button btn1, Button btn2, Button btn3, Button btn4)
	{
		this.Display_4_Buttons(
						btn1.Sprite, btn1.Text, btn1.SE, btn1.OnClick, btn1.OnDestroy,
						btn2.Sprite, btn2.Text, btn2.SE, btn2.OnClick, btn2.OnDestroy,
						btn3.Sprite, btn3.Text, btn3.SE, btn3.OnClick, btn3.OnDestroy,
						btn4.Sprite, btn4.Text, btn4.SE, btn4.OnClick, btn4.OnDestroy);
	}

	public void ShowBackWebButton(bool isShow)
	{
		this._backWebButton.SetActive(isShow);
	}

	public void EnableBackWeb(bool isEnable)
	{
		UIButton button = this._backWebButton.GetComponent<UIButton>();
		button.enabled = isEnable;

		if (isEnable)
		{
			// The true argument applies the state at once instead of tweening to it.
			button.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			button.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	public void SetBackAction(System.Action backAction)
	{
		// Assigns rather than adds, so only the action from the latest call runs on click.
		UIEventListener.Get(this._backWebButton).onClick = delegate(GameObject go)
		{
			backAction.Call();
		};
	}
}
