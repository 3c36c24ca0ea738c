/*
 * Tracks consecutive daily logins in player prefs by comparing short-date strings. Init loads the
 * count and last date. RecordNow then extends the streak when the last login was yesterday,
 * ignores a repeat on the same day, or restarts it at 1, and it saves each change.
 */
using System;
using System.Collections.Generic;
using Wizard;

public class NgPushLoginCheckProc
{
	private int loginTimes;

	private string lastLoginTime;

	private const int MAXIMUM_NOTICE_DAY = 7;

	private List<DateTime> loginDate = new List<DateTime>();

	public void Init()
	{
		loginTimes = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.PUSH_LOGIN_TIME);
		lastLoginTime = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.PUSH_LAST_DATE);
	}

	public void ClearRecord()
	{
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PUSH_LOGIN_TIME, 0);
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PUSH_LAST_DATE, string.Empty);
	}

	public bool RecordNow()
	{
		DateTime nowTime = PlayerStaticData.UserTime.GetNowTime();
		DateTime dateTime = nowTime.AddDays(-1.0);
		if (lastLoginTime == dateTime.ToShortDateString())
		{
			loginTimes++;
			// With count 6 and last date yesterday, the count becomes 7 and the method returns
			// true without saving that day.
			if (loginTimes >= 7)
			{
				return true;
			}
			Record(nowTime);
		}
		else
		{
			if (lastLoginTime == nowTime.ToShortDateString())
			{
				return false;
			}
			loginTimes = 1;
			Record(nowTime);
		}
		return false;
	}

	private void Record(DateTime now)
	{
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PUSH_LOGIN_TIME, loginTimes);
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PUSH_LAST_DATE, now.ToShortDateString());
	}
}
