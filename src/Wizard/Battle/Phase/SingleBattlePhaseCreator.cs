/*
 * Builds the chain of phases for a battle against the computer. Loading comes first, then opening,
 * mulligan and main, with the result phase built on its own from the winner. Each phase is given
 * the factory method of the phase after it, so it builds its successor only when it ends. The
 * opening and mulligan factories are virtual, so a subclass can replace either one and keep the
 * rest of the chain.
 */
using Wizard.Battle.Mulligan;

namespace Wizard.Battle.Phase
{
    /// <summary>The phases of a battle against the computer: loading, opening, mulligan, turns, result.</summary>
    public class SingleBattlePhaseCreator : IPhaseCreator
    {
        protected readonly BattleManagerBase _battleMgr;

        public SingleBattlePhaseCreator(BattleManagerBase battleMgr)
        {
            _battleMgr = battleMgr;
        }

        public IPhase CreateFirstPhase()
        {
            return new LoadingPhase(_battleMgr);
        }

        public virtual IPhase CreateOpeningPhase()
        {
            // The delegate is bound to the virtual CreateMulliganPhase, so an override in a
            // subclass is the one the opening phase calls.
            return new OpeningPhase(_battleMgr, CreateMulliganPhase);
        }

        public virtual IPhase CreateMulliganPhase()
        {
            // Uses the battle manager's single-battle mulligan manager and passes CreateMainPhase
            // as the next step.
            return new MulliganPhase(_battleMgr, _battleMgr.SingleMulliganMgr, CreateMainPhase);
        }

        public IPhase CreateMainPhase()
        {
            return new MainPhase(_battleMgr);
        }

        public IResultPhase CreateResultPhase(bool winnerIsPlayer)
        {
            return new ResultPhase(_battleMgr, winnerIsPlayer);
        }
    }
}
