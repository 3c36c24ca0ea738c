/*
 * One row of the jump-tips list. When the entry can be shown, the row shows its output path and a
 * forward button; otherwise it shows after_info and no button. A click looks up a jump action by
 * jump_id, closes the dialog and runs the action with the entry's url.
 */
using System;
using Cute;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
    public class NtJumpItem : MonoBehaviour
    {

        [SerializeField] private UILabel _titleLabel;
        [SerializeField] private UIButton _forwardButton;
        [SerializeField] private UILabel _buttonLabel;
        [SerializeField] public UIDragScrollView _dragScrollView;
        private ZenvalorJumpTipsData mCurData;
        private DialogBase parent;
        private Action onCloseJump;
        public void UpdateItem(ZenvalorJumpTipsData data, DialogBase dia, bool isLastItem = false, Action jump = null)
        {
            mCurData = data;
            _buttonLabel.text = data.button_name;
            // Clearing onClick before binding keeps handlers from piling up when a pooled row is
            // reused.
            _forwardButton.onClick.Clear();
            parent = dia;
            onCloseJump = jump;
            if (data.isCanShow())
            {
                _titleLabel.text = data.outputPath;
                MonoUtils.SetActive(_forwardButton, true);
                EventDelegate.Set(_forwardButton.onClick, OnClick);
            }
            else
            {
                _titleLabel.text = data.after_info;
                MonoUtils.SetActive(_forwardButton, false);
            }
        }

        private void OnClick()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var onExcute = JumpMgr.GetInstance().Get(mCurData.jump_id);
            // If no action is registered for jump_id, the click only plays the sound and the
            // dialog stays open.
            if (onExcute != null)
            {
                // The close callback runs first, then the parent dialog closes, and only then does
                // the jump action run.
                onCloseJump.Call();
                parent.Close();
                var param = new JumpTipsParams
                {
                    url = mCurData.url
                };
                onExcute(param);
            }
        }
    }
}
