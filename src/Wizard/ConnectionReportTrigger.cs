namespace Wizard
{
	/// <summary>
	/// Starts the connection check of a battle against the computer, at its opening and again
	/// when a rebuilt battle resumes; a battle still being rebuilt waits for the second.
	/// </summary>
	public static class ConnectionReportTrigger
	{
		public static void ConnectionReport(NetworkBattleManagerBase battleMgr)
		{
			RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
			if (battleMgr == null || battleMgr.IsRecovery || agent == null || !agent.IsOpen())
			{
				return;
			}
			agent.StartGungnir();
		}
	}
}
