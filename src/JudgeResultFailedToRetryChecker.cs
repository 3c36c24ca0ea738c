/*
 * On each interval check, once the seconds since startTick reach 35, raises OnRetry and stops
 * itself, so the event fires once per start.
 */
using System;
using UnityEngine;

public class JudgeResultFailedToRetryChecker : NetworkBattleIntervalCheckerBase {

    public event Action OnRetry;

    const int JUDGE_RESULT_RETRY_TIMER = 35;

    public override void StopChecker() {
        base.StopChecker();
    }

    protected override void IntervalCheck() {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= JUDGE_RESULT_RETRY_TIMER) {
            if (OnRetry != null) OnRetry();
            StopChecker();
        }
    }
}
