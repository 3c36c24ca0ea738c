/*
 * Applies a 90-second turn limit to an enemy AI during network play. StartTurnTimer or
 * SetAndStartTurnTimer arms the timer, Update is called with the AI, and StopTurnTimer disarms it.
 * Update also reconnects or disconnects the AI to follow the player's network status.
 */
using System;
using Wizard;

public class AITurnControl
{
	private DateTime _startTime;
	private bool _isStartTimer;

	public AITurnControl()
	{
		_isStartTimer = false;
	}

	public void StartTurnTimer()
	{
		_isStartTimer = true;
		_startTime = Cute.TimeUtil.GetAbsoluteTime();
	}

	public void SetAndStartTurnTimer(DateTime time)
	{
		_isStartTimer = true;
		_startTime = time;
	}

	public void Update(IEnemyAI ai)
	{
		if (ToolboxGame.RealTimeNetworkAgent != null)
		{
			if (ToolboxGame.RealTimeNetworkAgent.PlayerNetworkStatus.IsAlive
			    && !ai.IsConnectNetwork)
			{
				ai.Reconnect();
			}
		}

		// 処理判定
		if (!_isStartTimer || ToolboxGame.RealTimeNetworkAgent == null || !ToolboxGame.RealTimeNetworkAgent.PlayerNetworkStatus.IsAlive)
		{
			// If the timer is armed but there is no agent or the player is gone, a still-connected
			// AI is disconnected and nothing else happens.
			if (_isStartTimer && ai.IsConnectNetwork)
			{
				ai.Disconnect();
			}
			return;
		}
		// Once NetworkUtility.GetTimeSpanSecond of the start ticks reaches 90, stacked actions are
		// cleared first. The turn ends only if none remain afterward.
		if (NetworkUtility.GetTimeSpanSecond(_startTime.Ticks) >= 90)
		{
			if (ai.IsStackAction)
			{
				ai.CleanupStackedAction();
			}
			if (!ai.IsStackAction)
			{
				ai.TurnEnd();
			}
		}
	}

	public void StopTurnTimer()
	{
		_isStartTimer = false;
	}
}
