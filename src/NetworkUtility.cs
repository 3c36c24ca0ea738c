/*
 * Measures the time elapsed since a stored tick count, treating a stored zero as no timer and
 * returning 0.
 */
using System;

public static class NetworkUtility
{
	//********************************************
	// 時間経過
	//********************************************
	public static int GetTimeSpanSecond(long oldTimer)
	{
		if (oldTimer == 0)
		{
			return 0;
		}

		DateTime time = Cute.TimeUtil.GetAbsoluteTime();

		// Ticks are 100 ns each, so 59,000,000 elapsed ticks give 5.9 seconds, which the int cast
		// truncates to 5.
		long timeSpanTicks = time.Ticks - oldTimer;
		TimeSpan timeSpan = new TimeSpan(timeSpanTicks);
		return (int)timeSpan.TotalSeconds;
	}

	//*******************************************
	// サーバーにタイマーを持たない場合はこっち
	//*******************************************
	public static float GetTimeSpanMilliSecond(long oldTimer)
	{
		if (oldTimer == 0)
		{
			return 0;
		}

		DateTime time = DateTime.Now;

		long timeSpanTicks = time.Ticks - oldTimer;
		TimeSpan timeSpan = new TimeSpan(timeSpanTicks);
		// Returns fractional seconds measured against the local clock; 15,000,000 elapsed ticks
		// give 1.5f.
		return (float)timeSpan.TotalSeconds;
	}
}
