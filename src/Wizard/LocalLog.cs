using System;
using System.Collections.Generic;
using System.Text;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The client's trace logs, kept to send to the server: the trace log of what happened, the
	/// last log of the battle in progress (saved, so it outlives a crash), the real-time
	/// connection's log and the check records of battle results.
	/// </summary>
	public static class LocalLog
	{
		public enum TRACELOG_TYPE
		{
			TRACE_ALL_LOG,
			TRACE_LOG,
			TRACE_LAST_LOG,
		}

		public enum RecordType
		{
			CERBERUS,
			HADES,
		}

		// 保存キー
		private const string LAST_TRACE_LOG_KEY = "LOCAL_LOG_LAST_TRACE_LOG";
		private const string CHECK_LOG_KEY = "LOCAL_LOG_CHECK_LOG_";
		private const string LOAD_ERROR_KEY = "LOCAL_LOG_LOAD_ERROR";
		// 保持する最大文字数
		private const int MAX_LOG_LENGTH = 32 * 1024;

		private static StringBuilder _traceLog = new StringBuilder();
		private static StringBuilder _lastTraceLog = new StringBuilder();
		private static StringBuilder _gungnirLog = new StringBuilder();
		private static StringBuilder _disconnectLog = new StringBuilder();
		private static int _lastTraceLogTurn;

		// Gungnir のログを送ったか
		public static bool _isSendGungnirLog;

		private static void Append(StringBuilder log, string text)
		{
			log.Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ').Append(text).Append('\n');
			if (log.Length > MAX_LOG_LENGTH)
			{
				log.Remove(0, log.Length - MAX_LOG_LENGTH);
			}
		}

		public static void AccumulateTraceLog(string text)
		{
			Append(_traceLog, text);
		}

		/// <summary>
		/// The last log is kept in memory until SubmitAccumulateLastTraceLog saves it.
		/// </summary>
		public static void AccumulateLastTraceLog(string text)
		{
			Append(_lastTraceLog, "[turn " + _lastTraceLogTurn + "] " + text);
		}

		public static void SubmitAccumulateLastTraceLog()
		{
			string saved = PlayerPrefs.GetString(LAST_TRACE_LOG_KEY, "") + _lastTraceLog.ToString();
			if (saved.Length > MAX_LOG_LENGTH)
			{
				saved = saved.Substring(saved.Length - MAX_LOG_LENGTH);
			}
			PlayerPrefs.SetString(LAST_TRACE_LOG_KEY, saved);
			PlayerPrefs.Save();
			_lastTraceLog.Length = 0;
		}

		public static void SetLastTraceLogTurn(int turn)
		{
			_lastTraceLogTurn = turn;
		}

		public static void RecordMemoryOnLastTurnLog()
		{
			AccumulateLastTraceLog("memory " + GC.GetTotalMemory(false));
		}

		/// <summary>
		/// A load that failed earlier is written into the last log, once.
		/// </summary>
		public static void RecordFreezeLogIfLoadErrorOccured()
		{
			string error = PlayerPrefs.GetString(LOAD_ERROR_KEY, "");
			if (error.Length == 0)
			{
				return;
			}
			AccumulateLastTraceLog("freeze after load error: " + error);
			SubmitAccumulateLastTraceLog();
			PlayerPrefs.DeleteKey(LOAD_ERROR_KEY);
		}

		public static void RecordCheckLog(RecordType type, bool isWin)
		{
			string key = CHECK_LOG_KEY + type + (isWin ? "_WIN" : "_LOSE");
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}

		public static void InitGungnirLog()
		{
			_gungnirLog.Length = 0;
			_isSendGungnirLog = false;
		}

		public static void AddGungnirLog(string text)
		{
			Append(_gungnirLog, text);
		}

		public static void InitDisconnectLog()
		{
			_disconnectLog.Length = 0;
		}

		public static void ClearTraceLog()
		{
			_traceLog.Length = 0;
		}

		public static void ClearLastLogKey()
		{
			_lastTraceLog.Length = 0;
			PlayerPrefs.DeleteKey(LAST_TRACE_LOG_KEY);
			PlayerPrefs.Save();
		}

		public static void ClearAllLog()
		{
			ClearTraceLog();
			ClearLastLogKey();
			InitGungnirLog();
			InitDisconnectLog();
		}

		private static string SettingLog()
		{
			var log = new StringBuilder();
			log.Append("os=").Append(SystemInfo.operatingSystem).Append('\n');
			log.Append("device=").Append(SystemInfo.deviceModel).Append('\n');
			log.Append("memory=").Append(SystemInfo.systemMemorySize).Append('\n');
			log.Append("version=").Append(Application.version).Append('\n');
			foreach (RecordType type in Enum.GetValues(typeof(RecordType)))
			{
				log.Append(type).Append('=')
					.Append(PlayerPrefs.GetInt(CHECK_LOG_KEY + type + "_WIN", 0)).Append('/')
					.Append(PlayerPrefs.GetInt(CHECK_LOG_KEY + type + "_LOSE", 0)).Append('\n');
			}
			return log.ToString();
		}

		private static string LastLog()
		{
			return PlayerPrefs.GetString(LAST_TRACE_LOG_KEY, "") + _lastTraceLog.ToString();
		}

		private static string TraceLog()
		{
			return _traceLog.ToString() + _gungnirLog.ToString() + _disconnectLog.ToString();
		}

		private static void Send(SendTraceLogTask task, Action onFinished, Action onSuccess)
		{
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) =>
			{
				if (result == NetworkTask.ResultCode.Success && onSuccess != null)
				{
					onSuccess();
				}
				if (onFinished != null)
				{
					onFinished();
				}
			}));
		}

		/// <summary>
		/// Sends the saved last log, if any, and forgets it once the server has it; onFinished runs
		/// after the answer, or at once when there is nothing to send.
		/// </summary>
		public static void SendLastTraceLog(Action onFinished = null)
		{
			string last = LastLog();
			if (last.Length == 0)
			{
				if (onFinished != null)
				{
					onFinished();
				}
				return;
			}
			var task = new SendTraceLogTask(TRACELOG_TYPE.TRACE_LAST_LOG);
			task.SetParameter(last);
			Send(task, onFinished, ClearLastLogKey);
		}

		public static void SendClientInfoTraceLog(Action onFinished)
		{
			var task = new SendTraceLogTask(TRACELOG_TYPE.TRACE_LOG);
			task.SetParameter(TraceLog(), SettingLog());
			Send(task, onFinished, ClearTraceLog);
		}

		public static void SendAllClientTraceLog(Action onFinished)
		{
			var task = new SendTraceLogTask(TRACELOG_TYPE.TRACE_ALL_LOG);
			task.SetParameter(TraceLog(), LastLog(), SettingLog());
			_isSendGungnirLog = true;
			Send(task, onFinished, ClearAllLog);
		}
	}
}
