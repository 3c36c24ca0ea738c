using Wizard.Battle.Mulligan;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// Both sides draw their opening hand; the phase waits for the player to choose the cards to
    /// put back, swaps them, and goes on to the turns.
    /// </summary>
    public class MulliganPhase : PhaseBase
    {
        private readonly MulliganMgrBase _mulliganMgr;
        private readonly System.Func<IPhase> _createNext;
        private bool _isSubmitted;

        public MulliganPhase(BattleManagerBase battleMgr, MulliganMgrBase mulliganMgr, System.Func<IPhase> createNext) : base(battleMgr)
        {
            _mulliganMgr = mulliganMgr;
            _createNext = createNext;
        }

        public override VfxBase Setup()
        {
            _battleMgr.OnSubmitMulligan += Submit;
            return _mulliganMgr.MulliganStartDraw(_battleMgr.IsFirst, new SkillProcessor());
        }

        private void Submit()
        {
            _battleMgr.VfxMgr.RegisterSequentialVfx(_mulliganMgr.Submit(_battleMgr));
            _isSubmitted = true;
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return _isSubmitted ? new VfxWith<IPhase>(_mulliganMgr.CompleteMulligan(_battleMgr), _createNext()) : Stay();
        }

        public override VfxBase Teardown()
        {
            _battleMgr.OnSubmitMulligan -= Submit;
            return NullVfx.GetInstance();
        }
    }
}
