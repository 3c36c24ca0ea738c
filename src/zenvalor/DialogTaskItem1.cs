/*
 * One row of the DialogTaskGuide1 list: UpdateItem stores the guide entry, fills in chara_id,
 * section_id and chapter_id from master tables matched by missionId, sets the title and binds the
 * button to OnClick. OnClick closes the open dialogs and then runs the jump action registered
 * under the entry's JumpId.
 */
namespace Zenvalor
{
    using System;
    using UnityEngine;
    using Wizard;

    public class DialogTaskItem1 : MonoBehaviour
    {
        [SerializeField]
        private UILabel _titleLabel;
        [SerializeField]
        private UIButton _forwardButton;
        [SerializeField]
        public UIDragScrollView _dragScrollView;
        private Wizard.ZenvalorMissionGuideData mCurData;

        /// <summary>
        /// Does nothing when no action is registered for JumpId. Otherwise it closes the enclosing
        /// dialog and the latest dialog before running the jump. chara_id and section_id are copied
        /// only when non-zero, so zero leaves the params at their default 0.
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
                if (this.mCurData.chara_id != 0)
                {
                    jumpParams.selectClassId = this.mCurData.chara_id;
                }
                if (this.mCurData.section_id != 0)
                {
                    jumpParams.section_id = this.mCurData.section_id;
                }
                action(jumpParams);
            }
        }

        public void UpdateItem(Wizard.ZenvalorMissionGuideData data, bool isLastItem = false)
        {
            this.mCurData = data;
            // Newer-guide data is applied first and CG data second, so when both match, the CG
            // record's chara_id wins.
            ZenvalorNewerGuideData newerGuideData = Wizard.Data.Master.newerGuideDatas.Find(obj => obj.mission_id == this.mCurData.missionId);
            if (newerGuideData != null)
            {
                this.mCurData.chara_id = newerGuideData.chara_id;
            }
            ZenvalorCGData cgData = Wizard.Data.Master.ntCGDatas.Find(d => d.mission_id == this.mCurData.missionId);
            if (cgData != null)
            {
                this.mCurData.section_id = cgData.section_id;
                this.mCurData.chara_id = cgData.chara_id;
                this.mCurData.chapter_id = cgData.chapter_id;
            }
            this._titleLabel.text = data.name;
            // mCurData is read at click time, so a recycled row always jumps with the entry it was
            // filled with most recently.
            this._forwardButton.onClick.Clear();
            EventDelegate.Set(this._forwardButton.onClick, new EventDelegate.Callback(this.OnClick));
        }
    }
}
