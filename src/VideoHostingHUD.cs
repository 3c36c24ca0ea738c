/*
 * Drives the overlay for recording or publishing video: a blinking status popup, a play button, a
 * settings button and a face camera preview. Init sets the mode, and every status change goes
 * through _SetStatus, which rebuilds the popup and the buttons from the current mode and status.
 * Status arrives through the public On... notification methods, or through the system state that
 * is read on the next Update after SetReqInitFromSystem(true). A play tap shows a loading
 * indicator and, after a short delay, starts recording or publishing; the status itself changes
 * only when a notification arrives. Awake resolves the layers, and Start wires the button
 * handlers.
 */
using UnityEngine;
using Wizard;
using Wizard.Dialog.Setting;

/// <summary>
/// 動画配信用上位UIクラス
/// </summary>
public class VideoHostingHUD : MonoBehaviour {
    /// <summary>
    /// HUDの種類
    /// </summary>
    public enum HUDMode {
        /// <summary>
        /// Null hides the popup and both buttons, and Update skips the blink.
        /// </summary>
        Null = 0,
        Recording,
        Publishing,
    }
    /// <summary>
    /// HUDの表示状態
    /// </summary>
    public enum HUDStatus {
        /// <summary>
        /// Idle shows only the play button. Playing shows the blinking popup and the settings
        /// button. Pause shows the settings button with the popup hidden.
        /// </summary>
        Idle = 0,
        Playing,
        Pause,
    }

    /// <summary>
    /// 操作ボタンのレイヤー(デフォルト)
    /// </summary>
    public static int CONTROLBUTTON_LAYER_DEFAULT;
    /// <summary>
    /// 操作ボタンのレイヤー(バトル)
    /// </summary>
    public static int CONTROLBUTTON_LAYER_BATTLE;

    /// <summary>
    /// 待機時間: 撮影予約ボタン->撮影開始
    /// </summary>
    private const float DELAY_PLAY_SEC = 0.3f;

    /// <summary>
    /// 効果テキストウィンドウの透明度: 最低値
    /// </summary>
    private const float STATUSPOPUP_ALPHA_MIN = 0.0f;
    /// <summary>
    /// 効果テキストウィンドウの透明度: 最大値
    /// </summary>
    private const float STATUSPOPUP_ALPHA_MAX = 1.0f;
    /// <summary>
    /// 効果テキストウィンドウの透明度: 変化スピード
    /// </summary>
    private const float STATUSPOPUP_ALPHA_SPEED = 1.0f;
    /// <summary>
    /// 効果テキストの位置: 等場面配信
    /// </summary>
    private static readonly Vector3 STATUSPOPUP_LABEL_POS_PUBLISHING = new Vector3(9.6f, -24.0f, 0.0f);
    /// <summary>
    /// 効果テキストの位置: バトル録画
    /// </summary>
    private static readonly Vector3 STATUSPOPUP_LABEL_POS_RECORDING = new Vector3(29.6f, -24.0f, 0.0f);
    /// <summary>
    /// 操作ボタンの外観: 設定ボタン(*配信, Off)
    /// </summary>
    private static readonly string SETTING_BUTTON_SPRITENAME_PUB_OFF = "icon_nico_off";
    /// <summary>
    /// 操作ボタンの外観: 設定ボタン(*配信, On)
    /// </summary>
    private static readonly string SETTING_BUTTON_SPRITENAME_PUB_ON = "icon_nico_on";
    /// <summary>
    /// 操作ボタンの外観: 設定ボタン(*録画, Off)
    /// </summary>
    private static readonly string SETTING_BUTTON_SPRITENAME_REC_OFF = "icon_rec_option_off";
    /// <summary>
    /// 操作ボタンの外観: 設定ボタン(*録画, On)
    /// </summary>
    private static readonly string SETTING_BUTTON_SPRITENAME_REC_ON = "icon_rec_option_on";

