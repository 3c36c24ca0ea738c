/*
 * Builds the same battle manager contents as the standard single-battle creator, except that its
 * phase creator is a MidBattleTutorialPhaseCreator for the given manager.
 */
namespace Wizard.BattleMgr
{
    using Wizard.Battle.Phase;
    using Wizard.Battle.Recovery;

    public class MidBattleTutorialBattleMgrContentsCreator : StandardBattleMgrContentsCreator
    {
        public MidBattleTutorialBattleMgrContentsCreator(IRecoveryRecordManager recoveryRecordManager) : base(recoveryRecordManager)
        {
        }

        public override IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr) => 
            new MidBattleTutorialPhaseCreator(battleMgr);
    }
}
