/*
 * A network recovery manager whose replay steps do nothing: both overrides return the NullVfx
 * instance without touching the player, the enemy or the coroutine starter.
 */
using System.Collections.Generic;
using Wizard.Battle.Operation;
using Wizard.Battle.View.Vfx;
using UnityEngine;
using System.Collections;
using System;

namespace Wizard.Battle.Recovery
{
	public class NetworkBattleRecoveryManager : RecoveryNetworkManagerBase
	{
		public NetworkBattleRecoveryManager()
		{
		}

		public override VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine)
		{
			return NullVfx.GetInstance();
		}

		public override VfxBase UpdateRecovery()
		{
			return NullVfx.GetInstance();
		}
	}
}