    #region Inspector Parameter
    /// <summary>
    /// 状態表示用ウィンドウ
    /// </summary>
    [SerializeField]
    private UIPanel _statusPopupPanel;
    /// <summary>
    /// 状態表示用ラベル
    /// </summary>
    [SerializeField]
    private UILabel _statusPopupLabel;
    /// <summary>
    /// 状態表示用ラベル(*録画REC)
    /// </summary>
    [SerializeField]
    private UISprite _statusPopupRecSprite;

    /// <summary>
    /// 状態表示の現在の透明度を保持する
    /// </summary>
    private float _statusPopupAlpha;
    /// <summary>
    /// 状態表示の現在の透明度の変化方向を保持する
    /// </summary>
    private bool _statusPopupAlphaDown;

    /// <summary>
    /// 操作ボタングループ
    /// </summary>
    [SerializeField]
    private GameObject _controlButtonRoot;
    /// <summary>
    /// 操作ボタン(再生ボタン)
    /// </summary>
    [SerializeField]
    private UIButton _playButton;
    /// <summary>
    /// 操作ボタン(再生ボタン)ラベル
    /// </summary>
    [SerializeField]
    private UILabel _playButtonLabel;
    /// <summary>
    /// 操作ボタン(配信設定ボタン)
    /// </summary>
    [SerializeField]
    private UIButton _settingButton;
    /// <summary>
    /// 操作ボタン(配信設定ボタン)スプライト
    /// </summary>
    [SerializeField]
    private UISprite _settingButtonSprite;
    #endregion

    /// <summary>
    /// UIの動作モード
    /// </summary>
    private HUDMode _mode;
    /// <summary>
    /// UIの動作ステータス
    /// </summary>
    private HUDStatus _status;
    /// <summary>
    /// 遅延コルーチン用の処理参照
    /// </summary>
    private Coroutine _coroutine = null;
    /// <summary>
    /// ゲーム画面設定ダイアログの参照
    /// </summary>
    private DialogBase _menuDialog = null;
    /// <summary>
    /// 顔カメラプレビュー
    /// </summary>
    [SerializeField]
    private VideoHostingHUDFaceCamera _faceCamera;
    /// <summary>
    /// 初期化 true:済み
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// システム起動時の状態の要求 true:要求中
    /// </summary>
    private bool _isReqInitFromSystem;

