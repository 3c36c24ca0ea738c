namespace Wizard.Battle.Phase
{
    /// <summary>The tutorial that teaches the mulligan keeps the whole flow of a battle.</summary>
    public class WithMulliganTutorialPhaseCreator : SingleBattlePhaseCreator
    {
        public WithMulliganTutorialPhaseCreator(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        /// <summary>
        /// The mulligan with its screen (whose opening and submit button the tutorial's steps use),
        /// the tutorial's first turn set up as it begins: the script's first steps are the mulligan's.
        /// </summary>
        public override IPhase CreateMulliganPhase()
        {
            _battleMgr.SingleMulliganMgr.InitMulligan(GameMgr.GetIns().GetGameObjMgr().AddUIContainerChildPrefab("Prefab/UI/MulliganInfo").GetComponent<MulliganInfoControl>(), _battleMgr.BattlePlayer.PlayerBattleView);
            ((Wizard.Battle.Tutorial.TutorialBattleMgrBase)_battleMgr).SetupNextTurnActions();
            return base.CreateMulliganPhase();
        }
    }
}
