/*
 * Bit flags that choose which statistics to query. All is 255, which sets every bit of the byte.
 */
using System;

namespace BestHTTP.Statistics
{
	[Flags]
	public enum StatisticsQueryFlags : byte
	{
		Connections = 1,
		Cache = 2,
		Cookies = 4,
		All = 255
	}
}
