using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A "new" sign of the shop's menu, from the sign master: its id, the place it shows at, its
/// sprite and the period it shows in; the object showing it once it is registered.
/// </summary>
public class SignAppearInfo
{
	public static string configName = "nt_sign_appear";

	public string SignId;
	/// <summary>The place of the menu the sign belongs to (for example "1000201_CardSet").</summary>
	public string PositionKey;
	public string SignName;
	public DateTime StartTime = DateTime.MinValue;
	public DateTime EndTime = DateTime.MaxValue;
	/// <summary>The object showing the sign, set when it is registered.</summary>
	public GameObject SignObj;

	/// <summary>Columns: sign id, place, sprite name, start and end time (UTC; empty for none).</summary>
	public SignAppearInfo(string[] columns)
	{
		int index = 0;
		SignId = columns[index++];
		PositionKey = columns[index++];
		SignName = columns[index++];
		if (columns.Length > index)
		{
			StartTime = ParseTime(columns[index++], DateTime.MinValue);
		}
		if (columns.Length > index)
		{
			EndTime = ParseTime(columns[index++], DateTime.MaxValue);
		}
	}

	private static DateTime ParseTime(string text, DateTime fallback)
	{
		DateTime time;
		return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time) ? time : fallback;
	}

	public bool IsInPeriod(DateTime utcNow)
	{
		return StartTime <= utcNow && utcNow < EndTime;
	}
}
