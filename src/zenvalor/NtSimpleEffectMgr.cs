using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard;
using Wizard.Battle.UI;

namespace Zenvalor
{
    /// <summary>
    /// The simple battle effect level (NT_SIMPLE_BATTLE_EFFECT) and the device check that sets it
    /// the first time: a low-level machine starts with the simple effects.
    /// </summary>
    public class NtSimpleEffectMgr
    {
        private static NtSimpleEffectMgr m_inst;

        private bool m_isChecked;

        // The text shown for each reason a follower cannot attack, as the battle log last built it.
        private Dictionary<CantAttackType, string> m_attackTypeTexts = new Dictionary<CantAttackType, string>();

        private NtSimpleEffectMgr() { }

        public static NtSimpleEffectMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtSimpleEffectMgr();
            }
            return m_inst;
        }

        /// <summary>Low graphics memory or low system memory, the rule of the first quality setting.</summary>
        public bool isLowLevelMachine()
        {
            return QualityManager.GetGPUQualityLevel() < QualityManager.GPUQualityLevel.High
                || QualityManager.GetMemoryQualityLevel() == QualityManager.MemoryQualityLevel.Low;
        }

        /// <summary>
        /// With no level saved yet, saves the simple level on a low-level machine and the normal one
        /// elsewhere. A saved level is kept.
        /// </summary>
        public void FirstCheckDevicePerformance()
        {
            if (m_isChecked)
            {
                return;
            }
            m_isChecked = true;
            if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) != (int)NtSimpleEffectType.None)
            {
                return;
            }
            NtSimpleEffectType type = isLowLevelMachine() ? NtSimpleEffectType.NT_SIMPLE : NtSimpleEffectType.NT_NORMAL;
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, (int)type);
        }

        public IEnumerator CorointeFirstCheckDevicePerformance()
        {
            yield return null;
            FirstCheckDevicePerformance();
        }

        public bool isShowSimpleEffect()
        {
            return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) == (int)NtSimpleEffectType.NT_SIMPLE;
        }

        public void AddAttackType(string text, CantAttackType type)
        {
            m_attackTypeTexts[type] = text;
        }
    }
}