    /// <summary>
    /// Native初期化だが、基本的にAwake
    /// </summary>
    private void Awake() {
        // These static layers are shared by every instance and are reassigned by each Awake. Unity
        // returns -1 for a layer name that does not exist.
        CONTROLBUTTON_LAYER_DEFAULT = LayerMask.NameToLayer("Loading");
        CONTROLBUTTON_LAYER_BATTLE = LayerMask.NameToLayer("FrontUI");
        SetControlButtonLayer(CONTROLBUTTON_LAYER_DEFAULT);
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Start() {
        // Clearing first means these handlers replace any delegates assigned before Start.
        _playButton.onClick.Clear();
        _playButton.onClick.Add(new EventDelegate(OnClickButtonPlay));
        _settingButton.onClick.Clear();
        _settingButton.onClick.Add(new EventDelegate(OnClickButtonSetting));

        // Both callbacks are empty in this class.
        _faceCamera.SetCallBackOnAdjustStart(OnStartAdjustFaceCameraWindow);
        _faceCamera.SetCallBackOnAdjustEnd(OnEndAdjustFaceCameraWindow);
        SetFaceCameraAdjustSwitchEnable(false);

        // GetInitialized also requires the face camera's own initialized flag.
        _isInitialized = true;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void OnDestroy() {
    }

    /// <summary>
    /// 毎フレームの更新処理
    /// </summary>
    private void Update() {
        // The alpha keeps updating while the panel is inactive, for example during Pause.
        if (HUDMode.Null != _mode) {
            UpdatePopup();
        }

        // The request is handled here rather than in the setter, so the system state is read on
        // the next frame and the flag is cleared afterwards.
        if (_isReqInitFromSystem) {
            _InitStatusFromSystem();
            _isReqInitFromSystem = false;
        }
    }

    /// <summary>
    /// 初期化が終わっているか調べる
    /// </summary>
    /// <returns>true:初期化済み</returns>
    public bool GetInitialized() {
        return _isInitialized && _faceCamera.GetInitialized();
    }

    /// <summary>
    /// システム起動時の状態の要求を設定する
    /// </summary>
    /// <param name="isReq">true:要求中</param>
    public void SetReqInitFromSystem(bool isReq) {
        _isReqInitFromSystem = isReq;
    }

    /// <summary>
    /// システム起動時の状態を取得してステータスに反映させる
    /// </summary>
    private void _InitStatusFromSystem() {
        HUDStatus status = HUDStatus.Idle;
        // Publishing is checked first, so it decides the status if both report active. If neither
        // is active, the status is Idle.
        if (VideoHostingManager.instance.IsPublising()) {
            if (VideoHostingManager.instance.IsPublishingPause()) {
                status = HUDStatus.Pause;
            } else {
                status = HUDStatus.Playing;
            }
        } else if (VideoHostingManager.instance.IsRecording()) {
            if (VideoHostingManager.instance.IsRecordingPause()) {
                status = HUDStatus.Pause;
            } else {
                status = HUDStatus.Playing;
            }
        }
        _SetStatus(status);


        // The face camera switch is called whichever status was found.
        VideoHostingUtil.FaceCameraAdjustSwitch();
    }

    #region Function
    /// <summary>
    /// UIの動作を指定して初期化する
    /// </summary>
    /// <param name="mode">UIの動作モード</param>
    public void Init(HUDMode mode) {
        // Init keeps the current _status, which is Idle until a status has been set, and rebuilds
        // the UI for the new mode.
        _mode = mode;
        ChangeControlPopupStatus(_mode, _status);
        ChangeControlButtonStatus(_mode, _status);

        _faceCamera.Init();
        _faceCamera.ResetFaceCameraWindow();
    }

    /// <summary>
    /// UIのステータスを指定して、使用を制御する
    /// </summary>
    /// <param name="status">UIのステータス</param>
    private void _SetStatus(HUDStatus status) {
        // Each call resets the popup alpha to 0, so the blink restarts even when the status is the
        // same.
        _status = status;
        ChangeControlPopupStatus(_mode, _status);
        ChangeControlButtonStatus(_mode, _status);
    }

    /// <summary>
    /// 設定画面ダイアログ表示判定
    /// </summary>
    /// <returns>true:開いている, false:開いていない</returns>
    public bool IsSettingMenuDialogOpen() {
        // Only the recording menu is stored here, so this is false while a publishing menu from
        // VideoHostingManager is shown.
        return null != _menuDialog;
    }

    /// <summary>
    /// 設定画面ダイアログを閉じる
    /// </summary>
    public void CloseSettingMenuDialog() {
        if (null != _menuDialog) {
            // The reference is not cleared here; it is cleared only by OnCloseRecordingMenu, which
            // is hooked to the dialog's OnClose.
            _menuDialog.Close();
        }
    }

    /// <summary>
    /// 状態表示UIの状態を変化させる
    /// </summary>
    /// <param name="mode">UIの動作モード</param>
    /// <param name="status">UIのステータス</param>
    private void ChangeControlPopupStatus(HUDMode mode, HUDStatus status) {
        // The popup is visible only while Playing.
        bool isShow = (HUDStatus.Playing == status);
        switch (mode) {
            case HUDMode.Null: {
                _statusPopupPanel.gameObject.SetActive(false);
                break;
            }
            case HUDMode.Recording: {
                // In recording mode the REC sprite is shown and the label sits 20 units further
                // right than in publishing mode.
                _statusPopupLabel.transform.localPosition = STATUSPOPUP_LABEL_POS_RECORDING;
                _statusPopupLabel.text = SystemText.Get("VideoHosting_0028");
                // The alpha and direction are reset so the blink starts fully transparent and
                // fades in.
                _statusPopupPanel.alpha = STATUSPOPUP_ALPHA_MIN;
                _statusPopupAlpha = STATUSPOPUP_ALPHA_MIN;
                _statusPopupAlphaDown = false;
                _statusPopupRecSprite.gameObject.SetActive(true);
                _statusPopupPanel.gameObject.SetActive(isShow);
                break;
            }
            case HUDMode.Publishing: {
                _statusPopupLabel.transform.localPosition = STATUSPOPUP_LABEL_POS_PUBLISHING;
                _statusPopupLabel.text = SystemText.Get("VideoHosting_0029");
                _statusPopupPanel.alpha = STATUSPOPUP_ALPHA_MIN;
                _statusPopupAlpha = STATUSPOPUP_ALPHA_MIN;
                _statusPopupAlphaDown = false;
                _statusPopupRecSprite.gameObject.SetActive(false);
                _statusPopupPanel.gameObject.SetActive(isShow);
                break;
            }
        }
    }

    /// <summary>
    /// 操作UIの表示を変化させる
    /// </summary>
    /// <param name="mode">UIの動作モード</param>
    /// <param name="status">UIのステータス</param>
    private void ChangeControlButtonStatus(HUDMode mode, HUDStatus status) {
        // The ternary applies to the whole && expression. isPush is true only for a non-Null mode
        // with Idle status. isSetting is true for a non-Null mode with Playing or Pause status, so
        // Recording with Pause hides play and shows settings.
        bool isPush = (HUDMode.Null != mode) &&
                      (HUDStatus.Idle == status) ? true : false;
        bool isSetting = (HUDMode.Null != mode) &&
                         (false == isPush) ? true : false;

        // プレイボタン
        _playButton.gameObject.SetActive(isPush);
        // The button is greyed when its enabled flag is off (see SetPushEnablePlay), even while
        // hidden.
        UIManager.SetObjectToGrey(_playButton.gameObject, !_playButton.enabled, true);
        _playButtonLabel.text = SystemText.Get("VideoHosting_0022");
        // 設定ボタン
        if (HUDMode.Publishing == mode) {
            // Only Publishing uses the publishing sprites; Recording and Null both use the
            // recording ones. The pressed state shows the On variant.
            _settingButtonSprite.spriteName = SETTING_BUTTON_SPRITENAME_PUB_OFF;
            _settingButton.normalSprite = SETTING_BUTTON_SPRITENAME_PUB_OFF;
            _settingButton.disabledSprite = SETTING_BUTTON_SPRITENAME_PUB_OFF;
            _settingButton.pressedSprite = SETTING_BUTTON_SPRITENAME_PUB_ON;
        } else {
            _settingButtonSprite.spriteName = SETTING_BUTTON_SPRITENAME_REC_OFF;
            _settingButton.normalSprite = SETTING_BUTTON_SPRITENAME_REC_OFF;
            _settingButton.disabledSprite = SETTING_BUTTON_SPRITENAME_REC_OFF;
            _settingButton.pressedSprite = SETTING_BUTTON_SPRITENAME_REC_ON;
        }
        _settingButton.gameObject.SetActive(isSetting);
        UIManager.SetObjectToGrey(_settingButton.gameObject, !_settingButton.enabled, true);
    }

    /// <summary>
    /// 操作ボタンの表示レイヤーを変更する
    /// </summary>
    /// <param name="layer">新しいレイヤー</param>
    public void SetControlButtonLayer(int layer) {
        MotionUtils.SetLayerAll(_controlButtonRoot, layer);
    }
    /// <summary>
    /// 開始ボタンのタッチを制御する
    /// </summary>
    /// <param name="isEnable">true:タッチ可能, false:タッチ不可能</param>
    public void SetPushEnablePlay(bool isEnable) {
        // The UI is rebuilt only on an actual change, because the enabled flag drives the grey
        // state.
        if (_playButton.enabled != isEnable) {
            _playButton.enabled = isEnable;
            ChangeControlButtonStatus(_mode, _status);
        }
    }

    /// <summary>
    /// 配信ボタンのタッチを制御する
    /// </summary>
    /// <param name="isEnable">true:タッチ可能, false:タッチ不可能</param>
    public void SetPushEnableSetting(bool isEnable) {
        if (_settingButton.enabled != isEnable) {
            _settingButton.enabled = isEnable;
            ChangeControlButtonStatus(_mode, _status);
        }
    }

    #region Popup
    /// <summary>
    /// 表示状態をポーリング更新する
    /// </summary>
    private void UpdatePopup() {
        // 上下に数値を補助的に動かして表示状態を変化させる
        if (true == UpdatePingPongByDeltaTime(ref _statusPopupAlpha,
                                              STATUSPOPUP_ALPHA_MIN,
                                              STATUSPOPUP_ALPHA_MAX,
                                              STATUSPOPUP_ALPHA_SPEED,
                                              _statusPopupAlphaDown)) {
            // Reaching either bound reverses the direction, which makes the popup blink.
            _statusPopupAlphaDown = !_statusPopupAlphaDown;
        }
        // 数値を表示状態へ反映
        _statusPopupPanel.alpha = _statusPopupAlpha;
    }

    /// <summary>
    /// 対象のfloat値をDeltaTimeを利用しPingPongさせる
    /// </summary>
    /// <param name="val">変数</param>
    /// <param name="min">最低値</param>
    /// <param name="max">最大値</param>
    /// <param name="speed">変化スピード</param>
    /// <param name="isdown">下降中か</param>
    /// <returns></returns>
    private static bool UpdatePingPongByDeltaTime(ref float val,
                                                  float min,
                                                  float max,
                                                  float speed,
                                                  bool isdown) {
        // The step uses Time.fixedDeltaTime while the method is called from Update, so each frame
        // moves by a fixed amount. At speed 1 and a fixedDeltaTime of 0.02, going from 0 to 1
        // takes 50 frames.
        bool isRet = false;
        if (isdown) {
            val -= speed * Time.fixedDeltaTime;
            // Overshoot is clamped to the bound, and true is returned so the caller flips
            // direction.
            if (val < min) {
                val = min;
                isRet = true;
            }
        } else {
            val += speed * Time.fixedDeltaTime;
            if (val > max) {
                val = max;
                isRet = true;
            }
        }
        return isRet;
    }
    #endregion // Popup

    #region 自撮りカメラ調整用UI
    /// <summary>
    /// カメラプレビュー調整の初期化処理
    /// </summary>
    public void InitFaceCameraAdjust() {
        // Makes the same face camera Init call that Init(HUDMode) makes, without resetting the
        // window.
        _faceCamera.Init();
    }
    /// <summary>
    /// カメラプレビューの調整終了処理
    /// </summary>
    public void EndFaceCameraAdjust() {
        _faceCamera.EndAdjustFaceCameraWindow();
    }

    /// <summary>
    /// カメラプレビュー調整ボタンの有効/無効の設定
    /// </summary>
    /// <param name="isEnable">true:有効</param>
    public void SetFaceCameraAdjustSwitchEnable(bool isEnable) {
        _faceCamera.SetAdjustSwitchEnable(isEnable);
    }
    /// <summary>
    /// カメラプレビュー調整ボタンの有効/無効の取得
    /// </summary>
    /// <returns>true:有効</returns>
    public bool GetFaceCameraAdjustSwitchEnable() {
        return _faceCamera.GetAdjustSwitchEnable();
    }

    /// <summary>
    /// カメラプレビューウィンドウの位置参照を取得
    /// </summary>
    /// <returns></returns>
    public Transform GetFaceCameraWindowLocator() {
        return _faceCamera.GetWindowLocator();
    }
    #endregion

    #region 録画・配信用抽象処理
    /// <summary>
    /// 再生ボタンに制御を渡す
    /// </summary>
    private void OnClickButtonPlay() {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        // 遅延用処理が動いているなら既存の処理は消す
        if (null != _coroutine) {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        // 撮影開始までの時間をちょっと遅延させる
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
        _coroutine = StartCoroutine(Timer.DelayMethod(DELAY_PLAY_SEC, _DelayPlay));
    }
    /// <summary>
    /// 録画または配信を開始する
    /// </summary>
    private void _DelayPlay() {
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);

        // Recording hides the face camera window. Any other mode, Null included, shows it and
        // starts publishing. _status is left unchanged here.
        if (HUDMode.Recording == _mode) {
            VideoHostingManager.instance.SetFaceCameraWindowVisible(false);
            VideoHostingManager.instance.StartRecording();
        } else {
            VideoHostingManager.instance.SetFaceCameraWindowVisible(true);
            VideoHostingManager.instance.StartPublishing();
        }
    }

    /// <summary>
    /// 設定ボタンに制御を渡す
    /// </summary>
    private void OnClickButtonSetting() {
        // While a recording menu is tracked, further taps do nothing, not even the sound.
        if (IsSettingMenuDialogOpen()) {
            return;
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        // 録画・配信設定画面を表示
        if (HUDMode.Recording == _mode) {
            // 設定に応じて録画を一時停止する
            if (VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.RecordPauseInMenu)) {
                VideoHostingUtil.AutoPauseRecording(false);
            }
            // ダイアログを生成
            _menuDialog = SettingBase.CreateDialog(SettingBase.Type.VIDEOHOSTING_MENU_RECORD, "OtherTop_0003");
            _menuDialog.SetTitleLabel(SystemText.Get("VideoHosting_0047"));
            // ダイアログを閉じた
            _menuDialog.OnClose += OnCloseRecordingMenu;
        } else {
            // The publishing menu is opened by the manager and is not tracked in _menuDialog.
            VideoHostingManager.instance.ShowPublishingMenu();
        }
    }

    /// <summary>
    /// 設定画面ダイアログが閉じた
    /// </summary>
    private void OnCloseRecordingMenu() {
        _menuDialog = null;
    }

    /// <summary>
    /// カメラ調整用ウィンドウの移動操作が始まった
    /// </summary>
    private void OnStartAdjustFaceCameraWindow() {
    }
    /// <summary>
    /// カメラ調整用ウィンドウの移動操作が終わった
    /// </summary>
    private void OnEndAdjustFaceCameraWindow() {
    }
    /// <summary>
    /// 録画開始を通知される
    /// </summary>
    public void OnStartRecording() {
        // Resuming uses the same Playing status as starting, which also restarts the blink.
        _SetStatus(HUDStatus.Playing);
    }
    /// <summary>
    /// 録画終了を通知される
    /// </summary>
    public void OnFinishRecording() {
        _SetStatus(HUDStatus.Idle);
    }
    /// <summary>
    /// 録画一時停止を通知される
    /// </summary>
    public void OnPauseRecording() {
        _SetStatus(HUDStatus.Pause);
    }
    /// <summary>
    /// 録画一時停止解除を通知される
    /// </summary>
    public void OnResumeRecording() {
        _SetStatus(HUDStatus.Playing);
    }
    /// <summary>
    /// 配信開始を通知される
    /// </summary>
    public void OnStartPublishing() {
        _SetStatus(HUDStatus.Playing);
    }
    /// <summary>
    /// 配信終了を通知される
    /// </summary>
    public void OnFinishPublishing() {
        _SetStatus(HUDStatus.Idle);
        // Only the end of publishing also turns off the face camera adjust switch.
        SetFaceCameraAdjustSwitchEnable(false);
    }
    /// <summary>
    /// 配信一時停止を通知される
    /// </summary>
    public void OnPausePublishing() {
        _SetStatus(HUDStatus.Pause);
    }
    #endregion //録画・配信用抽象処理
    #endregion //Function
}
