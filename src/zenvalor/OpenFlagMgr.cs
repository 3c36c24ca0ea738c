/*
 * Holds on/off switches for features, keyed by OpenFlagType. A flag read before it has been set is
 * stored as enabled. The server state arrives as a bit mask in UpdateServerFlag, and IsEnabled
 * reads through the instance that GameMgr owns and logs each lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wizard;

namespace Zenvalor
{
    public class OpenFlagMgr
    {

        private Dictionary<OpenFlagType, bool> m_OpenFlagDic = new Dictionary<OpenFlagType, bool>();

        public OpenFlagMgr()
        {
        }

        /// <summary>
        /// 获取当前框架可用性
        /// </summary>
        /// <returns>The flag.</returns>
        /// <param name="type">Type.</param>
        public bool GetFlag(OpenFlagType type)
        {
            if (!m_OpenFlagDic.ContainsKey(type))
            {
                // The first read stores true, so later reads return the same value until the
                // server sets the flag.
                m_OpenFlagDic[type] = true;//默认是启用
            }
            return m_OpenFlagDic[type];
        }

        /// <summary>
        /// 是否启用某一活动模块
        /// </summary>
        /// <returns></returns>
        public static bool IsEnabled(OpenFlagType type)
        {

            if (GameMgr.GetIns() != null && GameMgr.GetIns().GetOpenFlagMgrIns() != null)
            {
                bool state = GameMgr.GetIns().GetOpenFlagMgrIns().GetFlag(type);
                UnisdkMgr.GetInstance().Log(type.ToString() + ":" + state.ToString());
                return state;
            }
            // Without a GameMgr or a flag manager, every feature counts as enabled.
            return true;
        }

        public void UpdateServerFlag(long flag_state)
        {
            for (int i = 0; i < 49; i++)
            {
                // Bit i of the mask sets the flag for type value i, for bits 0 to 48. Example: 5
                // (binary 101) enables types 0 and 2 and disables 1 and 3 to 48.
                bool isShow = ((flag_state >> i) & 1) == 1;
                SetFlag((OpenFlagType)i, isShow);
            }
        }

        private void SetFlag(OpenFlagType type, bool state)
        {
            m_OpenFlagDic[type] = state;
        }
    }
}
