using System;

/// <summary>
/// Watches that the opponent starts its turn once this side's turn ended: past the limit the
/// opponent counts as gone and OnNotTurnStartLose fires once.
/// </summary>
public class NotTurnStartToLoseChecker : NetworkBattleIntervalCheckerBase
{
    private const float NOT_TURN_START_LIMIT = 35f;

    public event Action OnNotTurnStartLose;

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= NOT_TURN_START_LIMIT)
        {
            StopChecker();
            OnNotTurnStartLose?.Invoke();
        }
    }
}
