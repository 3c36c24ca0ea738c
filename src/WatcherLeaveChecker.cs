/*
 * Interval checker for a watched battle. After 95 seconds from startTick, it raises OnDisp, sets
 * isDisp and stops, but only when the watch manager has no disconnect dialog. SetBattleMgr must be
 * called before the interval is reached, because the check reads WatchBattleMgr.
 */
using System;
using Cute;
using UniRx;
using UnityEngine;

public class WatcherLeaveChecker : NetworkBattleIntervalCheckerBase
{
    public event Action OnDisp;
    public event Action OnErase;

    const float DISP_LEAVE_INTERVAL = 95;
    public bool isDisp;

    NetworkWatchBattleMgr WatchBattleMgr;

    public void EraseDisp()
    {
        if (isDisp == true)
        {
            OnErase.Call();
            isDisp = false;
        }
    }

    protected override void IntervalCheck()
    {
        base.IntervalCheck();

        if (NetworkUtility.GetTimeSpanSecond(startTick) >= DISP_LEAVE_INTERVAL)
        {
            // While a disconnect dialog is open the checker is not stopped, so the check repeats
            // on later ticks.
            if (WatchBattleMgr.disconnectDialog == null)
            {
                OnDisp.Call();
                isDisp = true;
                StopChecker();
            }
        }
    }

    public override void FinishChecker()
    {
        base.FinishChecker();
        // This hides the leave display after the base finish if it is shown, and does nothing
        // otherwise.
        EraseDisp();
    }

    public void SetBattleMgr(NetworkWatchBattleMgr battleMgr)
    {
        WatchBattleMgr = battleMgr;
    }
}
