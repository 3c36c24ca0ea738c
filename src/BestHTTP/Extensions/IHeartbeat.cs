/*
 * Declares one callback that takes a TimeSpan named dif on a heartbeat update.
 */
using System;

namespace BestHTTP.Extensions
{
	public interface IHeartbeat
	{
		void OnHeartbeatUpdate(TimeSpan dif);
	}
}
