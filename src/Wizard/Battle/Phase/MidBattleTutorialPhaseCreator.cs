namespace Wizard.Battle.Phase
{
    /// <summary>A tutorial that starts in the middle of a battle: no mulligan, straight to the turns.</summary>
    public class MidBattleTutorialPhaseCreator : StandardTutorialPhaseCreator
    {
        public MidBattleTutorialPhaseCreator(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }
    }
}
