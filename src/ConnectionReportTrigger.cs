using Wizard;

/// <summary>
/// Reports the state of a realtime battle's connection to the trace log, as the battle starts and
/// again when a rebuilt battle goes live, so both sides' checks begin from a known state.
/// </summary>
public static class ConnectionReportTrigger
{
    public static void ConnectionReport(NetworkBattleManagerBase battleMgr)
    {
        RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
        if (agent == null)
        {
            LocalLog.AccumulateTraceLog("connection report: no agent");
            return;
        }
        LocalLog.AccumulateTraceLog(string.Format("connection report: open {0} player {1} opponent {2} status {3} recovery {4}",
            agent.IsOpen(),
            agent.PlayerNetworkStatus != null ? agent.PlayerNetworkStatus.CurrentState.ToString() : "-",
            agent.OpponentNetworkStatus != null ? agent.OpponentNetworkStatus.CurrentState.ToString() : "-",
            agent.CurrentMatchingStatus, battleMgr != null && battleMgr.IsRecovery));
    }
}
