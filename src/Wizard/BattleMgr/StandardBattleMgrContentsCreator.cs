/*
 * Default contents for a single battle without recovery: a NullRecoveryManager, a fresh resource
 * and vfx manager, and a random seed. Tutorial creators derive from it and replace only the phase
 * creator through the virtual CreatePhaseCreator.
 */
namespace Wizard.BattleMgr
{
    using System;
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;
    using Wizard.Battle.Resource;
    using Wizard.Battle.View.Vfx;

    public class StandardBattleMgrContentsCreator : IBattleMgrContentsCreator
    {
        public StandardBattleMgrContentsCreator(IRecoveryRecordManager recoveryRecordManager)
        {
            // The seed is drawn once per creator, so every read of RandomSeed returns the same
            // non-negative value.
            this.RandomSeed = new Random().Next();
            this.RecoveryManager = new NullRecoveryManager();
            this.RecoveryRecordManager = recoveryRecordManager;
        }

        public IBattleResourceMgr CreateResourceMgr() => 
            new BattleResourceMgr();

        public virtual IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr) => 
            new SingleBattlePhaseCreator(battleMgr);

        public VfxMgr CreateVfxMgr() => 
            new VfxMgr();

        public int RandomSeed { get; private set; }

        public IRecoveryManager RecoveryManager { get; private set; }

        public IRecoveryRecordManager RecoveryRecordManager { get; private set; }
    }
}
