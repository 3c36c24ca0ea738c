/*
 * Shared static access point for video recording and publishing. Other code uses it to switch the
 * record and publish modes, to persist the option bits in a single PlayerPrefs integer, to hide
 * user names and IDs while either mode is on, and to forward recording and camera events to the
 * HUD. Every static member goes through the singleton instance, so a scene must contain that
 * instance before any of them is called. Update runs a recording auto-stop countdown each frame.
 * When the countdown ends, it closes the setting menu, shows the stop dialog with the timeout
 * wording, stops recording and resets itself.
 */
using UnityEngine;


using Wizard;

public partial class VideoHostingUtil : SingletonMonoBehaviour<VideoHostingUtil>{
	/// <summary>
    /// 顔カメラウィンドウ初期化サイズ
    /// </summary>
    public const int FACECAMERAWINDOW_WIDTH_DEFAULT  = 72;
    public const int FACECAMERAWINDOW_HEIGHT_DEFAULT = 72;
    /// <summary>
    /// 顔カメラウィンドウ最大・最小
    /// </summary>
    public const float FACECAMERAWINDOW_WIDTH_MIN  = 72f;
	/// <summary>
	/// These bounds are in the same units as the 72 defaults, so a window can be resized from 72 up
	/// to 400 on each axis.
	/// </summary>
	public const float FACECAMERAWINDOW_WIDTH_MAX  = 400;
	public const float FACECAMERAWINDOW_HEIGHT_MIN = 72;
	public const float FACECAMERAWINDOW_HEIGHT_MAX = 400;

	/// <summary>
	/// タグビデオデータ容量。
	/// 編集できるモードと編集できないモードで通常は変わるんだけれど、もうそれ設けるのしんどいので一緒にしちゃう
	/// </summary>
	private const int TAGRECORDING_EDITABLE_CAPACITY   = 2;
	private const int TAGRECORDING_UNEDITABLE_CAPACITY = 2;
	private const int TAGPUBLISHING_UNEDITABLE_CAPACITY = 3;

	/// <summary>
	/// ダイアログオーバーレイ深度
	/// </summary>
	public const int VIDEOHOSTING_DIALOG_OVERLAY_DEPTH          = 5000;
	public const int VIDEOHOSTING_DIALOG_OVERLAY_DEPTH_AUTOSTOP = 5010;

	/// <summary>
	/// ニコニコ通知ダイアログ
	/// </summary>
	private const int NICONICODIALOG_BUTTON_NICONICO  = 0;
	private const int NICONICODIALOG_BUTTON_NICONAMA  = 1;
	private const int NICONICODIALOG_BUTTON_AGREE     = 2;

	private const int NICONICODIALOG_LABEL_NICONICO   = 0;
	private const int NICONICODIALOG_LABEL_NICONAMA   = 1;
	private const int NICONICODIALOG_LABEL_AGREE      = 2;
	private const int NICONICODIALOG_LABEL_DIALOGBODY = 3;

	private const int NICONICODIALOG_TOGGLE_AGREE = 0;

	public const int VIDEOHOSTING_OPTION_DEFAULT = 1;

	private const int ERROR_DIALOG_DEPTH_OFFSET = 5;

	private const int ERROR_DIALOG_MAX = 100;

	private const float DELAY_UPLOAD_SEC = 0.3f;
	private const float DELAY_UPLOAD_RETURN_MUTE_SEC = 1.0f;
	/// <summary>
	/// 自動停止までのバッファ所要時間。残り10秒で警告的なメッセージを出したい
	/// </summary>
	private const float RECORD_AUTOSTOP_SEC_BUFFER = 10f;
	/// <summary>
	/// 1510 seconds is 25 minutes plus the 10-second buffer above.
	/// </summary>
	private const float RECORD_AUTOSTOP_SEC = 1510f;

	private enum RecordingAutoStopStatus {
		Null,
		Active,
		Pause,
	}

	public enum HUDScene {
		Title = 0,		///< タイトル
		Home,			///< ホーム、メニュー関連
		Battle,			///< バトル
		BattleResult,	///< バトル結果、レア演出とか
		RoomMatchRobby,	///< マルチロビー
		Default = Home,
	}
	/// <summary>
	/// Each value is a bit index into the integer stored under VIDEOHOSTING_FLAGS. Max is 12, so
	/// the flags use bits 0 to 11.
	/// </summary>
	public enum Option {
		EnemyNameDisplay = 0,
		RecordPauseInMenu,
		UseRecordingFaceCamera,
		UseRecordingMicrophone,
		UsePublishingFaceCamera,
		UsePublishingMicrophone,
		NicoNicoNotificationAgreement,
		AutoPauseRecording,
		AutoPausePublishing,
		AutoStopRecording,

