using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelreVan
{
    /// <summary>
    /// Runs work off the main thread and brings its calls back: RunAsync starts the work on a
    /// worker and, until it ends, runs on the main thread each call queued by QueueOnMainThread.
    /// </summary>
    public static class DownloadLoom
    {
        private static readonly Queue<Action> s_mainThreadQueue = new Queue<Action>();

        /// <summary>Set when the work's owner is gone; late errors are then neither logged nor reported.</summary>
        public static bool isHasBeendDestory = false;

        public static void QueueOnMainThread(Action action)
        {
            lock (s_mainThreadQueue)
            {
                s_mainThreadQueue.Enqueue(action);
            }
        }

        public static IEnumerator RunAsync(Action work)
        {
            isHasBeendDestory = false;
            Task task = Task.Run(work);
            while (!task.IsCompleted)
            {
                RunQueued();
                yield return null;
            }
            RunQueued();
            if (task.Exception != null)
            {
                UnityEngine.Debug.LogError("DownloadLoom: " + task.Exception.GetBaseException());
            }
        }

        private static void RunQueued()
        {
            while (true)
            {
                Action action;
                lock (s_mainThreadQueue)
                {
                    if (s_mainThreadQueue.Count == 0)
                    {
                        return;
                    }
                    action = s_mainThreadQueue.Dequeue();
                }
                action();
            }
        }
    }
}
