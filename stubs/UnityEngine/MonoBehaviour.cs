// Stand-in for UnityEngine.MonoBehaviour: the life cycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<PlayerLoop.Invocation> m_Invocations = new List<PlayerLoop.Invocation>();

        public bool useGUILayout { get; set; }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Life cycle

        internal void EnsureAwake()
        {
            if (m_Awoken)
            {
                return;
            }
            m_Awoken = true;
            Call("Awake");
        }

        internal void CallOnEnable()
        {
            m_OnEnableCalled = true;
            Call("OnEnable");
        }

        internal void CallOnDisable()
        {
            if (!m_OnEnableCalled)
            {
                return;
            }
            m_OnEnableCalled = false;
            Call("OnDisable");
        }

        internal void CallStart()
        {
            m_Started = true;
            object result = Call("Start");
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
        }

        internal override void OnEnabledChanged()
        {
            if (m_GameObject == null || m_Destroyed || !m_GameObject.activeInHierarchy || m_GameObject.m_Suspended)
            {
                return;
            }
            if (m_Enabled)
            {
                EnsureAwake();
                if (m_Enabled && !m_OnEnableCalled)
                {
                    CallOnEnable();
                }
            }
            else
            {
                CallOnDisable();
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            CallOnDisable();
            m_Coroutines.Clear();
            m_Invocations.Clear();
            if (m_Awoken)
            {
                Call("OnDestroy");
            }
            base.DestroyNow();
            PlayerLoop.Unregister(this);
        }

        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The message method of that name with no parameters, declared anywhere in the class chain.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (!s_Messages.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        break;
                    }
                }
                s_Messages[key] = method;
            }
            return method;
        }

        /// <summary>Calls a message method of any object (ScriptableObject's Awake and OnEnable).</summary>
        internal static void CallMessage(object target, string message)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(target, null);
                    return;
                }
            }
        }

        internal bool HasMessage(string name)
        {
            return FindMessage(GetType(), name) != null;
        }

        /// <summary>Calls a life cycle message; like Unity, an exception is logged and does not stop the frame.</summary>
        internal object Call(string message)
        {
            MethodInfo method = FindMessage(GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
                return null;
            }
        }

        /// <summary>Calls the method of that name with no argument or with the one given; true if there was one.</summary>
        internal static bool CallByName(MonoBehaviour target, string methodName, object value)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args;
                    if (ps.Length == 0)
                    {
                        args = null;
                    }
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        args = new[] { value };
                    }
                    else
                    {
                        continue;
                    }
                    try
                    {
                        object result = m.Invoke(target, args);
                        if (result is IEnumerator)
                        {
                            target.StartCoroutine((IEnumerator)result);
                        }
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e, target);
                    }
                    return true;
                }
            }
            return false;
        }

        // Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1) && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    {
                        method = m;
                        break;
                    }
                }
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, value == null ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            m_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Root == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_MethodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                c.Stop();
            }
            m_Coroutines.Clear();
        }

        // Invoke

        public void Invoke(string methodName, float time)
        {
            m_Invocations.Add(new PlayerLoop.Invocation(methodName, Time.time + time, -1f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invocations.Add(new PlayerLoop.Invocation(methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke()
        {
            m_Invocations.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            m_Invocations.RemoveAll(i => i.MethodName == methodName);
        }

        public bool IsInvoking()
        {
            return m_Invocations.Count > 0;
        }

        public bool IsInvoking(string methodName)
        {
            return m_Invocations.Exists(i => i.MethodName == methodName);
        }
    }
}
