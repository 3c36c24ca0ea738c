using System;
using System.Globalization;

namespace Wizard
{
	/// <summary>
	/// Turns the server's UTC times into the player's local time and into text.
	/// </summary>
	public static class ConvertTime
	{
		public enum FORMAT
		{
			TIME_DATE_LONG,
			TIME_DATE_SHORT,
			DATE_SHORT,
			YEAR_MONTH,
		}

		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static string FormatText(FORMAT format)
		{
			switch (format)
			{
				case FORMAT.TIME_DATE_LONG: return "yyyy/MM/dd HH:mm";
				case FORMAT.TIME_DATE_SHORT: return "MM/dd HH:mm";
				case FORMAT.DATE_SHORT: return "yyyy/MM/dd";
				default: return "yyyy/MM";
			}
		}

		/// <summary>
		/// A UTC time given as text ("yyyy-MM-dd HH:mm:ss").
		/// </summary>
		private static DateTime ParseUtc(string utcText)
		{
			return DateTime.SpecifyKind(DateTime.Parse(utcText, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}

		public static DateTime ToLocalByDateTime(string utcText)
		{
			return ParseUtc(utcText).ToLocalTime();
		}

		public static DateTime ToLocalByDateTime(DateTime utc)
		{
			return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
		}

		public static string ToLocal(string utcText, FORMAT format)
		{
			return ToLocalByDateTime(utcText).ToString(FormatText(format), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A time as local time text; a UTC time (kind Utc) is turned into local time first.
		/// </summary>
		public static string ToLocal(DateTime time, FORMAT format)
		{
			if (time.Kind == DateTimeKind.Utc)
			{
				time = time.ToLocalTime();
			}
			return time.ToString(FormatText(format), CultureInfo.InvariantCulture);
		}

		public static string ToLocal(DateTime begin, DateTime end, FORMAT format)
		{
			return ToLocal(begin, format) + " - " + ToLocal(end, format);
		}

		public static DateTime UnixTimeToDateTime(long unixTime)
		{
			return UNIX_EPOCH.AddSeconds(unixTime);
		}

		public static long DateTimeToUnixTime(DateTime utc)
		{
			return (long)(DateTime.SpecifyKind(utc, DateTimeKind.Utc) - UNIX_EPOCH).TotalSeconds;
		}

		public static long DateTimeToUnixTime(string utcText)
		{
			return DateTimeToUnixTime(ParseUtc(utcText));
		}

		/// <summary>
		/// How long ago a local time was: in days, hours or minutes, the largest that is not zero.
		/// </summary>
		public static string DateTimeToAgoText(DateTime localTime)
		{
			TimeSpan span = DateTime.Now - localTime;
			if (span.TotalDays >= 1)
			{
				return SystemText.Get("Time_Ago_Days", (int)span.TotalDays);
			}
			if (span.TotalHours >= 1)
			{
				return SystemText.Get("Time_Ago_Hours", (int)span.TotalHours);
			}
			return SystemText.Get("Time_Ago_Minutes", Math.Max(0, (int)span.TotalMinutes));
		}
	}
}
