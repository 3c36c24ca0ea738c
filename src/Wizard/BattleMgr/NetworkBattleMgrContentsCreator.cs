/*
 * Supplies the parts a networked battle manager is built from. It gives a fresh resource and vfx
 * manager, a phase creator chosen by whether the game is watching a battle, and a seed read from
 * network user data. A NullRecoveryManager stands in for recovery, while the passed record manager
 * is kept.
 */
namespace Wizard.BattleMgr
{
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;
    using Wizard.Battle.Resource;
    using Wizard.Battle.View.Vfx;

    public class NetworkBattleMgrContentsCreator : IBattleMgrContentsCreator
    {
        public NetworkBattleMgrContentsCreator(IRecoveryRecordManager recoveryRecordManager)
        {
            this.RecoveryManager = new NullRecoveryManager();
            this.RecoveryRecordManager = recoveryRecordManager;
        }

        public IBattleResourceMgr CreateResourceMgr() => 
            new BattleResourceMgr();

        /// <summary>
        /// The cast has to match the mode. A watched battle needs a NetworkWatchBattleMgr and any
        /// other battle a NetworkBattleManagerBase, or the cast throws InvalidCastException.
        /// </summary>
        public IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr) => 
            !GameMgr.GetIns().IsWatchBattle ? new NetworkBattlePhaseCreator((NetworkBattleManagerBase) battleMgr) : new NetworkWatchBattlePhaseCreator((NetworkWatchBattleMgr) battleMgr);

        public VfxMgr CreateVfxMgr() => 
            new VfxMgr();

        public int RandomSeed =>
            GameMgr.GetIns().GetNetworkUserInfoData().GetRandomSeed();

        public IRecoveryManager RecoveryManager { get; private set; }

        public IRecoveryRecordManager RecoveryRecordManager { get; private set; }
    }
}
