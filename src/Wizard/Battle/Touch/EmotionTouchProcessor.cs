/*
 * Runs the emotion picker across two touches: one touch opens the emotion buttons, and a later
 * touch plays the icon it lands on or closes the picker. The static _isEndFirstCheck links them:
 * Start clears it when it opens the buttons, End sets it, and Update plays or hides only while it
 * is set. Keyboard mode moves a focus index with the arrow keys and ends on Enter or cancel rather
 * than on release. The Vfx classes below show and hide the emotion message and the no-selection
 * alert.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.Player.Emotion;
using Wizard.Battle.Resource;
using Cute;

namespace Wizard.Battle.Touch {

public class EmotionTouchProcessor : ITouchProcessor {
	private readonly IPlayerEmotion _emotion;
	private readonly IBattleResourceMgr _resourceMgr;
	private GameObject _focusIconObject;
	private float _focusWaitTime;
	private InputMgr _inputMgr;
	private VfxMgr _emotionVfxMgr;
	private NetworkTouchControl _networkTouchControl;
	private bool _isKeyboard;
	private int _keyboardFocusNumber;
	private GameObject _keyboardFocusObject;
	private bool _isKeyboardEnter;
	/// <summary>
	/// The keyboard wait set after a pick is this plus 0.6, that is 1.6 seconds.
	/// </summary>
	private const float SUPPORT_MESSAGE_TIME = 1.0f;
	private List<GameObject> _iconList;
	public event Action OnEmotion;
	private bool _notFocusYet = true;

	public EmotionTouchProcessor(IPlayerEmotion emotion, IBattleResourceMgr resourceMgr, TouchControl touchControl, InputMgr inputMgr, VfxMgr emotionVfxMgr, bool isKeyboard = false) {
		this._emotion = emotion;
		this._resourceMgr = resourceMgr;
		this._inputMgr = inputMgr;
		this._emotionVfxMgr = emotionVfxMgr;
		this._isKeyboard = isKeyboard;
	}

	public virtual VfxBase Start() {
		if(!_emotion.IsShowing()) {
			var vfx = SequentialVfxPlayer.Create(
				_emotion.LoadResource(),
				_emotion.ShowButtons()
			);
			_emotionVfxMgr.RegisterImmediateVfx(vfx);
			// Clearing here means the touch that opened the buttons cannot also pick an emotion.
			_isEndFirstCheck = false;
		}

		return NullVfx.GetInstance();
	}

	public virtual VfxBase Update(float dt, Camera camera) {
		// タッチしているアイコンを取得
		_focusIconObject = TouchControl.FindTouchPositionObject(_emotion.IconObjects, camera);
		if (_isKeyboard) {
			KeyboardChangeFocusIcon();
			if (_keyboardFocusObject != null) {
				_focusIconObject = _keyboardFocusObject;
			}
		}

		// フォーカスしているアイコンがなければエモーションを再生せずに抜ける
		if (_focusIconObject == null) {
			// Nothing is focused after the opening touch ended: close the buttons and both
			// messages without playing anything.
			if(_isEndFirstCheck) {
				// エモーションを何も選択していない場合
				var none = NullVfx.GetInstance();

				_emotion.CancelShowButtons();
				var vfx2 = ParallelVfxPlayer.Create();
				vfx2.Register(none);

				// 非表示エモーションボタン
				VfxBase emotionHide = (_focusIconObject != null) ? _emotion.HideButtons(_focusIconObject) : _emotion.HideButtons();
				vfx2.Register(emotionHide);
				vfx2.Register(new EmotionHideMessageVfx(_resourceMgr));
				vfx2.Register(new EmotionHideNoSelectedMessageVfx());
				if(_focusIconObject != null)
					if(_isKeyboard) {
						vfx2.Register(InstantVfx.Create(() =>{_inputMgr.SetKeyboardEmotionWaitTime(SUPPORT_MESSAGE_TIME + 0.6f);}));
					}

				_emotionVfxMgr.RegisterImmediateVfx(vfx2);
			}
			return NullVfx.GetInstance();
		}
		if(_isEndFirstCheck) {
			// アイコンにフォーカスしていればエモーションを再生
			VfxBase vfx = NullVfx.GetInstance();
			// If the buttons are not showing, nothing is played and the flag stays set.
			if(!_emotion.IsShowing()) {
				// ここで選択したらダメ
				return NullVfx.GetInstance();
			}


			if(_isKeyboard) {
				// In keyboard mode only the keyboard focus counts, so an icon found only under the
				// pointer does not play.
				_focusIconObject = _keyboardFocusObject;
			}
			if(_focusIconObject != null) {
				if(OnEmotion != null) {
					OnEmotion();
				}
				vfx = _emotion.PlayEmotionFromIconObject(_focusIconObject);
			}

			_emotion.CancelShowButtons();
			// Everything goes into one parallel group on the emotion VfxMgr, so hiding the buttons
			// and messages runs alongside the emotion itself.
			var vfx2 = ParallelVfxPlayer.Create();
			vfx2.Register(vfx);

			// 非表示エモーションボタン
			VfxBase emotionHide = (_focusIconObject != null) ? _emotion.HideButtons(_focusIconObject) : _emotion.HideButtons();
			vfx2.Register(emotionHide);
			vfx2.Register(new EmotionHideMessageVfx(_resourceMgr));
			vfx2.Register(new EmotionHideNoSelectedMessageVfx());
			if(_focusIconObject != null)
				if(_isKeyboard) {
					vfx2.Register(InstantVfx.Create(() =>{_inputMgr.SetKeyboardEmotionWaitTime(SUPPORT_MESSAGE_TIME + 0.6f);}));
				}
			_emotionVfxMgr.RegisterImmediateVfx(vfx2);

		}
		_notFocusYet = false;
		return NullVfx.GetInstance();
	}

	public virtual VfxWith<ITouchProcessor> End() {
		_isEndFirstCheck = true;
		return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
	}

	/// <summary>
	/// Keyboard mode ignores pointer release and waits for KeyboardChangeFocusIcon to set
	/// _isKeyboardEnter.
	/// </summary>
	public virtual bool CheckIsEnd() {
		if (_isKeyboard) {
			return _isKeyboardEnter;
		}

		return !_inputMgr.IsPress();
	}

    /// <summary>
    /// Reads keys once per Update. The battle menu key or an open dialog ends the touch with no
    /// focus, and Enter ends it keeping the focus. Cancel, the emotion key, or a click on no icon
    /// end it with no focus. The icon list is copied once and the index wraps: with four icons,
    /// right from 3 wraps to 0 and left from 0 wraps to 3.
    /// </summary>
    public void KeyboardChangeFocusIcon()
    {
        if( _inputMgr.IsKeyboardBattleMenu()
            || UIManager.GetInstance().NowOpenDialog != null
            ) {
            _isKeyboardEnter = true;
            _keyboardFocusObject = null;
            return;
        }
		if (_emotion.IconObjects == null) {
			return;
		}

		if (_iconList == null) {
			_iconList = new List<GameObject>(_emotion.IconObjects);
		}

		if (_inputMgr.IsKeyboardRightArrow()) {
			_keyboardFocusNumber++;
		}
		if (_inputMgr.IsKeyboardLeftArrow()) {
			_keyboardFocusNumber--;
		}
		if (_inputMgr.IsKeyboardEnter()) {
			_isKeyboardEnter = true;
			return;
		}
		// _focusIconObject here is the icon under the pointer this frame, found by Update before
		// this method ran.
		if(_inputMgr.IsKeyboardCancel() || _inputMgr.IsKeyboardEmotion() || (_inputMgr.IsDown() && _focusIconObject == null )) {
			_isKeyboardEnter = true;
			_keyboardFocusObject = null;
			return;
		}

		if (_keyboardFocusNumber < 0) {
			_keyboardFocusNumber = _iconList.Count - 1;
		} else if (_keyboardFocusNumber >= _iconList.Count) {
			_keyboardFocusNumber = 0;
		}
		
		_keyboardFocusObject = _iconList[_keyboardFocusNumber];
	}
	/// <summary>
	/// Static, so every instance shares it, including the one created for the next touch.
	/// </summary>
	private static bool _isEndFirstCheck;
	public static bool isCurrentShow;
}

// 応援メッセージ表示
public class EmotionShowMessageVfx : SequentialVfxPlayer
{
	public const string MESAGE_PREFAB_PATH = "UI/Battle/EmotionMessage";
 
	public EmotionShowMessageVfx(string message) {
		// The literal NONE means no message, leaving the queue empty.
		if(message != "NONE") {
			Register(InstantVfx.Create(() => {
				BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.ShowAlert(PanelMgr.BattleAlertType.SelectedEmotionIcon, false, message);
			}));
		}
	}

	/// <summary>
	/// Registered in sequence so the shared prefab is loaded before the instant step looks it up
	/// and fills its Scale/MessageLabel label.
	/// </summary>
	public EmotionShowMessageVfx(string message, Vector3 position, IBattleResourceMgr resourceMgr) {
		Register(resourceMgr.LoadShardObject(MESAGE_PREFAB_PATH, true));

		Register(InstantVfx.Create(() => {
			GameObject messageObject = resourceMgr.GetSharedObject(MESAGE_PREFAB_PATH);
			messageObject.SetActive(true);
			messageObject.layer = LayerMask.NameToLayer ("FrontUI");
			messageObject.transform.Find("Scale").Find("MessageLabel").GetComponent<UILabel>().text = message;
			messageObject.transform.position = position;
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue(PanelMgr.BattleAlertType.SelectedEmotionIcon);
		}));
	}
}

// 応援メッセージ非表示
public class EmotionHideMessageVfx : SequentialVfxPlayer
{
	/// <summary>
	/// Loads the same shared prefab as EmotionShowMessageVfx before deactivating it.
	/// </summary>
	public EmotionHideMessageVfx(IBattleResourceMgr resourceMgr) {
		Register(resourceMgr.LoadShardObject("UI/Battle/EmotionMessage", true));

		Register(InstantVfx.Create(() => {
			resourceMgr.GetSharedObject("UI/Battle/EmotionMessage").SetActive(false);
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue(PanelMgr.BattleAlertType.SelectedEmotionIcon);
		}));
	}
}

// 未選択メッセージ表示
public class EmotionShowNoSelectedMessageVfx : SequentialVfxPlayer
{
	public EmotionShowNoSelectedMessageVfx() {
		Register(InstantVfx.Create(() => {
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.ShowAlert(PanelMgr.BattleAlertType.NoSelectedEmotionIcon, false);
		}));
	}
}
public class EmotionHideNoSelectedMessageVfx : SequentialVfxPlayer
{
	public EmotionHideNoSelectedMessageVfx() {
		Register(InstantVfx.Create(() => {
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue(PanelMgr.BattleAlertType.NoSelectedEmotionIcon);
		}));
	}
}

/// <summary>
/// Does nothing and ends on the first check; because End is overridden, it never sets the shared
/// _isEndFirstCheck.
/// </summary>
public class NullEmotionTouchProcessor : EmotionTouchProcessor {
	public NullEmotionTouchProcessor(IPlayerEmotion emotion, IBattleResourceMgr resourceMgr, TouchControl touchControl, InputMgr inputMgr, VfxMgr emotionVfxMgr) : base(emotion, resourceMgr, touchControl, inputMgr, emotionVfxMgr) {
	}

	public override VfxBase Start() {
		return NullVfx.GetInstance();
	}

	public override VfxBase Update(float dt, Camera camera) {
		return NullVfx.GetInstance();
	}

	public override VfxWith<ITouchProcessor> End() {
		return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
	}

	public override bool CheckIsEnd() {
		return true;
	}
}

}
