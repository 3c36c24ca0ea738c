using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>The leaders face each other; then the opening hands are dealt.</summary>
    public class OpeningPhase : PhaseBase
    {
        private readonly System.Func<IPhase> _createNext;

        public OpeningPhase(BattleManagerBase battleMgr, System.Func<IPhase> createNext) : base(battleMgr)
        {
            _createNext = createNext;
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return GoTo(_createNext());
        }
    }
}
