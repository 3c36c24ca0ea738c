/*
 * Exposes a single manager that survives scene loads and passes push and local-alarm requests to
 * native Android classes through static Java calls, and keeps the player's push opt-in setting in
 * step with a server. Most public methods open a fresh Java class handle, make one static call
 * with their arguments boxed in order, and return the native result unchanged. Init waits one
 * frame, then fills the weekday table and, when a device id is held, subscribes it with the stored
 * opt-in flag. ChangePushStatus writes a new flag locally only after the server accepts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class NgPushMgr : MonoBehaviour
{
	public enum PushTimeStyle
	{
		Once,
		MonthRepeat,
		MonthRepeatBackwards,
		WeekRepeat,
		SecondsDelay,
		LaterUnixTime
	}

	private const string FuncNgPushGetServiceType = "getServiceType";

	private const string FuncNgPushGetDeviceId = "getDevId";

	private const string FuncNgPushEnableVibrate = "enableVibrate";

	private const string FuncNgPushEnableReatProtect = "enableRepeatProtect";

	private const string FuncNgPushEnableSound = "enableSound";

	private const string FuncNgPushNewAlarm = "newAlarm";

	private const string FuncNgPushSetAlarmTime = "setAlarmTime";

	private const string FuncNgPushSetWeekRepeat = "setWeekRepeat";

	private const string FuncNgPushSetMonthRepeat = "setMonthRepeat";

	private const string FuncNgPushSetMonthRepeatBackwards = "setMonthRepeatBackwards";

	private const string FuncNgPushSetOnce = "setOnce";

	private const string FuncNgPushSetOnceUnixTime = "setOnceUnixtime";

	private const string FuncNgPushSetOnceLater = "setOnceLater";

	private const string FuncNgPushStartAlarm = "startAlarm";

	private const string FuncNgPushStopPush = "stopPush";

	private const string FuncNgPushRemoveAlarm = "removeAlarm";

	private const string FuncNgPushRemoveAllAlarm = "removeAllAlarms";

	private const string FuncNgPushGetAllAlarms = "getAllAlarms";

	private const string FuncNgInitRequestUrl = "initRequestUrl";

	private const string FuncNgRequestForInterface = "requestForInterface";

	private const string FuncNgGetTimeStamp = "getTimeStamp";

	private const string FuncNgUrlEncode = "urlEncode";

	private const string FuncMonthDay = "MONTH_DAY";

	private const string FuncMonthDayRange = "MONTH_DAY_RANGE";

	private const string FuncIsAccesable = "isNotificationEnabled";

	/// <summary>
	/// Public callback slot; nothing in this class invokes it.
	/// </summary>
	public Action<string> asyncCallback;

	/// <summary>
	/// Device id that Subscribe sends; it starts empty, and while it is empty Subscribe sends
	/// nothing.
	/// </summary>
	private string devId = string.Empty;

	private bool mEnableDebug = true;

	/// <summary>
	/// Backing field for instance, filled on first access.
	/// </summary>
	private static NgPushMgr mInstance;

	/// <summary>
	/// Handle to the native constants class, created on first use and kept rather than disposed
	/// after each call.
	/// </summary>
	private static AndroidJavaClass mPushConstants;

	public Dictionary<string, int> weekMapping = new Dictionary<string, int>();

	/// <summary>
	/// Reuses an existing object named _NgPushMgr if one is found, otherwise creates it; either way
	/// it marks the object to survive scene loads and gets or adds this component, so callers share
	/// one manager.
	/// </summary>
	public static NgPushMgr instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject gameObject = GameObject.Find("_NgPushMgr");
				if (gameObject == null)
				{
					gameObject = new GameObject("_NgPushMgr");
				}
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				mInstance = MonoUtils.CheckComponent<NgPushMgr>(gameObject);
			}
			return mInstance;
		}
	}

	public static AndroidJavaClass pushConstants
	{
		get
		{
			if (mPushConstants == null)
			{
				mPushConstants = new AndroidJavaClass("com.zenvalor.push.utils.PushConstants");
			}
			return mPushConstants;
		}
	}

	/// <summary>
	/// Runs Co_Init as a coroutine on this object, so the object must be active for setup to
	/// happen.
	/// </summary>
	public void Init()
	{
		StopCoroutine(Co_Init());
		StartCoroutine(Co_Init());
	}

	private IEnumerator Co_Init()
	{
		// Defers setup by one frame, so the weekday table and the subscription happen after the
		// code of the current frame.
		yield return null;
		InitWeekMapping();
		Subscribe();
	}

	/// <summary>
	/// Reading instance here makes the singleton resolve as soon as a copy of this component wakes.
	/// </summary>
	private void Awake()
	{
		instance.ToString();
	}

	/// <summary>
	/// Registers devId with the server along with the stored opt-in flag; success does nothing
	/// further, while failure clears the title screen's game setup if a TitleUI exists.
	/// </summary>
	private void Subscribe()
	{
		if (!string.IsNullOrEmpty(devId))
		{
			int value = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION);
			NgPushSubscribeTask ngPushSubscribeTask = new NgPushSubscribeTask();
			ngPushSubscribeTask.SetParam(devId, value);
			StartCoroutine(global::Cute.Toolbox.NetworkManager.Connect(ngPushSubscribeTask, delegate
			{
			}, delegate
			{
				TitleUI titleUI = global::Cute.Toolbox.TitleUI;
				if (titleUI != null)
				{
					titleUI.ClearGameSetup();
				}
			}, null, true, false, true, true));
		}
	}

	/// <summary>
	/// Returns false unconditionally, so NgPushTitleProc always takes its not-accessible path.
	/// </summary>
	public bool IsPushNotificationAccesable()
	{
		return false;
	}

	/// <summary>
	/// Example: stored 1 and isOpen 0 sends a request; on success the stored value becomes 0 and
	/// result gets 0, and on failure the store is unchanged and result gets 1. Equal values skip
	/// the network and report the current value at once. result may be null.
	/// </summary>
	public void ChangePushStatus(int isOpen, Action<int> result)
	{
		int current = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION);
		if (current != isOpen)
		{
			NgPushPushOpenTask ngPushPushOpenTask = new NgPushPushOpenTask();
			ngPushPushOpenTask.SetParam(isOpen);
			StartCoroutine(global::Cute.Toolbox.NetworkManager.Connect(ngPushPushOpenTask, delegate
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION, isOpen);
				result?.Invoke(isOpen);
			}, delegate
			{
				result?.Invoke(current);
			}, null, true, false, true, true));
		}
		else
		{
			result?.Invoke(current);
		}
	}

	/// <summary>
	/// Day values are powers of two, so days combine by addition or OR: workday 31 = 1+2+4+8+16
	/// (Monday to Friday), weekend 96 = 32+64, and everyday 127 sets all seven bits. The table is
	/// filled only while it is empty, so a repeated Init adds no duplicate keys, which Add would
	/// reject with an exception.
	/// </summary>
	private void InitWeekMapping()
	{
		if (weekMapping != null && weekMapping.Count <= 0)
		{
			weekMapping.Add("monday", 1);
			weekMapping.Add("tuesday", 2);
			weekMapping.Add("wednesday", 4);
			weekMapping.Add("thursday", 8);
			weekMapping.Add("friday", 16);
			weekMapping.Add("workday", 31);
			weekMapping.Add("weekend", 96);
			weekMapping.Add("saturday", 32);
			weekMapping.Add("sunday", 64);
			weekMapping.Add("everyday", 127);
		}
	}

	public string GetDeviceId()
	{
		// Each wrapper opens its own class handle in a using block, so the Java reference is
		// released when the call returns.
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.PushManager"))
		{
			return androidJavaClass.CallStatic<string>("getDevId");
		}
	}

	public string GetServiceType()
	{
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.PushManager"))
		{
			return androidJavaClass.CallStatic<string>("getServiceType");
		}
	}

	public void EnableVibrate(bool val)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.PushManager");
		androidJavaClass.CallStatic("enableVibrate", val);
	}

	public void EnableRepeatProtect(bool val)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.PushManager");
		androidJavaClass.CallStatic("enableRepeatProtect", val);
	}

	public void EnableSound(bool val)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.PushManager");
		androidJavaClass.CallStatic("enableSound", val);
	}

	/// <summary>
	/// Creates a native alarm under alarmID; the schedule setters, StartAlarm, StopAlarm and
	/// RemoveAlarm below address it by the same id.
	/// </summary>
	public bool CreateNewAlarm(string alarmID, string title, string msg, string ext)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("newAlarm", new object[4] { alarmID, title, msg, ext });
	}

	/// <summary>
	/// Uses the cached constants handle instead of a per-call one, and returns whatever int the
	/// native side computes for that day.
	/// </summary>
	public int GetMonthDay(int day)
	{
		return pushConstants.CallStatic<int>("MONTH_DAY", new object[1] { day });
	}

	public int GetMonthDayRange(int from, int to)
	{
		return pushConstants.CallStatic<int>("MONTH_DAY_RANGE", new object[2] { from, to });
	}

	public string RequestInterfaceUrl(string requestMethod, string param)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.ma68.NgPushRequest");
		return androidJavaClass.CallStatic<string>("requestForInterface", new object[2] { requestMethod, param });
	}

	public int GetJavaTimeStamp()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.ma68.NgPushRequest");
		return androidJavaClass.CallStatic<int>("getTimeStamp");
	}

	public string GetUrlEncode(string s)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.ma68.NgPushRequest");
		return androidJavaClass.CallStatic<string>("urlEncode", new object[1] { s });
	}

	/// <summary>
	/// Arguments cross in this order; hour, min and sec are passed as given, with no range check on
	/// this side.
	/// </summary>
	public bool SetAlarmTime(string alarmID, int hour, int min, int sec, string timezone)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setAlarmTime", new object[5] { alarmID, hour, min, sec, timezone });
	}

	/// <summary>
	/// The caller counts months from 1, and the native call receives one less, so 12 goes out as 11
	/// and 1 goes out as 0.
	/// </summary>
	public bool SetOnce(string alarmID, int year, int month, int day)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		month--;
		return androidJavaClass.CallStatic<bool>("setOnce", new object[4] { alarmID, year, month, day });
	}

	public bool SetMonthRepeat(string alarmID, int repeat)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setMonthRepeat", new object[2] { alarmID, repeat });
	}

	public bool SetMonthRepeatBackwards(string alarmID, int repeat)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setMonthRepeatBackwards", new object[2] { alarmID, repeat });
	}

	public bool SetWeekRepeat(string alarmID, int repeat)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setWeekRepeat", new object[2] { alarmID, repeat });
	}

	/// <summary>
	/// unixTime stays a long across the bridge, so it is not narrowed to int.
	/// </summary>
	public bool SetOnceUnixTime(string alarmID, long unixTime)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setOnceUnixtime", new object[2] { alarmID, unixTime });
	}

	/// <summary>
	/// second is passed through unchanged, with no check for zero or negative values here.
	/// </summary>
	public bool SetOnceLater(string alarmID, int second)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("setOnceLater", new object[2] { alarmID, second });
	}

	public bool StartAlarm(string alarmID)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("startAlarm", new object[1] { alarmID });
	}

	/// <summary>
	/// Maps to the native stopPush call.
	/// </summary>
	public bool StopAlarm(string alarmID)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("stopPush", new object[1] { alarmID });
	}

	public bool RemoveAlarm(string alarmID)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("removeAlarm", new object[1] { alarmID });
	}

	public bool RemoveAllAlarms()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<bool>("removeAllAlarms");
	}

	/// <summary>
	/// Returns the native string array as marshalled, with no filtering on this side.
	/// </summary>
	public string[] GetAllAlarms()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zenvalor.pushclient.NativePushManager");
		return androidJavaClass.CallStatic<string[]>("getAllAlarms");
	}

	/// <summary>
	/// Empty handler, so any message that reaches it is ignored.
	/// </summary>
	private void OnNgPushCallback(string msg)
	{
	}
}
