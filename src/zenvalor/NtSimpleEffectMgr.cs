using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

namespace Zenvalor
{
	/// <summary>
	/// The level of the battle effects (1: simple, 2: middle, 3: full), chosen by the device's
	/// performance the first time and by the player afterwards, and the texts the battle log
	/// gave for each kind of attack a card cannot make.
	/// </summary>
	public class NtSimpleEffectMgr
	{
		public const int LEVEL_SIMPLE = 1;
		public const int LEVEL_FULL = 3;
		// これ未満のメモリ (MB) の端末は低スペックとみなす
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

		public bool isLowLevelMachine()
		{
			return SystemInfo.systemMemorySize < LOW_LEVEL_MEMORY_SIZE;
		}

		/// <summary>
		/// With no level chosen yet, a device of low performance gets the simple effects and any
		/// other the full ones.
		/// </summary>
		public void FirstCheckDevicePerformance()
		{
			if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) == 0)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, isLowLevelMachine() ? LEVEL_SIMPLE : LEVEL_FULL);
			}
		}

		public IEnumerator CorointeFirstCheckDevicePerformance()
		{
			FirstCheckDevicePerformance();
			yield break;
		}

		public bool isShowSimpleEffect()
		{
			return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) == LEVEL_SIMPLE;
		}

		public void AddAttackType(string text, CantAttackType type)
		{
			_attackTypeTexts[type] = text;
		}
	}
}
