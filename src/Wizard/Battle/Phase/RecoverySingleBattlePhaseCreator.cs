using Wizard.Battle.Recovery;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// A battle against the computer rebuilt from its record after the mulligan: the record is
    /// played again operation by operation, then the turns go on where they were.
    /// </summary>
    public class RecoverySingleBattleMainPhaseCreator : SingleBattlePhaseCreator
    {
        protected readonly IRecoveryManager _recoveryManager;

        public RecoverySingleBattleMainPhaseCreator(BattleManagerBase battleMgr, IRecoveryManager recoveryManager) : base(battleMgr)
        {
            _recoveryManager = recoveryManager;
        }

        public override IPhase CreateOpeningPhase()
        {
            return new RecoverySingleBattlePhase(_battleMgr, _recoveryManager);
        }
    }

    /// <summary>A battle against the computer rebuilt before its mulligan was done: the mulligan starts again.</summary>
    public class RecoverySingleBattleMulliganPhaseCreator : SingleBattlePhaseCreator
    {
        protected readonly IRecoveryManager _recoveryManager;

        public RecoverySingleBattleMulliganPhaseCreator(BattleManagerBase battleMgr, IRecoveryManager recoveryManager) : base(battleMgr)
        {
            _recoveryManager = recoveryManager;
        }

        public override IPhase CreateOpeningPhase()
        {
            _recoveryManager.RecoveryBeforeMulligan();
            return base.CreateOpeningPhase();
        }
    }

    /// <summary>Plays the record again (one operation a frame), then the turns go on without a new start.</summary>
    public class RecoverySingleBattlePhase : PhaseBase
    {
        private readonly IRecoveryManager _recoveryManager;

        public RecoverySingleBattlePhase(BattleManagerBase battleMgr, IRecoveryManager recoveryManager) : base(battleMgr)
        {
            _recoveryManager = recoveryManager;
        }

        public override VfxBase Setup()
        {
            return _recoveryManager.Recovery(_battleMgr.BattlePlayer, _battleMgr.BattleEnemy, BattleCoroutine.GetInstance().StartCoroutine);
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            if (!_battleMgr.IsRecovery)
            {
                return GoTo(new ResumedMainPhase(_battleMgr));
            }
            return new VfxWith<IPhase>(_recoveryManager.UpdateRecovery(), this);
        }
    }

    /// <summary>The turns of a rebuilt battle: the running turn goes on, none is started anew.</summary>
    public class ResumedMainPhase : MainPhase
    {
        public ResumedMainPhase(BattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override VfxBase Setup()
        {
            return NullVfx.GetInstance();
        }
    }
}
