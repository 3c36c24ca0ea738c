namespace Wizard.Battle.Phase
{
    /// <summary>The phases of a realtime battle: loading, opening, the mulligan of both sides, the turns, the result.</summary>
    public class NetworkBattlePhaseCreator : IPhaseCreator
    {
        protected readonly NetworkBattleManagerBase _battleMgr;

        public NetworkBattlePhaseCreator(NetworkBattleManagerBase battleMgr)
        {
            _battleMgr = battleMgr;
        }

        public IPhase CreateFirstPhase()
        {
            return new LoadingPhase(_battleMgr);
        }

        public virtual IPhase CreateOpeningPhase()
        {
            return new OpeningPhase(_battleMgr, CreateMulliganPhase);
        }

        public virtual IPhase CreateMulliganPhase()
        {
            return new NetworkMulliganPhase(_battleMgr);
        }

        public IPhase CreateMainPhase()
        {
            return new NetworkMainPhase(_battleMgr);
        }

        public IResultPhase CreateResultPhase(bool winnerIsPlayer)
        {
            return new ResultPhase(_battleMgr, winnerIsPlayer);
        }
    }

    /// <summary>The phases of a watched battle: as the players', with both sides' mulligans coming as messages.</summary>
    public class NetworkWatchBattlePhaseCreator : NetworkBattlePhaseCreator
    {
        public NetworkWatchBattlePhaseCreator(NetworkWatchBattleMgr battleMgr) : base(battleMgr)
        {
        }
    }

    /// <summary>A realtime battle rebuilt after its mulligan: the opening waits for the rebuild, then the turns go on.</summary>
    public class RecoveryNetworkBattleMainPhaseCreator : NetworkBattlePhaseCreator
    {
        public RecoveryNetworkBattleMainPhaseCreator(NetworkBattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override IPhase CreateOpeningPhase()
        {
            return new RecoveryAfterMulliganPhase(_battleMgr, CreateMainPhase);
        }
    }

    /// <summary>A realtime battle rebuilt before its mulligan was done: the mulligan goes on once rebuilt.</summary>
    public class RecoveryNetworkBattleMulliganPhaseCreator : NetworkBattlePhaseCreator
    {
        public RecoveryNetworkBattleMulliganPhaseCreator(NetworkBattleManagerBase battleMgr) : base(battleMgr)
        {
        }

        public override IPhase CreateOpeningPhase()
        {
            return new RecoveryNetworkBeforeSubmitMulliganPhase(_battleMgr, CreateMulliganPhase);
        }
    }
}
