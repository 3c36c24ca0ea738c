using System;
using Cute;
using Wizard;

/// <summary>
/// Counts how long this side's connection has been down: past the limit the battle is lost
/// (OnBeforeDisconnectLose, then OnDisconnectLose, once). The count stops when it is back.
/// </summary>
public class DisconnectToLoseChecker : NetworkBattleIntervalCheckerBase
{
    private const float DISCONNECT_LOSE_INTERVAL = 90f;

    public event Action OnDisconnectLose;
    public event Action OnBeforeDisconnectLose;

    public DisconnectToLoseChecker()
    {
        RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
        if (agent != null && agent.PlayerNetworkStatus != null)
        {
            agent.PlayerNetworkStatus.OnDisconnect += () => StartCheckerIfNotStarted();
            agent.PlayerNetworkStatus.OnOffLine += () => StartCheckerIfNotStarted();
            agent.PlayerNetworkStatus.OnAlive += FinishChecker;
        }
    }

    /// <summary>Whether the connection is down and being counted.</summary>
    public bool IsDisconnect()
    {
        return IsStarted();
    }

    protected override void IntervalCheck()
    {
        base.IntervalCheck();
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= DISCONNECT_LOSE_INTERVAL)
        {
            StopChecker();
            OnBeforeDisconnectLose.Call();
            OnDisconnectLose.Call();
        }
    }
}
