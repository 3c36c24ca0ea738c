using System;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>The battle is over; the winner is known and the result is shown.</summary>
    public class ResultPhase : PhaseBase, IResultPhase
    {
        public bool WinnerIsPlayer { get; private set; }

        public event Action OnSetupEnd;

        public ResultPhase(BattleManagerBase battleMgr, bool winnerIsPlayer) : base(battleMgr)
        {
            WinnerIsPlayer = winnerIsPlayer;
        }

        public override VfxBase Setup()
        {
            return InstantVfx.Create(() => OnSetupEnd?.Invoke());
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return Stay();
        }
    }
}
