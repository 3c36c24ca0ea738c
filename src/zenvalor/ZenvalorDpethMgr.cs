/*
 * Finds a depth for a new dialog that sits above every active cached dialog. It scans each active
 * dialog's UIPanels for the greatest depth and adds a fixed offset of 50.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenvalor {
    public class ZenvalorDpethMgr
    {
        private static ZenvalorDpethMgr m_inst;
        private int DEFAULT_DIALOG_DEPTH = 50;
        private ZenvalorDpethMgr() { }

        public static ZenvalorDpethMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new ZenvalorDpethMgr();
            }
            return m_inst;
        }

        /// <summary>
        /// Collects the highest panel depth among the active cached dialogs and adds
        /// DEFAULT_DIALOG_DEPTH. Example: active panels at depths 3 and 12 give 62. With no active
        /// dialogs, or no UIManager, the result is 50. Because the scan starts at 0, negative
        /// depths never lower the result.
        /// </summary>
        public int GetDialogCorrectDetph()
        {
            int ViewFarDepth = 0;
            if(UIManager.GetInstance() != null)
            {
                List<DialogBase> dialogs = UIManager.GetInstance().DialogManager.GetCacheDialogList();
                for(int i = 0; i < dialogs.Count; i++)
                {
                    if (dialogs[i] != null && dialogs[i].gameObject.activeSelf)
                    {
                        // GetComponentsInChildren without includeInactive skips inactive child
                        // panels, so only visible panels count.
                        UIPanel[] panels = dialogs[i].gameObject.GetComponentsInChildren<UIPanel>();
                        for (int j = 0; j < panels.Length; j++)
                        {
                            if (panels[j].depth > ViewFarDepth)
                            {
                                ViewFarDepth = panels[j].depth;
                            }
                        }
                    }
                }
            }
            return DEFAULT_DIALOG_DEPTH + ViewFarDepth;
        }
    }
}
