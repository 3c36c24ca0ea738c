/*
 * Opens the mission guide dialogs and the reward-tip dialog, and looks up guide and item master
 * data. Each Create/Open method follows the same sequence. It creates a closable DialogBase,
 * clones the given prefab, ensures the content component and attaches the clone. It sets size,
 * button and title, puts the content one depth above the dialog panel, activates the clone and
 * only then fills it. OpenByMissionId chooses between the two guide layouts from the first
 * matching entry. The shared instance is created lazily by GetInstance.
 */
namespace Zenvalor
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Wizard;

    public class DialogTaskMgr
    {
        /// <summary>
        /// Created on the first GetInstance call and then reused; creation has no locking.
        /// </summary>
        private static DialogTaskMgr m_inst;

        private DialogTaskMgr()
        {
        }

        /// <summary>
        /// The title is set to empty and then to NtTask_010; the content must be activated before
        /// the list is assigned and resetScrollWrap runs.
        /// </summary>
        public void CreateDialogTask1(GameObject obj, int missionId)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel("");
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(obj);
            SystemText systemText = Wizard.Data.SystemText;
            DialogTaskGuide1 guide = go.GetComponent<DialogTaskGuide1>();
            if (guide == null)
            {
                guide = go.AddComponent<DialogTaskGuide1>();
            }
            dialog.SetObj(go);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(Wizard.Data.SystemText.Get("Common_0004"), null, null, null);
            dialog.SetTitleLabel(systemText.Get("NtTask_010"));
            // The dialog panel gets this depth and the content gets one more, so the content draws
            // above the dialog frame.
            int dialogCorrectDetph = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
            dialog.SetPanelDepth(dialogCorrectDetph);
            guide.SetDetph(dialogCorrectDetph + 1);
            go.SetActive(true);
            // The list is filtered by missionId only, not by isNormal.
            guide.CurrentList = this.GetDataListByMissionId(missionId);
            guide.resetScrollWrap();
        }

        public void CreateDialogTask2(GameObject obj, int missionId)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel("");
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(obj);
            SystemText systemText = Wizard.Data.SystemText;
            DialogTaskGuide2 guide = go.GetComponent<DialogTaskGuide2>();
            if (guide == null)
            {
                guide = go.AddComponent<DialogTaskGuide2>();
            }
            dialog.SetObj(go);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(Wizard.Data.SystemText.Get("Common_0004"), null, null, null);
            dialog.SetTitleLabel(systemText.Get("NtTask_010"));
            int dialogCorrectDetph = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
            dialog.SetPanelDepth(dialogCorrectDetph);
            guide.SetDetph(dialogCorrectDetph + 1);
            go.SetActive(true);
            guide.CurrentList = this.GetDataListByMissionId(missionId);
            guide.resetScrollWrap();
            // UpdateDesc runs after the list is assigned because it reads entry 0.
            guide.UpdateDesc();
        }

        /// <summary>
        /// The first entry's isNormal picks the layout. For example, if that entry has isNormal 0,
        /// the dialog is built from taskObj1; any other value uses taskObj2. With no matching
        /// entries no dialog opens, and the list is looked up again inside the chosen Create
        /// method.
        /// </summary>
        public void OpenByMissionId(int missionId, GameObject taskObj1, GameObject taskObj2)
        {
            List<Wizard.ZenvalorMissionGuideData> dataListByMissionId = this.GetDataListByMissionId(missionId);
            if (dataListByMissionId.Count > 0)
            {
                if (dataListByMissionId[0].isNormal == 0)
                {
                    GetInstance().CreateDialogTask1(taskObj1, missionId);
                }
                else
                {
                    GetInstance().CreateDialogTask2(taskObj2, missionId);
                }
            }
        }

        /// <summary>
        /// UpdateData is called after the clone is activated; the component's Awake, which adds the
        /// ResourceHandler, runs on activation.
        /// </summary>
        public void OpenTaskAwardTips(GameObject obj, int reward_type, long reward_id, int reward_number)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel("");
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(obj);
            SystemText systemText = Wizard.Data.SystemText;
            DialogTaskAwardTips awardTipsDialog = go.GetComponent<DialogTaskAwardTips>();
            if (awardTipsDialog == null)
            {
                awardTipsDialog = go.AddComponent<DialogTaskAwardTips>();
            }
            dialog.SetObj(go);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(Wizard.Data.SystemText.Get("Common_0004"), null, null, null);
            dialog.SetTitleLabel(systemText.Get("NtTask_017"));
            int dialogCorrectDetph = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
            dialog.SetPanelDepth(dialogCorrectDetph);
            awardTipsDialog.SetDetph(dialogCorrectDetph + 1);
            go.SetActive(true);
            awardTipsDialog.UpdateData(reward_type, reward_id, reward_number);
        }

        /// <summary>
        /// Scans the whole guide dictionary and keeps entries in enumeration order. It returns an
        /// empty list when nothing matches, never null.
        /// </summary>
        private List<Wizard.ZenvalorMissionGuideData> GetDataListByMissionId(int missionId)
        {
            IDictionary<int, Wizard.ZenvalorMissionGuideData> zenvalorMissionGuideDic = Wizard.Data.Master.ZenvalorMissionGuideDic;
            List<Wizard.ZenvalorMissionGuideData> list = new List<Wizard.ZenvalorMissionGuideData>();
            foreach (KeyValuePair<int, Wizard.ZenvalorMissionGuideData> pair in zenvalorMissionGuideDic)
            {
                if (pair.Value.missionId == missionId)
                {
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        public static DialogTaskMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new DialogTaskMgr();
            }
            return m_inst;
        }

        /// <summary>
        /// Returns the first enumerated item whose type matches, or null. If several items share a
        /// type, only the first one found is ever returned.
        /// </summary>
        public ZenvalorItemData GetItemDataByType(int type)
        {
            foreach (KeyValuePair<int, ZenvalorItemData> pair in Wizard.Data.Master.ZenvalorItemDic)
            {
                if (type == pair.Value.type)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches item_id against the long id and returns the first hit or null.
        /// </summary>
        public ZenvalorItemData GetTicketData(long itemId)
        {
            foreach (KeyValuePair<int, ZenvalorItemData> pair in Wizard.Data.Master.ZenvalorItemDic)
            {
                if (itemId == pair.Value.item_id)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the URL in the Zenvalor web view, titled with NtTask_013.
        /// </summary>
        public void OpenTaskDesc(string url)
        {
            SystemText systemText = Wizard.Data.SystemText;
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, systemText.Get("NtTask_013"), null, null, 0, null);
        }
    }
}
