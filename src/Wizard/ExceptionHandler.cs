/*
 * Hooks Unity's log callback at startup and forwards only exceptions and assertions to
 * LocalLog.AccumulateTraceLog, folding identical repeats into a counter. The static fields hold
 * the last written entry, which each written entry replaces and whose counter it resets.
 */
using System;
using UnityEngine;


namespace Wizard
{
    public class ExceptionHandler
    {
        //同じログは1秒以内にでた場合は集約表示する
        const long SAME_LOG_INTERVAL_TICKS = 1000 * 1000 * 10 * 1; //1秒
        static long _lastLogTimeTicks = System.DateTime.Now.Ticks;
        static string _lastCondtion = null;
        static string _lastStackTrace = null;
        static int _sameLogCount = 0;

        [RuntimeInitializeOnLoadMethod]
        public static void Init()
        {
            Application.logMessageReceived += LogCallbackHandler;
        }

        public static void LogCallbackHandler(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Exception && type != LogType.Assert)
                return;

            long curLogTimeTicks = System.DateTime.Now.Ticks;
            // Repeats are timed from the last written entry, not the last repeat. Identical
            // exceptions at 0.0s, 0.6s and 1.2s give one write, one count, then a write prefixed
            // "same log : 1".
            if (condition == _lastCondtion && stackTrace == _lastStackTrace && curLogTimeTicks - _lastLogTimeTicks < SAME_LOG_INTERVAL_TICKS)
            {
                _sameLogCount++;
                return;
            }

            var sameLogText = _sameLogCount > 0 ? string.Format("same log : {0}\n", _sameLogCount) : string.Empty;
            LocalLog.AccumulateTraceLog(string.Format("{0}{1}\n{2} stack {3}", sameLogText, type, condition, stackTrace));
            
            _lastLogTimeTicks = curLogTimeTicks;
            _lastCondtion = condition;
            _lastStackTrace = stackTrace;
            _sameLogCount = 0;
        }
    }
}
