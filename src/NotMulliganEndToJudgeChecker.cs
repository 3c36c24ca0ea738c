using System;

/// <summary>
/// Watches that both sides finish the mulligan in time: past the limit the battle is judged
/// (OnNotMulliganEnd fires once).
/// </summary>
public class NotMulliganEndToJudgeChecker : NetworkBattleIntervalCheckerBase
{
    /// <summary>The mulligan's time and the grace for the swap to arrive, in seconds.</summary>
    private const float NOT_MULLIGAN_END_LIMIT = 60f;

    public event Action OnNotMulliganEnd;

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= NOT_MULLIGAN_END_LIMIT)
        {
            StopChecker();
            OnNotMulliganEnd?.Invoke();
        }
    }
}
