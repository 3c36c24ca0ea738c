using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

namespace Zenvalor
{
    /// <summary>
    /// The simple battle effects: whether the battle shows its effects in the simple form (the
    /// stored battle effect level), whether the device is one that should (by its memory), and the
    /// texts of why a card cannot attack, which the simple effects show.
    /// </summary>
    public class NtSimpleEffectMgr
    {
        /// <summary>Devices with less memory than this (in megabytes) show the simple effects.</summary>
        private const int LOW_LEVEL_MEMORY_SIZE = 3072;

        private static NtSimpleEffectMgr _instance;

        private readonly Dictionary<CantAttackType, string> _attackTypeTexts = new Dictionary<CantAttackType, string>();

        public static NtSimpleEffectMgr GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NtSimpleEffectMgr();
            }
            return _instance;
        }

        /// <summary>Whether the battle shows its effects in the simple form.</summary>
        public bool isShowSimpleEffect()
        {
            return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) == (int)NtSimpleEffectType.NT_SIMPLE;
        }

        public bool isLowLevelMachine()
        {
            return Global.getSystemMemorySize() < LOW_LEVEL_MEMORY_SIZE;
        }

        /// <summary>The first time, the battle effect level is set for the device: simple on a low one.</summary>
        public void FirstCheckDevicePerformance()
        {
            if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) != (int)NtSimpleEffectType.None)
            {
                return;
            }
            var level = isLowLevelMachine() ? NtSimpleEffectType.NT_SIMPLE : NtSimpleEffectType.NT_NORMAL;
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, (int)level);
        }

        public IEnumerator CorointeFirstCheckDevicePerformance()
        {
            FirstCheckDevicePerformance();
            yield return null;
        }

        /// <summary>Keeps the text of a reason a card cannot attack.</summary>
        public void AddAttackType(string text, CantAttackType type)
        {
            _attackTypeTexts[type] = text;
        }
    }
}
