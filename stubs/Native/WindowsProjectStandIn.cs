// Stand-in for the sign-in SDK's native library "windowsProject" (the imports of BrivoRix.Unity3d.SdkU3d): the same calls in managed code, reached through stubs/Native/native.c; Login signs in the install's local account.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NativeStandIns
{
    /// <summary>
    /// The SDK's calls, one for each import. Init answers "OnFinishInit" through the SDK callback on the next
    /// RunLoop, as the library does; Login signs in the install's local account (UID, SESSION) and answers
    /// "OnLoginDone".
    /// </summary>
    public static class WindowsProject
    {
        private static readonly Dictionary<string, string> s_StringProps = new Dictionary<string, string>();
        private static readonly Dictionary<string, int> s_IntProps = new Dictionary<string, int>();
        private static readonly Dictionary<string, IntPtr> s_Strings = new Dictionary<string, IntPtr>();
        private static readonly Queue<KeyValuePair<string, string>> s_Pending = new Queue<KeyValuePair<string, string>>();
        private static IntPtr s_LogCallback;
        private static IntPtr s_SdkCallback;
        private static bool s_LoggedIn;
        private static string s_CommandLine;
        private static bool s_Initialized;

        public static bool ImportDll()
        {
            return true;
        }

        public static void SetCallback(IntPtr callback)
        {
            s_LogCallback = callback;
        }

        public static void SetUniSDKCallback(IntPtr callback)
        {
            s_SdkCallback = callback;
        }

        public static void SetCmdLine(string cmdLine)
        {
            s_CommandLine = cmdLine;
        }

        public static void Init()
        {
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            s_Pending.Enqueue(new KeyValuePair<string, string>("OnFinishInit", ""));
        }

        /// <summary>Delivers the callbacks that are due, with code 0, on the caller's thread.</summary>
        public static void RunLoop(float deltaTime)
        {
            while (s_Pending.Count > 0)
            {
                KeyValuePair<string, string> message = s_Pending.Dequeue();
                if (s_SdkCallback != IntPtr.Zero)
                {
                    NativeBridge.CallSdkCallback(s_SdkCallback, 0, message.Key, message.Value);
                }
            }
        }

        /// <summary>The channel the local account signs in through (login and app channel alike).</summary>
        private const string Channel = "local";

        public static void Login()
        {
            s_LoggedIn = true;
            s_StringProps["UID"] = LocalAccount();
            s_StringProps["SESSION"] = Guid.NewGuid().ToString("N");
            // The account service's sign-in data, which the game sends on to its server.
            Dictionary<string, string> sauth = new Dictionary<string, string>()
            {
                { "login_channel", Channel },
                { "app_channel", Channel },
                { "platform", "pc" },
                { "udid", Environment.MachineName.ToLowerInvariant() },
                { "sdk_version", "" },
                { "sessionid", s_StringProps["SESSION"] },
            };
            s_StringProps["SAUTH_JSON"] = System.Text.Json.JsonSerializer.Serialize(sauth);
            s_Pending.Enqueue(new KeyValuePair<string, string>("OnLoginDone", ""));
        }

        /// <summary>The install's local account: made on its first sign-in and kept in its data folder.</summary>
        private static string LocalAccount()
        {
            string kept = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "local_account");
            if (!System.IO.File.Exists(kept))
            {
                System.IO.File.WriteAllText(kept, "local-" + Guid.NewGuid().ToString("N"));
            }
            return System.IO.File.ReadAllText(kept);
        }

        public static bool HasLogin()
        {
            return s_LoggedIn;
        }

        public static void Logout()
        {
            s_LoggedIn = false;
            s_StringProps.Remove("UID");
            s_StringProps.Remove("SESSION");
            s_Pending.Enqueue(new KeyValuePair<string, string>("onLogoutDone", ""));
        }

        public static IntPtr GetPropStr(string prop, string defaultVal)
        {
            string value;
            return Ansi(prop != null && s_StringProps.TryGetValue(prop, out value) ? value : defaultVal);
        }

        public static void SetPropStr(string prop, string val)
        {
            s_StringProps[prop] = val;
        }

        public static int GetPropInt(string prop, int defaultVal)
        {
            int value;
            return prop != null && s_IntProps.TryGetValue(prop, out value) ? value : defaultVal;
        }

        public static void SetPropInt(string prop, int val)
        {
            s_IntProps[prop] = val;
        }

        public static IntPtr GetAppChannel()
        {
            return Ansi(Channel);
        }

        public static IntPtr GetChannel()
        {
            return Ansi(Channel);
        }

        /// <summary>A device id made once from the machine's name and kept for the run.</summary>
        public static IntPtr GetUdid()
        {
            return Ansi(Environment.MachineName.ToLowerInvariant());
        }

        public static IntPtr GetSDKVersion(string channel)
        {
            return Ansi("");
        }

        public static IntPtr GetPayChannelByPid(string pid)
        {
            return Ansi("");
        }

        /// <summary>The payment platform: the client sells the products of "ad" or "ios" only.</summary>
        public static IntPtr GetPlatform()
        {
            return Ansi("ad");
        }

        /// <summary>An order check answers unpaid (the SDK found the order not paid): there is no billing here.</summary>
        public static void NtCheckOrder(string pid)
        {
            string order = "{\"productId\":\"" + pid + "\",\"orderStatus\":\"3\"}";
            s_Pending.Enqueue(new KeyValuePair<string, string>("OnOrderCheck", order));
        }

        /// <summary>Takes the data report; 0 as the library returns for a report it accepted.</summary>
        public static int DRPFWin(string strJson)
        {
            Log("DRPF " + strJson);
            return 0;
        }

        public static void NtGameLoginSuccess()
        {
            Log("game login succeeded");
        }

        private static void Log(string message)
        {
            if (s_LogCallback != IntPtr.Zero)
            {
                NativeBridge.CallLogCallback(s_LogCallback, message);
            }
        }

        /// <summary>A string as the library hands it out: an ANSI buffer that stays valid and is never freed by the caller.</summary>
        private static IntPtr Ansi(string value)
        {
            if (value == null)
            {
                return IntPtr.Zero;
            }
            IntPtr pointer;
            if (!s_Strings.TryGetValue(value, out pointer))
            {
                pointer = Marshal.StringToHGlobalAnsi(value);
                s_Strings[value] = pointer;
            }
            return pointer;
        }
    }
}
