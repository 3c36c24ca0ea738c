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

    /// <summary>
    /// A realtime battle rebuilt after its mulligan: each side makes its opening hand again (both
    /// decks are made from the seed) and the record's swaps and turns are played on it, as the
    /// battle's start played them.
    /// </summary>
    public class RecoveryNetworkBattleMainPhaseCreator : NetworkBattlePhaseCreator
    {
        public RecoveryNetworkBattleMainPhaseCreator(NetworkBattleManagerBase battleMgr) : base(battleMgr)
        {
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
