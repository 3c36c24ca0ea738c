/*
 * On each interval check, once the seconds since startTick reach 95, raises OnBattleStop and then
 * calls StartChecker instead of stopping.
 */
using System;
using UnityEngine;

public class BattleStopChecker : NetworkBattleIntervalCheckerBase {

    public event Action OnBattleStop;

    const int JUDGE_RESULT_RETRY_TIMER = 95;

    public override void StopChecker() {
        base.StopChecker();
    }

    protected override void IntervalCheck() {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= JUDGE_RESULT_RETRY_TIMER) {
            if (OnBattleStop != null) OnBattleStop();
            StartChecker();
        }
    }
}
