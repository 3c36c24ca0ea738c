/*
 * Base for network recovery managers. It implements IRecoveryManager by forwarding the three
 * public events to protected delegate fields that subclasses invoke. Match details such as seed,
 * field id and first-turn owner are read from Data.BattleRecoveryInfo, and Setup copies both
 * character ids into the data manager. The mulligan hooks here are empty, and subclasses supply
 * Recovery and UpdateRecovery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wizard.Battle.Operation;
using Wizard.Battle.View.Vfx;
using UnityEngine;
using LitJson;
using Wizard.Battle.Mulligan;
using Wizard.Battle.View;
using Cute;

namespace Wizard.Battle.Recovery
{
	public abstract class RecoveryNetworkManagerBase : IRecoveryManager
	{
		protected readonly RecoveryOperationInfo _operationInfo;
		protected bool _needUpdate;

		/// <summary>
		/// Subscribers are kept in StartRecoveryEvent, which subclasses call directly; the other
		/// two events follow the same pattern.
		/// </summary>
		public event Action OnStartRecovery
		{
			add
			{
				this.StartRecoveryEvent += value;
			}
			remove
			{
				this.StartRecoveryEvent -= value;
			}
		}

		public event Action OnEndDataRecovery
		{
			add
			{
				this.EndDataRecoveryEvent += value;
			}
			remove
			{
				this.EndDataRecoveryEvent -= value;
			}
		}

		public event Action OnEndRecovery
		{
			add
			{
				this.EndRecoveryEvent += value;
			}
			remove
			{
				this.EndRecoveryEvent -= value;
			}
		}

		public bool? DidPlayerGoFirst
		{
			// Compares the recorded first-turn viewer id with the local viewer id, so the result
			// is never null despite the nullable type.
			get { return Data.BattleRecoveryInfo.first_turn == PlayerStaticData.UserViewerID; }
		}
		public int RandomSeed
		{
			get { return Data.BattleRecoveryInfo.seed; }
		}
		public bool HasMulliganInfo
		{
			// Always false in this base, so there is no mulligan record to replay.
			get { return false; }
		}

		public int BackGroundId
		{
			get { return Data.BattleRecoveryInfo.field_id; }
		}

		public string BgmId
		{
			get { return "NONE"; }
		}

		public long RecordTime
		{
			get
			{
				// Gives the local time of day as a number without the date; for example, 14:05:09
				// becomes 140509.
				return Int64.Parse(System.DateTime.Now.ToString("HHmmss", System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		public int IdxChangeSeed
		{
			get
			{
				return Data.BattleRecoveryInfo.IdxChangeSeed;
			}
		}
		private readonly Queue<string> _skillTargetNameQueue;

		public static bool failedRecoveryFlag { get; private set; }

		protected Action StartRecoveryEvent;
		protected Action EndDataRecoveryEvent;
		protected Action EndRecoveryEvent;

		public RecoveryNetworkManagerBase()
		{
		}

		public void Setup(DisplayDeckListParamData displayDeckListParamData)
		{
			var dataMgr = GameMgr.GetIns().GetDataMgr();
			dataMgr.SetPlayerCharaId(Data.BattleRecoveryInfo.chara_id);
			dataMgr.SetEnemyCharaId(Data.BattleRecoveryInfo.opponent_chara_id);
		}

		public virtual void RecoveryBeforeMulligan()
		{
		}

		public virtual VfxBase RecoveryMulligan(BattlePlayer battlePlayer, BattleEnemy battleEnemy)
		{
			return NullVfx.GetInstance();
		}

		public virtual string RecoveryPopSkillTargetCardName()
		{
			return "";
		}

		public abstract VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine);

		public abstract VfxBase UpdateRecovery();
	}
}
