// Stand-in for UnityEngine.Application: paths, platform facts, quitting and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Gives the game paths and platform facts, mostly as fixed values rather than read from the
    /// machine. It reports a Windows player that is always playing, is never in the editor and is
    /// reachable by LAN.
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The client is built for Windows.</summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Wizard";
        public static string identifier { get; set; } = "com.DefaultCompany.Wizard";
        public static string version { get; set; } = "1.0";
        public static string unityVersion
        {
            get { return "2018.4.0f1"; }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Unity's systemLanguage is read-only and comes from the operating system; here it is a
        /// settable field that starts as ChineseSimplified.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        private static string s_DataPath;

        /// <summary>
        /// The game's data folder. UNITY_DATA_PATH sets it; otherwise it is Data beside the program.
        /// persistentDataPath, temporaryCachePath and streamingAssetsPath lie inside it.
        /// </summary>
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string configured = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    s_DataPath = string.IsNullOrEmpty(configured) ? Path.Combine(AppContext.BaseDirectory, "Data") : configured;
                }
                return s_DataPath;
            }
            // Unity's dataPath has no setter; here one replaces the folder that all the other
            // paths are built on.
            set
            {
                s_DataPath = value;
            }
        }

        /// <summary>
        /// Unity keeps persistentDataPath in a per-user folder named from the company and product;
        /// here it sits inside dataPath and is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Folder("persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("cache"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        private static string Folder(string name)
        {
            string path = Path.Combine(dataPath, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            PlayerLoop.Quit();
        }

        public static void OpenURL(string url)
        {
            // Only writes a log line, where Unity opens the URL with the system's handler.
            Debug.Log("OpenURL: " + url);
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return false;
        }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        private static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

        /// <summary>Setting AutoRotation leaves the screen as it is, as a desktop does.</summary>
        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set
            {
                if (value != ScreenOrientation.AutoRotation)
                {
                    s_Orientation = value;
                }
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static string deviceUniqueIdentifier
        {
            // Gives the machine name, where Unity gives a hashed hardware identifier.
            get { return Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        /// <summary>Nothing is drawn, as with Unity's -nographics: the null device, no graphics memory.</summary>
        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }
}
