using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>The first phase: both leaders and decks are made and loaded.</summary>
    public class LoadingPhase : PhaseBase
    {
        private VfxBase _loadVfx;

        public LoadingPhase(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override VfxBase Setup()
        {
            _loadVfx = _battleMgr.SetupBattlePlayers();
            return _loadVfx;
        }

        /// <summary>Stays until the battle is loaded; the opening starts from StartOpening.</summary>
        public override VfxWith<IPhase> Update(float dt)
        {
            return Stay();
        }
    }
}
