/*
 * Opens the jump-tips dialog through a singleton that is created on first use. It filters the
 * master jump-tips table by jump type, and optionally by detail type and ID. It then builds a
 * dialog that holds an instance of the NtJumpDialogTips prefab, takes the depth from
 * ZenvalorDpethMgr, and hands the filtered list to the panel before calling UpdateData.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
    public class NtJumpTipsMgr
    {
        public enum JumpType
        {
            Crystal = 1, // 水晶
            Coin = 2, // 金币
            YiTai = 3, // 逸泰
            Exchange = 4, // 兑换码
        }
        private static NtJumpTipsMgr m_inst;
        private NtJumpTipsMgr()
        {

        }
        public static NtJumpTipsMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtJumpTipsMgr();
            }
            return m_inst;
        }

        private List<ZenvalorJumpTipsData> GetDataListByJumpId(JumpType type, int detailType = -1, int detailId = -1)
        {
            List<ZenvalorJumpTipsData> list = Data.Master.ZenvalorJumpTipsList;
            List<ZenvalorJumpTipsData> result = new List<ZenvalorJumpTipsData>();
            int jumpId = (int)type;
            for (int i = 0; i < list.Count; i++)
            {
                // When detailType is -1, only id is matched and detailId is ignored. Otherwise id,
                // detail_type and detail_id must all match. Example: Crystal with detailType 2 and
                // detailId 5 keeps only rows with id 1, detail_type 2 and detail_id 5.
                if (detailType != -1)
                {
                    if (list[i].id == jumpId && list[i].detail_id == detailId && list[i].detail_type == detailType)
                    {
                        result.Add(list[i]);
                    }
                }
                else if (list[i].id == jumpId)
                {
                    result.Add(list[i]);
                }
            }

            return result;
        }


        /// <summary>
        /// 打开跳转弹框
        /// </summary>
        /// <param name="type"></param>
        public void OpenJumpTips(JumpType type)
        {
            // Uses the default prefab from UIManager and applies no detail filter.
            OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, type, -1, -1);
        }


        /// <summary>
        /// 打开跳转窗口
        /// </summary>
        /// <param name="obj">预制体</param>
        /// <param name="type">跳转类型</param>
        /// <param name="detailType">detail类型</param>
        /// <param name="detailID">detail id</param>
        /// <param name="closeWithoutSelect">关闭弹框</param>
        /// <param name="closeCallback">关闭跳转</param>
        public void OpenJumpTips(GameObject obj, JumpType type, int detailType = -1, int detailID = -1, System.Action closeWithoutSelect = null, System.Action closeCallback = null)
        {
            var dia = UIManager.GetInstance().CreateDialogClose(false);
            dia.SetTitleLabel("");
            // The lambda reads closeWithoutSelect when the dialog closes, not when it is opened.
            dia.OnClose = () => closeWithoutSelect.Call();
            GameObject clone = GameObject.Instantiate(obj);
            SystemText _systemText = Data.SystemText;
            NtJumpDialogTips panelTips = clone.GetComponent<NtJumpDialogTips>();
            if (panelTips == null)
            {
                panelTips = clone.AddComponent<NtJumpDialogTips>();
            }
            List<ZenvalorJumpTipsData> listID = GetDataListByJumpId(type, detailType, detailID);
            dia.SetObj(clone, new Vector3(0, -64, 0));
            dia.SetSize(DialogBase.Size.M);
            dia.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dia.SetButtonText(Data.SystemText.Get("Common_0004"), null, null, null);
            if (listID.Count > 0)
            {
                // If nothing matches, the title stays empty and the panel shows its empty label.
                dia.SetTitleLabel(listID[0].title);
            }
            var detph = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
            dia.SetPanelDepth(detph); 
            // The panel sits one depth above the dialog and its list one above that; for example,
            // dialog 50, panel 51, list 52.
            panelTips.SetDetph(detph + 1, dia, closeCallback);
            clone.SetActive(true);
            panelTips.CurrentList = listID;
            // The IDs must be set before UpdateData, because UpdateTradeIcon reads them to choose
            // the icon.
            panelTips.DetailItemID = detailID;
            panelTips.DetailTypeID = detailType;
            panelTips.UpdateData();
        }
    }
}