		IsPublishing,	// 動画の公開中。顔カメラの調整を行わない。
		IsRecording,	// 動画の撮影中。顔カメラの調整を行わない。

		Max,
	}

	//------------------------------------------------

	private bool _isRecordModeEnable;
	private bool _isPublishModeEnable;

	[SerializeField]
	private GameObject _niconicoNotifcation;

	private double _autoStopTimer;
	/// <summary>
	/// The timer counts down only while this is Active. Pause keeps _autoStopTimer unchanged, so a
	/// resume continues from the time that was left.
	/// </summary>
	private RecordingAutoStopStatus _autoStopStatus;
	/// <summary>
	/// Starts at Home, the same value as HUDScene.Default. SetHUDScene replaces it only when a HUD
	/// exists.
	/// </summary>
	private HUDScene _HUDScene = HUDScene.Home;

	//------------------------------------------------Window

	public static int GetFaceCameraWindowXDefault()
	{
		// If the manager, its camera or the HUD is missing, this falls back to 0. Together with
		// the Y fallback of Screen.height, that gives the top-left corner, because Unity screen
		// coordinates start at the bottom left.
		UIManager uiMgr = UIManager.GetInstance();
		if(null == uiMgr) {
			return 0;
		}

		if((null == uiMgr.getCamera()) || (null == uiMgr.GetVideoHostingHUD())) {
			return 0;
		}
		// Converts the HUD locator's world position into screen pixels through the UI camera and
		// truncates the x value to an int.
		return (int)uiMgr.getCamera().WorldToScreenPoint(uiMgr.GetVideoHostingHUD().GetFaceCameraWindowLocator().position).x;
	}

	public static int GetFaceCameraWindowYDefault()
	{
		UIManager uiMgr = UIManager.GetInstance();
		if(null == uiMgr) {
			return Screen.height;
		}

		if((null == uiMgr.getCamera()) || (null == uiMgr.GetVideoHostingHUD())) {
			return Screen.height;
		}
		return (int)uiMgr.getCamera().WorldToScreenPoint(uiMgr.GetVideoHostingHUD().GetFaceCameraWindowLocator().position).y;
	}

	//------------------------------------------------各モード

	void Update()
	{
		// Each frame gets at most one countdown step. The step returns at once unless the timer is
		// Active.
		_UpdateRecordingAutoStopTimer();
	}

	public static bool GetRecordModeEnable()
	{
		// Reads the singleton instance without a null check, so the instance must already exist.
		return instance._isRecordModeEnable;
	}

	public static void SetRecordModeEnable(bool isEnable)
	{
		instance._isRecordModeEnable = isEnable;
	}

	public static bool GetPublishModeEnable()
	{
		return instance._isPublishModeEnable;
	}

	public static void SetPublishModeEnable(bool isEnable)
	{
		instance._isPublishModeEnable = isEnable;
	}

	//------------------------------------------------オプション

