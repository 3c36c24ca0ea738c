using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// Rebuilds a battle from its record file on this device: the setup (who went first, seed,
    /// field, both decks) comes from the record, and the subclass replays its operations.
    /// </summary>
    public abstract class RecoveryManagerBase : IRecoveryManager
    {
        protected readonly RecoveryOperationInfo _operationInfo;
        protected bool _needUpdate;
        private readonly Queue<string> _skillTargetNameQueue = new Queue<string>();

        /// <summary>Set once a rebuild failed: the battle is given up and nothing more is sent.</summary>
        public static bool failedRecoveryFlag { get; private set; }

        public event Action OnStartRecovery
        {
            add { StartRecoveryEvent += value; }
            remove { StartRecoveryEvent -= value; }
        }

        public event Action OnEndDataRecovery
        {
            add { EndDataRecoveryEvent += value; }
            remove { EndDataRecoveryEvent -= value; }
        }

        public event Action OnEndRecovery
        {
            add { EndRecoveryEvent += value; }
            remove { EndRecoveryEvent -= value; }
        }

        protected Action StartRecoveryEvent;
        protected Action EndDataRecoveryEvent;
        protected Action EndRecoveryEvent;

        protected RecoveryManagerBase(string filePath)
        {
            _operationInfo = System.IO.File.Exists(filePath) ? new RecoveryOperationInfo(filePath) : null;
            if (_operationInfo == null)
            {
                return;
            }
            foreach (string name in _operationInfo.SkillTargetCardNames)
            {
                _skillTargetNameQueue.Enqueue(name);
            }
        }

        public bool? DidPlayerGoFirst
        {
            get { return _operationInfo == null ? (bool?)null : _operationInfo.SetupInfo.DidPlayerGoFirst; }
        }

        public int RandomSeed
        {
            get { return _operationInfo == null ? 0 : _operationInfo.SetupInfo.RandomSeed; }
        }

        public bool HasMulliganInfo
        {
            get { return _operationInfo != null && _operationInfo.SetupInfo.HasMulliganInfo; }
        }

        public int BackGroundId
        {
            get { return _operationInfo == null ? -1 : _operationInfo.SetupInfo.BackGroundId; }
        }

        public string BgmId
        {
            get { return _operationInfo == null ? "NONE" : _operationInfo.SetupInfo.BgmId; }
        }

        public long RecordTime
        {
            get { return _operationInfo == null ? 0 : _operationInfo.RecordTime; }
        }

        public int IdxChangeSeed
        {
            get { return _operationInfo == null ? -1 : _operationInfo.SetupInfo.IdxChangeSeed; }
        }

        /// <summary>Both sides' decks and characters as recorded.</summary>
        public virtual void Setup(DisplayDeckListParamData displayDeckListParamData)
        {
            if (_operationInfo == null)
            {
                return;
            }
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            BattleConditionEnemyInfo enemyInfo = _operationInfo.SetupInfo.EnemyInfo;
            dataMgr.SetCurrentEnemyDeckData(CreateEnemyDeckIDList(enemyInfo));
            dataMgr.SetEnemyCharaId(enemyInfo.CharaId);
            dataMgr.SetEnemySleeveId((int)enemyInfo.SleeveId);
        }

        /// <summary>The enemy deck of the record, as card ids.</summary>
        protected abstract List<int> CreateEnemyDeckIDList(BattleConditionEnemyInfo enemyInfo);

        public virtual void RecoveryBeforeMulligan()
        {
        }

        public virtual VfxBase RecoveryMulligan(BattlePlayer battlePlayer, BattleEnemy battleEnemy)
        {
            return NullVfx.GetInstance();
        }

        /// <summary>The names of the skill targets chosen in the record, in the order they were chosen.</summary>
        public virtual string RecoveryPopSkillTargetCardName()
        {
            return _skillTargetNameQueue.Count > 0 ? _skillTargetNameQueue.Dequeue() : "";
        }

        public abstract VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine);

        /// <summary>The recorded operations are all made again: nothing more to replay.</summary>
        protected void EndDataRecovery()
        {
            _needUpdate = false;
            EndDataRecoveryEvent.Call();
        }

        /// <summary>The turn panel shows the running turn again.</summary>
        protected void RecoveryTurnStartPanel()
        {
            BattleManagerBase battleMgr = BattleManagerBase.GetIns();
            if (battleMgr.TurnPanelControl != null)
            {
                BattlePlayerBase turnPlayer = battleMgr.TurnPlayer;
                battleMgr.TurnPanelControl.StartUI(turnPlayer.Turn, turnPlayer.CurrentEpCount, turnPlayer.IsPlayer);
            }
        }

        /// <summary>Both leaders stand idle again, whatever the replay left them doing.</summary>
        protected void ResetLeaderAnimation(BattlePlayer battlePlayer, BattleEnemy battleEnemy)
        {
            foreach (BattlePlayerBase side in new BattlePlayerBase[] { battlePlayer, battleEnemy })
            {
                Wizard.Battle.View.IClassBattleCardView view = side.Class != null ? side.Class.BattleCardView as Wizard.Battle.View.IClassBattleCardView : null;
                if (view != null && view.ClassCharacter != null)
                {
                    view.ClassCharacter.PlayMotion(ClassCharaPrm.MotionType.idle);
                }
            }
        }

        /// <summary>The rebuilt state of both sides goes to the trace log.</summary>
        protected void Dump(BattlePlayer battlePlayer, BattleEnemy battleEnemy)
        {
            foreach (BattlePlayerBase side in new BattlePlayerBase[] { battlePlayer, battleEnemy })
            {
                LocalLog.AccumulateTraceLog(string.Format("recovered {0}: turn {1} life {2} hand [{3}] field [{4}]",
                    side.IsPlayer ? "player" : "enemy", side.Turn, side.Class != null ? side.Class.Life : 0,
                    string.Join(",", side.HandCardList.ConvertAll(c => c.Index.ToString()).ToArray()),
                    string.Join(",", side.InPlayCards.ConvertAll(c => c.Index.ToString()).ToArray())));
            }
        }

        public abstract VfxBase UpdateRecovery();

        /// <summary>The rebuild failed: the player is told, and the battle is given up.</summary>
        public static void OpenRecoveryFailedDialog()
        {
            failedRecoveryFlag = true;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Data.SystemText.Get("System_0003"));
            dialog.SetText(Data.SystemText.Get("System_0005"));
            dialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
        }

        /// <summary>A new battle starts with no failed rebuild behind it.</summary>
        public static void ResetFailedRecoveryFlag()
        {
            failedRecoveryFlag = false;
        }
    }
}
