using System;

/// <summary>
/// Watches that the side whose turn it is ends it in time: past the limit the turn counts as
/// abandoned and OnNotTurnEndLose fires once.
/// </summary>
public class NotTurnEndToLoseChecker : NetworkBattleIntervalCheckerBase
{
    /// <summary>The turn's time and the grace for its end to arrive, in seconds.</summary>
    private const float NOT_TURN_END_LIMIT = 125f;

    protected readonly NetworkBattleManagerBase _networkBattleMgr;

    public event Action OnNotTurnEndLose;

    public NotTurnEndToLoseChecker(NetworkBattleManagerBase manager)
    {
        _networkBattleMgr = manager;
    }

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        // A lost connection is judged by the disconnect checkers, not here.
        if (_networkBattleMgr.disconnectToLoseChecker != null && _networkBattleMgr.disconnectToLoseChecker.IsDisconnect())
        {
            return;
        }
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= NOT_TURN_END_LIMIT)
        {
            StopChecker();
            OnNotTurnEndLose?.Invoke();
        }
    }
}
