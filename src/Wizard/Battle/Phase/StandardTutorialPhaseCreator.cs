namespace Wizard.Battle.Phase
{
    /// <summary>The tutorial deals its own hands, so its opening goes straight to the turns.</summary>
    public class StandardTutorialPhaseCreator : SingleBattlePhaseCreator
    {
        public StandardTutorialPhaseCreator(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override IPhase CreateOpeningPhase()
        {
            return new OpeningPhase(_battleMgr, CreateMainPhase);
        }
    }
}
