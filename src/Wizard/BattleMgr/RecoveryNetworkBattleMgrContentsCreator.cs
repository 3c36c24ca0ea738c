/*
 * Builds the contents for recovering a network battle. The constructor creates a
 * RecoveryController and starts with a NullRecoveryRecordManager. It swaps that for a real record
 * manager only after the controller reports that the recovery log sync has finished. The resource
 * manager and the phase creator both depend on whether the mulligan is already finished, or, in AI
 * network mode, whether mulligan info was recorded.
 */
namespace Wizard.BattleMgr
{
    using System;
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;
    using Wizard.Battle.Resource;
    using Wizard.Battle.View.Vfx;

    public class RecoveryNetworkBattleMgrContentsCreator : IBattleMgrContentsCreator
    {
        public RecoveryNetworkBattleMgrContentsCreator()
        {
            this.RecoveryManager = new NetworkBattleRecoveryManager();
            this.RecoveryRecordManager = new NullRecoveryRecordManager();
            // Outside AI network mode the controller receives null operation info. In AI network
            // mode the path is the record directory joined with the default AI network recovery
            // file name.
            this.RecoveryControllerInstance = new RecoveryController(!GameMgr.GetIns().IsAINetwork ? null : new RecoveryOperationInfo(OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME));
            // After the sync, AI network mode records through the battle manager and other modes
            // record through the real-time network agent.
            this.RecoveryControllerInstance.OnFinishRecoveryLogSync += delegate {
                if (GameMgr.GetIns().IsAINetwork)
                {
                    this.RecoveryRecordManager = new AINetworkBattleRecoveryRecordManager(RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME);
                    BattleManagerBase.GetIns().StartRecoveryRecording();
                }
                else
                {
                    this.RecoveryRecordManager = new NetworkBattleRecoveryRecordManager();
                    ToolboxGame.RealTimeNetworkAgent.StartRecoveryRecording();
                }
            };
        }

        public IBattleResourceMgr CreateResourceMgr()
        {
            // Past the mulligan, a RecoveryBattleResourceMgr is used, and its loading is enabled
            // only when the controller finishes recovering data. Before the mulligan, a plain
            // BattleResourceMgr is used. The condition matches the one in CreatePhaseCreator, so
            // resources and phases agree.
            if (this.RecoveryControllerInstance.IsMariganFinished || (GameMgr.GetIns().IsAINetwork && this.RecoveryControllerInstance.AIBattleRecoveryData.SetupInfo.HasMulliganInfo))
            {
                RecoveryBattleResourceMgr mgr = new RecoveryBattleResourceMgr();
                this.RecoveryControllerInstance.OnFinishRecoveringData += new Action(mgr.EnableLoadResouce);
                return mgr;
            }
            return new BattleResourceMgr();
        }

        public IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr)
        {
            // The manager is flagged as recovering before a phase creator is chosen. The cast
            // requires a NetworkBattleManagerBase.
            battleMgr.IsRecovery = true;
            NetworkBattleManagerBase networkBattleMgr = (NetworkBattleManagerBase) battleMgr;
            if (this.RecoveryControllerInstance.IsMariganFinished || (GameMgr.GetIns().IsAINetwork && this.RecoveryControllerInstance.AIBattleRecoveryData.SetupInfo.HasMulliganInfo))
            {
                return new RecoveryNetworkBattleMainPhaseCreator(networkBattleMgr);
            }
            return new RecoveryNetworkBattleMulliganPhaseCreator(networkBattleMgr);
        }

        public VfxMgr CreateVfxMgr() => 
            new VfxMgr();

        /// <summary>
        /// The seed comes from the stored recovery info, not from network user data.
        /// </summary>
        public int RandomSeed =>
            Data.BattleRecoveryInfo.seed;

        public IRecoveryManager RecoveryManager { get; protected set; }

        public IRecoveryRecordManager RecoveryRecordManager { get; private set; }

        public RecoveryController RecoveryControllerInstance { get; private set; }
    }
}
