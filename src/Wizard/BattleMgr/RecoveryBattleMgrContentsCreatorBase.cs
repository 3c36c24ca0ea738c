/*
 * Shared base for creators that rebuild a battle from recovery data. The resource and vfx managers
 * it builds subscribe to RecoveryManager events, so resource loading and effects follow the start
 * and end of data recovery. The seed also comes from the recovery manager.
 */
namespace Wizard.BattleMgr
{
    using System;
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;
    using Wizard.Battle.Resource;
    using Wizard.Battle.View.Vfx;

    public abstract class RecoveryBattleMgrContentsCreatorBase : IBattleMgrContentsCreator
    {
        protected RecoveryBattleMgrContentsCreatorBase(IRecoveryRecordManager recoveryRecordManager)
        {
            this.RecoveryRecordManager = recoveryRecordManager;
        }

        /// <summary>
        /// RecoveryManager must already be set by the derived constructor, because subscribing to
        /// an event on a null manager throws here and in CreateVfxMgr.
        /// </summary>
        public IBattleResourceMgr CreateResourceMgr()
        {
            RecoveryBattleResourceMgr mgr = new RecoveryBattleResourceMgr();
            // Resource loading stays disabled until data recovery ends.
            this.RecoveryManager.OnEndDataRecovery += new Action(mgr.EnableLoadResouce);
            return mgr;
        }

        public abstract IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr);
        public VfxMgr CreateVfxMgr()
        {
            Wizard.Battle.View.RecoveryVfxMgr mgr = new Wizard.Battle.View.RecoveryVfxMgr();
            // The vfx manager is told when recovery starts and when data recovery ends, through
            // two separate subscriptions.
            this.RecoveryManager.OnStartRecovery += new Action(mgr.StartDataRecovery);
            this.RecoveryManager.OnEndDataRecovery += new Action(mgr.EndDataRecovery);
            return mgr;
        }

        public int RandomSeed =>
            this.RecoveryManager.RandomSeed;

        /// <summary>
        /// The setter is protected because only derived classes decide which recovery manager to
        /// use.
        /// </summary>
        public IRecoveryManager RecoveryManager { get; protected set; }

        public IRecoveryRecordManager RecoveryRecordManager { get; private set; }
    }
}
