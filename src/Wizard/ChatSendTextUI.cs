/*
 * Shows the chat text input as an openable panel with a send button. Init picks the PC input
 * field, wires the open toggle, strips newlines on submit and on deselect, and sends non-empty
 * text through the callback. Sending does not clear or close the field. The owner does that with
 * CloseInputUI, which also notifies the close callback.
 */
using System;
using Cute;
using funapi.Network.Http.Protocol;
using funapi.Service.Notification;
using UnityEngine;
using UnityEngine.UI;
using static Cute.Toolbox;
using Facebook.Unity;
using Cute.UI;
using DG.Tweening;

namespace Wizard
{
    public class ChatSendTextUI : MonoBehaviour
    {
        [SerializeField]
        private UIButton             _buttonStartInput;
        [SerializeField]
        private ChatOpenCloseAnimation _uiOpenCloseAnimation;
        [SerializeField]
        private UIButton             _buttonSendMessage;
        [SerializeField]
        private UIInputWizard        _uiInputPC;
        [SerializeField]
        private UIInputWizard        _uiInputMobile;

        private UIInputWizard        _uiInput;
        private Action<ChatOpenCloseAnimation> _onCloseInputUI;
        
        public bool IsOpen
        {
            get
            {
                return _uiOpenCloseAnimation.IsOpen;
            }
        }

        public void Init(Action<string> onSendTextMessage, Action<ChatOpenCloseAnimation> onOpenInputUI,
            Action<ChatOpenCloseAnimation> onCloseStampListUI)
        {
            // The PC input is always used, and the mobile input object is hidden.
            _uiInput = _uiInputPC;
            _uiInputMobile.gameObject.SetActive(false);

            _uiOpenCloseAnimation.Init(false);
            // The third parameter is stored as this input panel's close callback.
            _onCloseInputUI = onCloseStampListUI;
            _buttonStartInput.onClick.Clear();
            _buttonStartInput.onClick.Add(new EventDelegate(() =>
            {
                _uiOpenCloseAnimation.ToggleStateAndStartAnimation();
                
                if (_uiOpenCloseAnimation.IsOpen)
                {
                    // Opening gives the input field focus so typing goes straight into it.
                    UICamera.selectedObject = _uiInput.gameObject;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                    onOpenInputUI.Call(_uiOpenCloseAnimation);
                }
                else
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
                    _onCloseInputUI.Call(_uiOpenCloseAnimation);
                }
            }));

            _uiInput.onSubmit.Clear();
            _uiInput.onSubmit.Add(new EventDelegate(() =>
            {
                //改行は送信時消去
                _uiInput.value = _uiInput.value.Replace("\n", "");
            }));

            _uiInput.onDeselect.Clear();
            _uiInput.onDeselect.Add(new EventDelegate(() =>
            {
                //改行は送信時消去
                _uiInput.value = _uiInput.value.Replace("\n", "");
            }));

            //ボタンが押されたら送信
            _buttonSendMessage.onClick.Clear();
            _buttonSendMessage.onClick.Add(new EventDelegate(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                // Only an exactly empty value is skipped. The sound plays even then.
                if(_uiInput.value == string.Empty)
                {
                    return;
                }
                // The text stays in the field after sending. Clearing is left to
                // CloseInputUI(true).
                onSendTextMessage.Call(_uiInput.value);
            }));
        }

        /// <summary>
        /// Does nothing when already closed, so isClearText then has no effect either.
        /// </summary>
        public void CloseInputUI(bool isClearText, Action onAnimationEndCallBack = null)
        {
            if (!IsOpen)
            {
                return;
            }

            // 入力ボックスをクリアするかどうか
            if (isClearText)
            {
                _uiInput.value = string.Empty;
            }

            _uiOpenCloseAnimation.StartCloseAnimation(onAnimationEndCallBack);
            // The close callback is notified right away, without waiting for the animation to end.
            _onCloseInputUI.Call(_uiOpenCloseAnimation);
        }
    }
}
