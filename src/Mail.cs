using System;
using Cute;
using Wizard;

/// <summary>
/// The present box's texts.
/// </summary>
public partial class Mail
{
	/// <summary>
	/// How long a present can still be received before its limit (unix time): in days, hours
	/// or minutes, the largest that is not zero; a limit passed gives no time.
	/// </summary>
	public static string GetTimeLeft(long limitUnixTime)
	{
		TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, limitUnixTime - TimeUtil.GetTimeStamp(true)));
		if (span.TotalDays >= 1)
		{
			return Data.SystemText.Get("Mail_TimeLeft_Days", (int)span.TotalDays);
		}
		if (span.TotalHours >= 1)
		{
			return Data.SystemText.Get("Mail_TimeLeft_Hours", (int)span.TotalHours);
		}
		return Data.SystemText.Get("Mail_TimeLeft_Minutes", (int)span.TotalMinutes);
	}
}