	public static bool GetOptionFlagFromPlayerPrefs(Option option)
	{
		// The range check guards against out-of-range values cast to Option, which would otherwise
		// shift outside the meaningful bits. Such values read as false.
		if(option < 0 || Option.Max <= option) {
			return false;
		}

		int flags = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.VIDEOHOSTING_FLAGS);
		// For example, AutoPauseRecording is 7, so the mask is 1 << 7 = 128. The flag is on when
		// bit 128 is set in the stored integer.
		return 0 != (flags & (1 << (int)option));
	}

	public static void SetOptionFlagFromPlayerPrefs(Option option, bool enable)
	{
		if(option < 0 || Option.Max <= option) {
			return;
		}

		// This is read-modify-write: the method loads the whole integer, changes one bit and
		// writes it back, so all other option bits keep their values.
		int flags = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.VIDEOHOSTING_FLAGS);

		if(enable) {
			flags = flags |  (1 << (int)option);
		}else {
			flags = flags & ~(1 << (int)option);
		}

		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.VIDEOHOSTING_FLAGS, flags);
	}

	//------------------------------------------------バージョン

	public static string GetVideoHostingVersion()
	{
		return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.VIDEOHOSTING_VERSION);
	}

	public static void SetVideoHostingVersion(string version)
	{
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.VIDEOHOSTING_VERSION, version);
	}

	//----------------------------------------------------オートストップタイマー

	private void _UpdateRecordingAutoStopTimer()
	{
		if(RecordingAutoStopStatus.Active != _autoStopStatus) {
			return;
		}

		// Time.deltaTime is subtracted once per frame, so the timer measures scaled game time.
		_autoStopTimer -= Time.deltaTime;

		if(_autoStopTimer < 0) {
			VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
			if(null != obj) {
				obj.CloseSettingMenuDialog();
			}

			// ここで自動停止
			bool useUploadButton = CheckHUDSceneUploadEnable(GetHUDScene());
			CreateDialogStopRecording(useUploadButton, true);
			VideoHostingManager.instance.StopRecording();

			// Resetting to Null makes the timeout fire once; later frames return early.
			_StopRecordingAutoStopTimer();
		}
	}

	private void _StartRecordingAutoStopTimer(float sec)
	{
		// A restart first clears any running or paused countdown, then sets the new duration.
		_StopRecordingAutoStopTimer();
		_autoStopStatus = RecordingAutoStopStatus.Active;
		_autoStopTimer = sec;
	}

	private void _StopRecordingAutoStopTimer()
	{
		_autoStopStatus = RecordingAutoStopStatus.Null;
		_autoStopTimer = 0;
	}

	private void _PauseRecordingAutoStopTimer()
	{
		// Pause takes effect only from Active, so pausing a stopped timer does not make it
		// resumable.
		if (RecordingAutoStopStatus.Active == _autoStopStatus) {
			_autoStopStatus = RecordingAutoStopStatus.Pause;
		}
	}

	private void _ResumeRecordingAutoStopTimer()
	{
		if (RecordingAutoStopStatus.Pause == _autoStopStatus) {
			_autoStopStatus = RecordingAutoStopStatus.Active;
		}
	}

	//----------------------------------------------------username,id hidden

    public static string GetUserNameHidden(string userName)
	{
		// The name is replaced only while record or publish mode is on and the EnemyNameDisplay
		// option bit is clear. Otherwise the input is returned unchanged.
		if (GetRecordModeEnable() || GetPublishModeEnable()) {
			if (!GetOptionFlagFromPlayerPrefs(Option.EnemyNameDisplay)) {
				userName = Data.SystemText.Get("VideoHosting_0046");	// 非表示時変換名称
			}
		}
		return userName;
    }

	public static string GetUserIDHidden(string userID)
	{
		// Unlike the name, the ID is replaced whenever either mode is on, whatever the option bits
		// say.
		if (GetRecordModeEnable() || GetPublishModeEnable()) {
			userID = Data.SystemText.Get("VideoHosting_0081");	// フレンドID非公開説明
		}
		return userID;
	}

	//----------------------------------------------------ビデオホスティングマネージャから返ってきた時の実働で呼び出されたい

	/// <summary>
	/// 録画スタート。録画開始後に呼ばれる
	/// </summary>
	public static void OnStartRecording()
	{
		VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
		if(null != obj){
			obj.OnStartRecording();
		}
		// The IsRecording bit is persisted so that code reading the option flags, such as face
		// camera adjustment, can see that recording is in progress.
		SetOptionFlagFromPlayerPrefs(Option.IsRecording, true);
	}

	public static void OnFinishRecording()
	{
		VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
		if(null != obj){
			obj.OnFinishRecording();
		}
		// Finishing clears both the saved auto-pause marker and the recording bit, so a later
		// AutoResumeRecording does nothing.
		SetOptionFlagFromPlayerPrefs(Option.AutoPauseRecording, false);
		SetOptionFlagFromPlayerPrefs(Option.IsRecording, false);
	}

	public static void OnPauseRecording()
	{
		VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
		if(null != obj){
			obj.OnPauseRecording();
		}
	}

	public static void OnResumeRecording()
	{
		//自動再開されたのを知らせる
		VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
		if(null != obj){
			obj.OnResumeRecording();
		}
	}

	public static void OnStartUploadRecording()
	{
	}

	public static void OnFinishUploadRecording(string strVideoId, string strUrl)
	{
	}

	public static void OnCameraStartedSession()
	{
		// This enables or disables face camera adjustment on the HUD from the current publish mode
		// and face camera setting.
		FaceCameraAdjustSwitch();
	}

	public static void OnCameraStoppedSession()
	{
		VideoHostingHUD obj = UIManager.GetInstance().GetVideoHostingHUD();
		if(null != obj){
			(obj).EndFaceCameraAdjust();
			(obj).SetFaceCameraAdjustSwitchEnable(false);
		}
	}

	public static void OnSoftwareReset()
	{
		// Publishing is paused and recording is stopped, and both calls save their option bits.
		// After that, the face camera and microphone are turned off for both recording and
		// publishing.
		AutoPausePublishing(true);
		AutoStopRecording(true);
		VideoHostingManager.instance.SetRecordingFaceCameraMicrophoneStatus(false, false);
		VideoHostingManager.instance.SetPublishingFaceCameraMicrophoneStatus(false, false);
	}
}
