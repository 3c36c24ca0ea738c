/*
 * Creates contents for recovering a single-player battle. It is backed by a
 * SingleBattleRecoveryRecordManager and a SingleBattleRecoveryManager that reads the single
 * recovery file in the record directory.
 */
namespace Wizard.BattleMgr
{
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;
    using Wizard.Battle.Resource;

    public class RecoverySingleBattleMgrContentsCreator : RecoveryBattleMgrContentsCreatorBase
    {
        public RecoverySingleBattleMgrContentsCreator() : base(new SingleBattleRecoveryRecordManager())
        {
            // The base leaves RecoveryManager unset, so it is assigned here before any
            // CreateResourceMgr or CreateVfxMgr call subscribes to it.
            string str = OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.SingleRecoveryWrapper;
            base.RecoveryManager = new SingleBattleRecoveryManager(str);
        }

        public override IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr)
        {
            // With mulligan info recorded, recovery resumes at the main phase. Otherwise it starts
            // from the mulligan.
            if (base.RecoveryManager.HasMulliganInfo)
            {
                return new RecoverySingleBattleMainPhaseCreator(battleMgr, base.RecoveryManager);
            }
            return new RecoverySingleBattleMulliganPhaseCreator(battleMgr, base.RecoveryManager);
        }

        /// <summary>
        /// Casts back to the concrete manager the constructor assigned.
        /// </summary>
        public SetupConditionInfo GetSetupConditionInfo() => 
            ((SingleBattleRecoveryManager) base.RecoveryManager).GetSetupConditionInfo();
    }
}
