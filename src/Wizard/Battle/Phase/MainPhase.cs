using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// The turns. The side going first starts; the phase lasts until the battle ends, when the
    /// manager moves on to the result.
    /// </summary>
    public class MainPhase : PhaseBase
    {
        public MainPhase(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override VfxBase Setup()
        {
            return _battleMgr.StartBattle();
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            if (!_battleMgr.IsBattleEnd)
            {
                _battleMgr.UpdateEnemyTurn(dt);
            }
            return Stay();
        }
    }
}
