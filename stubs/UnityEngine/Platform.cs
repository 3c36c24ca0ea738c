// Stand-in for Unity's platform services the game touches: Caching, the clipboard (GUIUtility), immediate-mode GUI
// (no-ops), Profiler, StackTraceUtility, Android's Java bridge (no Android here) and Social (no platform signed in).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>The asset bundle cache, ready at once.</summary>
    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }
    }

    /// <summary>How a GUI control looks; nothing is drawn here.</summary>
    public sealed class GUIStyle
    {
    }

    public sealed class GUILayoutOption
    {
    }

    /// <summary>Immediate-mode GUI: nothing is shown and no control is ever clicked.</summary>
    public static class GUI
    {
        /// <summary>
        /// Draws nothing here, while Unity draws the text during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            // Always false here, so code behind a button never runs; in Unity it is true during
            // the OnGUI pass in which the button was clicked.
            return false;
        }
    }

    public static class GUIUtility
    {
        private static string s_CopyBuffer = "";

        /// <summary>The clipboard, kept by the program (there is no desktop clipboard to reach here).</summary>
        public static string systemCopyBuffer
        {
            get { return s_CopyBuffer; }
            // Only this process sees this text: Unity reads and writes the system clipboard, while
            // this stub keeps the value in a field and stores a null as an empty string.
            set { s_CopyBuffer = value ?? ""; }
        }
    }

    public static class StackTraceUtility
    {
        /// <summary>The caller's stack, one frame a line, as "Type:Method (args)".</summary>
        public static string ExtractStackTrace()
        {
            StackTrace trace = new StackTrace(1, true);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (StackFrame frame in trace.GetFrames() ?? new StackFrame[0])
            {
                System.Reflection.MethodBase method = frame.GetMethod();
                if (method == null)
                {
                    continue;
                }
                string type = method.DeclaringType != null ? method.DeclaringType.FullName : "";
                sb.Append(type).Append(':').Append(method.Name).Append(" (");
                System.Reflection.ParameterInfo[] ps = method.GetParameters();
                for (int i = 0; i < ps.Length; i++)
                {
                    sb.Append(i > 0 ? "," : "").Append(ps[i].ParameterType.Name);
                }
                sb.Append(')');
                if (frame.GetFileName() != null)
                {
                    sb.Append(" (at ").Append(frame.GetFileName()).Append(':').Append(frame.GetFileLineNumber()).Append(')');
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }

    /// <summary>A Java object on Android. There is no Java here: calls do nothing and answer defaults.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args)
        {
        }

        /// <summary>
        /// Gives the default of ReturnType without calling anything, unlike Unity on Android, which
        /// calls the Java method and returns its result; the generic CallStatic below does the
        /// same.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Memory figures of this process, in bytes.</summary>
    public static class Profiler
    {
        public static uint usedHeapSize
        {
            // These figures come from the .NET garbage collector and from the operating system's
            // view of the process, capped at uint.MaxValue, and not from Unity's own memory
            // accounting.
            get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
        }

        public static uint GetMonoHeapSize()
        {
            return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue);
        }

        public static uint GetMonoUsedSize()
        {
            return usedHeapSize;
        }

        public static uint GetTotalAllocatedMemory()
        {
            return (uint)Math.Min(Process.GetCurrentProcess().PrivateMemorySize64, uint.MaxValue);
        }

        public static uint GetTotalReservedMemory()
        {
            return (uint)Math.Min(Process.GetCurrentProcess().VirtualMemorySize64, uint.MaxValue);
        }

        public static uint GetTotalUnusedReservedMemory()
        {
            long unused = Process.GetCurrentProcess().VirtualMemorySize64 - Process.GetCurrentProcess().PrivateMemorySize64;
            return (uint)Math.Max(0, Math.Min(unused, uint.MaxValue));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
    }

    /// <summary>No social platform is signed in here: sign-in fails and nothing is reported.</summary>
    internal sealed class LocalUser : ILocalUser
    {
        public string userName
        {
            get { return ""; }
        }

        public string id
        {
            get { return ""; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievement[0]);
            }
        }

        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null)
            {
                callback(new IAchievementDescription[0]);
            }
        }

        public static void ShowAchievementsUI()
        {
        }
    }
}
