// Stand-in for Unity's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A routine started by MonoBehaviour.StartCoroutine, stepped by the player loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Waiting;
        private int m_YieldFrame;
        private float m_Due;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested at once.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)yielded);
                    continue;
                }
                m_Waiting = yielded;
                m_YieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds)
                {
                    m_Due = Time.time + ((WaitForSeconds)yielded).m_Seconds;
                }
                else if (yielded is WaitForSecondsRealtime)
                {
                    m_Due = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)yielded).waitTime;
                }
                return;
            }
        }

        /// <summary>Whether what the routine waits on is over, in this phase of the frame.</summary>
        internal bool IsReady(bool endOfFrame)
        {
            object w = m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Done;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (Time.frameCount <= m_YieldFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= m_Due;
            }
            if (w is WaitForSecondsRealtime)
            {
                return Time.realtimeSinceStartup >= m_Due;
            }
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Nothing in this stub resumes a routine after the fixed step: IsReady treats this like a null
    /// yield, so the routine goes on at the next frame, whereas Unity resumes it after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A wait that the routine polls each frame until keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    /// <summary>Work that finishes in a later frame; a coroutine may wait on it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public virtual bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports the work's real progress in between.
        /// </summary>
        public virtual float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        /// <summary>
        /// priority and allowSceneActivation are only stored here and nothing reads them, while
        /// Unity uses them to order loads and to hold back a scene's activation.
        /// </summary>
        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        protected internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            if (m_Completed != null)
            {
                m_Completed(this);
            }
        }
    }
}
