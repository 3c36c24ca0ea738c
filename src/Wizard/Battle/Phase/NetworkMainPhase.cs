using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// The turns of a realtime battle. The battle manager starts them (StartBattle) once both
    /// mulligans are done; the opponent's turns are played by its messages, so nothing runs here.
    /// </summary>
    public class NetworkMainPhase : PhaseBase
    {
        public NetworkMainPhase(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return Stay();
        }
    }
}
