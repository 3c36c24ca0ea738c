/*
 * Forwards Unity log messages of severity Error, Exception and Assert to
 * CrashHunter.postScriptDump. The handler is attached by start and detached by stop. Each report
 * is named after the MD5 hash of its trimmed message, so identical messages always produce the
 * same file name.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
 
using System.Timers;
using Cute;
namespace BrivoRix.Unity3d {
    public class Hunter4CS : MonoBehaviour {

        public static void start() {
            Application.logMessageReceived += HandleLog;
        }

        public static void stop()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Messages containing "[CRIWARE]" are ignored, as are warnings and plain logs. The file
        /// name is the MD5 of the trimmed message as 32 uppercase hex digits plus ".u3d". The
        /// content is the untrimmed message, a newline, then the stack trace.
        /// </summary>
        public static void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (logString.Contains("[CRIWARE]"))
                return;
            
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    byte[] bytes = Encoding.Default.GetBytes(logString.Trim());
                    CrashHunter.postScriptDump(BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(bytes)).Replace("-", "") + ".u3d", logString + "\n" + stackTrace);
                    break;
            }
        }
    }
}
