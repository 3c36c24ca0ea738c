using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// A phase that stays until it says which phase comes next. Update returns the phase to go
    /// on with: itself while it lasts.
    /// </summary>
    public abstract class PhaseBase : IPhase
    {
        protected readonly BattleManagerBase _battleMgr;
        protected bool _isPaused;

        protected PhaseBase(BattleManagerBase battleMgr)
        {
            _battleMgr = battleMgr;
        }

        public virtual VfxBase Setup()
        {
            return NullVfx.GetInstance();
        }

        public abstract VfxWith<IPhase> Update(float dt);

        public virtual VfxBase Teardown()
        {
            return NullVfx.GetInstance();
        }

        public void Pause()
        {
            _isPaused = true;
        }

        protected VfxWith<IPhase> Stay()
        {
            return new VfxWith<IPhase>(NullVfx.GetInstance(), this);
        }

        protected VfxWith<IPhase> GoTo(IPhase next)
        {
            return new VfxWith<IPhase>(NullVfx.GetInstance(), next);
        }
    }
}
