using System.Collections.Generic;
using System.IO;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// Records a battle as it runs, so it can be rebuilt after the app was cut off: the setup goes
    /// to the record first, then each operation of either side (plays, attacks, evolutions, turn
    /// ends, the mulligan). Which recorder (and so which file and format) is the kind's choice.
    /// </summary>
    public abstract class RecoveryRecordManagerBase : IRecoveryRecordManager
    {
        /// <summary>The server's word on a battle left unfinished (the load's BattleRecoveryStatus).</summary>
        public enum BattleRecoveryStatus
        {
            NONE = 0,
            IN_BATTLE = 1,
            IN_RECOVERY = 2,
        }

        public const string SingleRecoveryWrapper = "recovery_single.json";
        public const string NetworkRecoveryWrapper = "recovery_network.json";
        public const string DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME = "recovery_ai_network.json";
        public const string TEMP_SINGLE_RECOVERY_FILE_NAME = "temp_recovery_single.json";

        protected OperationRecorderBase _recorder;
        private BattleManagerBase _hookedBattleMgr;
        private OperateMgr _hookedOperateMgr;

        /// <summary>The recorder of this kind's file.</summary>
        protected abstract OperationRecorderBase CreateRecorder();

        /// <summary>Starts a record: the setup is written, and the battle's operations are recorded from now on.</summary>
        public virtual void SetupRecording(BattleManagerBase battleMgr, DataMgr.BattleType battleType, int randomSeed, int backGroundId, string bgmId = "NONE")
        {
            _recorder = CreateRecorder();
            _recorder.RecordBattleType(battleType);
            _recorder.RecordRandomSeed(randomSeed);
            _recorder.RecordBackGroundId(backGroundId);
            _recorder.RecordBgmId(bgmId);
            RecordSides(GameMgr.GetIns().GetDataMgr());
            _recorder.RecordScenarioInformation();
            HookEvents(battleMgr);
        }

        /// <summary>Both sides' class, character, sleeve, emote and deck, and the computer enemy's settings.</summary>
        protected virtual void RecordSides(DataMgr dataMgr)
        {
            _recorder.RecordClass("player", dataMgr.GetPlayerClassId());
            _recorder.RecordChara("player", dataMgr.GetPlayerCharaId());
            _recorder.RecordSleeve("player", dataMgr.GetPlayerSleeveId());
            _recorder.RecordEmote("player", dataMgr.GetPlayerEmotionId());
            _recorder.RecordDeck("player", 'p', dataMgr.GetCurrentDeckData() ?? new List<int>());
            _recorder.RecordClass("enemy", dataMgr.GetEnemyClassId());
            _recorder.RecordChara("enemy", dataMgr.GetEnemyCharaId());
            _recorder.RecordSleeve("enemy", dataMgr.GetEnemySleeveId());
            _recorder.RecordEmote("enemy", dataMgr.GetEnemyEmotionId());
            _recorder.RecordDeck("enemy", 'e', dataMgr.GetCurrentEnemyDeckData() ?? new List<int>());
            _recorder.RecordEnemyAIDifficulty(dataMgr.m_EnemyAIDifficulty);
            _recorder.RecordEnemyAILogicLevel(dataMgr.m_EnemyAILogicLevel);
            _recorder.RecordEnemyAIMaxLife(dataMgr.m_EnemyAIMaxLife);
            _recorder.RecordEnemyAIDeckId(dataMgr.m_EnemyAIDeckId);
            _recorder.RecordEnemyAIStyleId(dataMgr.m_EnemyAIStyleId);
            _recorder.RecordEnemyAIEmoteId(dataMgr.m_EnemyAIEmoteId);
            _recorder.RecordEnemyAIUseInnerEmote(dataMgr.m_EnemyAIUseInnerEmote);
        }

        /// <summary>The battle's events go to the recorder; a battle already hooked is not hooked twice.</summary>
        private void HookEvents(BattleManagerBase battleMgr)
        {
            if (_hookedBattleMgr != battleMgr)
            {
                _hookedBattleMgr = battleMgr;
                battleMgr.OnStartOpening += isPlayerFirst => Recorder(r => r.RecordStartTurnIsPlayer(isPlayerFirst));
                battleMgr.BattlePlayer.OnRecordingMulligan += (changed, indexes) => Recorder(r => r.RecordPlayerMulliganReplaceCards(changed, indexes));
                battleMgr.BattleEnemy.OnRecordingMulligan += (changed, indexes) => Recorder(r => r.RecordEnemyMulliganReplaceCards(changed, indexes));
                battleMgr.BattlePlayer.OnTurnStartComplete += () => Recorder(r => r.RecordTurnStart());
                battleMgr.BattleEnemy.OnTurnStartComplete += () => Recorder(r => r.RecordTurnStart());
            }
            if (_hookedOperateMgr != battleMgr.OperateMgr)
            {
                _hookedOperateMgr = battleMgr.OperateMgr;
                foreach (bool isPlayer in new[] { true, false })
                {
                    ActionProcessor processor = battleMgr.OperateMgr.GetActionProcessor(isPlayer);
                    processor.OnPlayCard += (card, targets) => Recorder(r => r.RecordPlay(card, card, targets));
                    processor.OnAttack += (attacker, target) => Recorder(r => r.RecordAttack(attacker, target));
                    processor.OnEvolve += (card, targets) => Recorder(r => r.RecordEvolve(card, card, targets));
                }
                battleMgr.OperateMgr.OnTurnEnd += () => Recorder(r => r.RecordTurnEnd());
            }
        }

        private void Recorder(System.Action<OperationRecorderBase> record)
        {
            if (_recorder != null && !RecoveryManagerBase.failedRecoveryFlag)
            {
                record(_recorder);
            }
        }

        public virtual void RecordSkillTarget(IEnumerable<BattleCardBase> targetCards)
        {
            Recorder(r => r.RecordSkillTargets(targetCards));
        }

        /// <summary>The mulligan's start is recorded (its time limit runs from there when rebuilt).</summary>
        public virtual void SetupMulliganStartTimeRecorderEvent(BattleManagerBase battleMgr)
        {
            battleMgr.OnStartOpening += isPlayerFirst => Recorder(r => r.RecordMulliganStart());
        }

        #region record files

        private static string RecordPath(string fileName)
        {
            return OperationRecorderBase.RecordDirectoryPath + fileName;
        }

        public static bool IsExistsSingleRecoveryFile()
        {
            return File.Exists(RecordPath(SingleRecoveryWrapper));
        }

        public static bool IsExistsNetworkRecoveryFile()
        {
            return File.Exists(RecordPath(NetworkRecoveryWrapper));
        }

        public static bool IsExistsAINetworkRecoveryFile()
        {
            return File.Exists(RecordPath(DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME));
        }

        /// <summary>
        /// The kind of the battle left unfinished: a single or AI battle's record says it; a
        /// network battle's is a room's when the server's recovery names a room, a free battle's
        /// when it names that kind, a rank battle's otherwise.
        /// </summary>
        public static DataMgr.BattleType GetRecoveryBattleType()
        {
            if (IsExistsSingleRecoveryFile())
            {
                return new RecoveryOperationInfo(RecordPath(SingleRecoveryWrapper)).BattleType;
            }
            if (IsExistsAINetworkRecoveryFile())
            {
                return new RecoveryOperationInfo(RecordPath(DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME)).BattleType;
            }
            if (IsExistsNetworkRecoveryFile())
            {
                if (Data.BattleRecoveryInfo != null && Data.BattleRecoveryInfo.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.Free)
                {
                    return DataMgr.BattleType.FreeBattle;
                }
                return Data.BattleRecoveryInfo != null && !string.IsNullOrEmpty(Data.BattleRecoveryInfo.roomId) ? DataMgr.BattleType.RoomBattle : DataMgr.BattleType.RankBattle;
            }
            return DataMgr.BattleType.None;
        }

        /// <summary>Every record left behind goes (the battle is over or given up).</summary>
        public static void DeleteRecoveryFile()
        {
            foreach (string fileName in new[] { SingleRecoveryWrapper, NetworkRecoveryWrapper, DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME, TEMP_SINGLE_RECOVERY_FILE_NAME })
            {
                string path = RecordPath(fileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        #endregion
    }

    /// <summary>A battle that is not recorded (tutorials, a battle rebuilt before its log is in).</summary>
    public class NullRecoveryRecordManager : IRecoveryRecordManager
    {
        public void SetupRecording(BattleManagerBase battleMgr, DataMgr.BattleType battleType, int randomSeed, int backGroundId, string bgmId = "NONE")
        {
        }

        public void RecordSkillTarget(IEnumerable<BattleCardBase> targetCards)
        {
        }

        public void SetupMulliganStartTimeRecorderEvent(BattleManagerBase battleMgr)
        {
        }
    }

    /// <summary>
    /// A battle against the computer on this device. A battle being rebuilt records to a temporary
    /// file, which takes the record's place once the rebuild is done.
    /// </summary>
    public class SingleBattleRecoveryRecordManager : RecoveryRecordManagerBase
    {
        protected override OperationRecorderBase CreateRecorder()
        {
            string fileName = IsExistsSingleRecoveryFile() ? TEMP_SINGLE_RECOVERY_FILE_NAME : SingleRecoveryWrapper;
            return new PlainOperationRecorder(OperationRecorderBase.RecordDirectoryPath + fileName);
        }

        public static bool IsExistsTempSingleRecoveryFile()
        {
            return File.Exists(OperationRecorderBase.RecordDirectoryPath + TEMP_SINGLE_RECOVERY_FILE_NAME);
        }

        public static void DeleteTempRecoveryFile()
        {
            string path = OperationRecorderBase.RecordDirectoryPath + TEMP_SINGLE_RECOVERY_FILE_NAME;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>A battle against another player: this side's operations, numbered as they were sent.</summary>
    public class NetworkBattleRecoveryRecordManager : RecoveryRecordManagerBase
    {
        protected override OperationRecorderBase CreateRecorder()
        {
            return new NetworkBattleOperationRecorder(OperationRecorderBase.RecordDirectoryPath + NetworkRecoveryWrapper);
        }
    }

    /// <summary>A realtime battle against the computer: the whole battle, as a single battle's record holds it.</summary>
    public class AINetworkBattleRecoveryRecordManager : RecoveryRecordManagerBase
    {
        private readonly string _fileName;

        public AINetworkBattleRecoveryRecordManager(string fileName)
        {
            _fileName = fileName;
        }

        protected override OperationRecorderBase CreateRecorder()
        {
            return new AINetworkBattleOperationRecorder(OperationRecorderBase.RecordDirectoryPath + _fileName);
        }
    }
}
