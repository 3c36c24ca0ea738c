namespace Wizard.Battle.Phase
{
    /// <summary>The tutorial that teaches the mulligan keeps the whole flow of a battle.</summary>
    public class WithMulliganTutorialPhaseCreator : SingleBattlePhaseCreator
    {
        public WithMulliganTutorialPhaseCreator(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }
    }
}
