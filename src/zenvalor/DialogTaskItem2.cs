/*
 * One row of the DialogTaskGuide2 list: UpdateItem stores the entry, sets the title and binds the
 * button to OnClick, which closes the open dialogs and runs the jump action for JumpId.
 */
namespace Zenvalor
{
    using System;
    using UnityEngine;

    public class DialogTaskItem2 : MonoBehaviour
    {
        [SerializeField]
        private UILabel _titleLabel;
        [SerializeField]
        private UIButton _forwardButton;
        [SerializeField]
        public UIDragScrollView _dragScrollView;
        private Wizard.ZenvalorMissionGuideData mCurData;

        /// <summary>
        /// Only url is passed in the jump params; class and section stay at their default 0, unlike
        /// in DialogTaskItem1.
        /// </summary>
        private void OnClick()
        {
            Action<JumpTipsParams> action = JumpMgr.GetInstance().Get(this.mCurData.JumpId);
            if (action != null)
            {
                DialogBase parentDialog = NGUITools.FindInParents<DialogBase>(base.gameObject);
                if (parentDialog != null)
                {
                    parentDialog.Close();
                }
                UIManager.GetInstance().CloseLatestDialog();
                JumpTipsParams jumpParams = new JumpTipsParams();
                jumpParams.url = this.mCurData.url;
                action(jumpParams);
            }
        }

        public void UpdateItem(Wizard.ZenvalorMissionGuideData data, bool isLastItem = false)
        {
            this.mCurData = data;
            this._titleLabel.text = data.name;
            this._forwardButton.onClick.Clear();
            EventDelegate.Set(this._forwardButton.onClick, new EventDelegate.Callback(this.OnClick));
        }
    }
}
