// The engine stand-in's player loop: runs the frames that Unity would run (Start, Update, coroutines,
// LateUpdate, end of frame, destruction), paced to the frame rate or stepped by a fixed time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal sealed class Invocation
        {
            public readonly string MethodName;
            public float Due;
            public readonly float RepeatRate;

            public Invocation(string methodName, float due, float repeatRate)
            {
                MethodName = methodName;
                Due = due;
                RepeatRate = repeatRate;
            }
        }

        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Action> s_MainThreadQueue = new List<Action>();

        /// <summary>
        /// When above zero, each frame moves the clock on by exactly this many seconds and frames run
        /// back to back; otherwise the clock follows real time and frames are paced to the frame rate.
        /// </summary>
        public static float FixedStep;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void Unregister(MonoBehaviour mb)
        {
            s_Behaviours.Remove(mb);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Runs an action on the loop's thread at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            lock (s_MainThreadQueue)
            {
                s_MainThreadQueue.Add(action);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Time.Advance(FixedStep);

            Action[] posted;
            lock (s_MainThreadQueue)
            {
                posted = s_MainThreadQueue.ToArray();
                s_MainThreadQueue.Clear();
            }
            foreach (Action action in posted)
            {
                action();
            }

            SceneManagement.SceneManager.ProcessPendingLoads();

            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    mb.CallStart();
                }
            }

            // FixedUpdate runs exactly once per frame here, whatever the frame time, unlike Unity,
            // which runs it zero or more times a frame to keep pace with Time.fixedDeltaTime.
            CallEach(behaviours, "FixedUpdate");
            CallEach(behaviours, "Update");
            RunInvocations(behaviours);
            StepCoroutines(behaviours, false);
            CallEach(behaviours, "LateUpdate");
            Camera.RenderAll();
            StepCoroutines(s_Behaviours.ToArray(), true);
            RunDestroys();
            Time.frameCount++;
        }

        /// <summary>Runs frames until the condition holds or the time (by the loop's clock) runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            float end = Time.realtimeSinceStartup + timeoutSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup > end || QuitRequested)
                {
                    return condition();
                }
                RunFrame();
                Pace();
            }
            return true;
        }

        /// <summary>Runs frames for the given time by the loop's clock.</summary>
        public static void RunFor(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        private static readonly Stopwatch s_Pacer = Stopwatch.StartNew();

        private static void Pace()
        {
            if (FixedStep > 0f)
            {
                return;
            }
            // With no target set, this paces frames to 60 a second, while Unity's standalone
            // players run as fast as they can (or at vsync) when targetFrameRate is -1.
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double frame = 1000.0 / rate;
            double left = frame - s_Pacer.Elapsed.TotalMilliseconds;
            if (left > 1)
            {
                Thread.Sleep((int)left);
            }
            s_Pacer.Restart();
        }

        private static void CallEach(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.HasMessage(message) && mb.isActiveAndEnabled)
                {
                    mb.Call(message);
                }
            }
        }

        private static void RunInvocations(MonoBehaviour[] behaviours)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Invocations.Count == 0 || mb.m_Destroyed || !mb.isActiveAndEnabled)
                {
                    continue;
                }
                foreach (Invocation inv in mb.m_Invocations.ToArray())
                {
                    if (Time.time < inv.Due || !mb.m_Invocations.Contains(inv))
                    {
                        continue;
                    }
                    if (inv.RepeatRate > 0f)
                    {
                        inv.Due += inv.RepeatRate;
                    }
                    else
                    {
                        mb.m_Invocations.Remove(inv);
                    }
                    MonoBehaviour.CallByName(mb, inv.MethodName, null);
                }
            }
        }

        private static void StepCoroutines(MonoBehaviour[] behaviours, bool endOfFrame)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Coroutines.Count == 0 || mb.m_Destroyed)
                {
                    continue;
                }
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (!c.m_Done && c.IsReady(endOfFrame))
                    {
                        c.Step();
                    }
                }
            }
        }

        private static void RunDestroys()
        {
            if (s_Destroys.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<Object, float> pair in s_Destroys.ToArray())
            {
                if (Time.time >= pair.Value)
                {
                    s_Destroys.Remove(pair);
                    if (pair.Key)
                    {
                        pair.Key.DestroyNow();
                    }
                }
            }
        }

        /// <summary>Sends OnApplicationQuit to the live behaviours and stops the loop.</summary>
        internal static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.HasMessage("OnApplicationQuit"))
                {
                    mb.Call("OnApplicationQuit");
                }
            }
        }

        /// <summary>Destroys every game object and starts the clock and the scenes again, as a new run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            GameObject.s_All.Clear();
            s_Behaviours.Clear();
            s_Destroys.Clear();
            lock (s_MainThreadQueue)
            {
                s_MainThreadQueue.Clear();
            }
            QuitRequested = false;
            SceneManagement.SceneManager.Reset();
            Time.Reset();
        }
    }
}
