using System;
using System.Globalization;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The time left until an end time the server gave, counted from the server's time at the
	/// answer and the time passed on this device since.
	/// </summary>
	public class RemainTime
	{
		private const int SECONDS_PER_MINUTE = 60;
		private const int SECONDS_PER_HOUR = 3600;
		private const int SECONDS_PER_DAY = 86400;
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private readonly double _endUnixTime;
		private readonly double _serverTime;
		private readonly float _realtimeAtServerTime;

		/// <summary>endTime as the server writes times ("yyyy-MM-dd HH:mm:ss", UTC), or in Unix seconds.</summary>
		public RemainTime(string endTime, double serverTime)
		{
			_serverTime = serverTime;
			_realtimeAtServerTime = Time.realtimeSinceStartup;
			double unix;
			DateTime end;
			if (double.TryParse(endTime, NumberStyles.Float, CultureInfo.InvariantCulture, out unix))
			{
				_endUnixTime = unix;
			}
			else if (DateTime.TryParse(endTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out end))
			{
				_endUnixTime = (end - UNIX_EPOCH).TotalSeconds;
			}
			else
			{
				_endUnixTime = serverTime;
			}
		}

		/// <summary>The server's time now.</summary>
		public double NowUnixTime
		{
			get { return _serverTime + (Time.realtimeSinceStartup - _realtimeAtServerTime); }
		}

		/// <summary>Whole seconds left; 0 once the end has passed.</summary>
		public int Second
		{
			get { return (int)Math.Max(0, Math.Floor(_endUnixTime - NowUnixTime)); }
		}

		/// <summary>The time left in days, else hours, else minutes, with the common texts.</summary>
		public string GetShowText()
		{
			return GetShowText("Common_RemainDay", "Common_RemainHour", "Common_RemainMinute");
		}

		/// <summary>The time left in days, else hours, else minutes (at least 1), with the given texts.</summary>
		public string GetShowText(string dayTextId, string hourTextId, string minuteTextId)
		{
			int second = Second;
			if (second >= SECONDS_PER_DAY)
			{
				return SystemText.Get(dayTextId, (second / SECONDS_PER_DAY).ToString());
			}
			if (second >= SECONDS_PER_HOUR)
			{
				return SystemText.Get(hourTextId, (second / SECONDS_PER_HOUR).ToString());
			}
			return SystemText.Get(minuteTextId, Math.Max(1, second / SECONDS_PER_MINUTE).ToString());
		}
	}
}
