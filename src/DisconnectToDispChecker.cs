using System;
using Cute;
using Wizard;

/// <summary>
/// Shows that this side's connection is lost: once it has been down a moment, OnDisp fires (the
/// panel shows, touches stop); when it is back, OnErase fires.
/// </summary>
public class DisconnectToDispChecker : NetworkBattleIntervalCheckerBase
{
    private const float DISP_INTERVAL = 3f;

    public bool isDisp;

    public event Action OnDisp;
    public event Action OnErase;

    public DisconnectToDispChecker()
    {
        RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
        if (agent != null && agent.PlayerNetworkStatus != null)
        {
            agent.PlayerNetworkStatus.OnDisconnect += () => StartCheckerIfNotStarted();
            agent.PlayerNetworkStatus.OnOffLine += () => StartCheckerIfNotStarted();
            agent.PlayerNetworkStatus.OnAlive += FinishChecker;
        }
    }

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        if (!isDisp && NetworkUtility.GetTimeSpanSecond(startTick) >= DISP_INTERVAL)
        {
            isDisp = true;
            OnDisp.Call();
        }
    }

    public void EraseDisp()
    {
        if (isDisp)
        {
            isDisp = false;
            OnErase.Call();
        }
    }

    public override void FinishChecker()
    {
        base.FinishChecker();
        EraseDisp();
    }
}
