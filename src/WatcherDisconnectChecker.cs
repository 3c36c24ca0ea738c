using System;
using Cute;

/// <summary>
/// For a watcher: restarted by each message of the watched battle; when none came for a while,
/// the watcher's connection counts as lost and OnDisp fires. EraseDisp takes it back.
/// </summary>
public class WatcherDisconnectChecker : NetworkBattleIntervalCheckerBase
{
    private const float DISP_DISCONNECT_INTERVAL = 95f;

    public bool isDisp;

    public event Action OnDisp;
    public event Action OnErase;

    public void EraseDisp()
    {
        if (isDisp)
        {
            OnErase.Call();
            isDisp = false;
        }
    }

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= DISP_DISCONNECT_INTERVAL)
        {
            OnDisp.Call();
            isDisp = true;
            StopChecker();
        }
    }

    public override void FinishChecker()
    {
        base.FinishChecker();
        EraseDisp();
    }
}
