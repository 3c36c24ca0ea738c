// Stand-in for UnityEngine.GameObject: components, active flags, the hierarchy's life cycle, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live game object, in the order they were made.</summary>
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>Set while Instantiate copies a hierarchy: no life cycle calls until it is done.</summary>
        internal bool m_Suspended;
        /// <summary>A prefab held by Resources: never active, only copied by Instantiate.</summary>
        internal bool m_IsAsset;
        internal SceneData m_Scene;
        private Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool suspended)
        {
            this.name = name;
            m_IsAsset = Resources.s_BuildingAsset > 0;
            m_Suspended = suspended || m_IsAsset;
            m_Scene = m_IsAsset ? null : SceneManager.ActiveSceneData;
            m_Transform = new Transform();
            AttachRaw(m_Transform);
            if (!m_IsAsset)
            {
                s_All.Add(this);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept in this stub; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        private string m_Tag = "Untagged";

        public string tag
        {
            get { return m_Tag; }
            // Any string is taken as a tag here, and null or empty becomes "Untagged"; Unity
            // accepts only tags defined in the project.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject.m_Scene); }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed)
                {
                    return false;
                }
                Transform parent = m_Transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly in this stub, where Unity throws.
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            RefreshActive(false);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        // Life cycle

        /// <summary>
        /// Brings the behaviours of this hierarchy in line with its active state: Awake and OnEnable
        /// where it became active, OnDisable (and its coroutines stopped) where it became inactive.
        /// </summary>
        internal void RefreshActive(bool parentChecked)
        {
            bool active = !m_Suspended && activeInHierarchy;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                if (active)
                {
                    mb.EnsureAwake();
                    if (mb.m_Enabled && !mb.m_OnEnableCalled && gameObject.activeInHierarchy && !mb.m_Destroyed)
                    {
                        mb.CallOnEnable();
                    }
                }
                else if (mb.m_OnEnableCalled || mb.m_Coroutines.Count > 0)
                {
                    mb.CallOnDisable();
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.RefreshActive(true);
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is Transform))
                {
                    c.DestroyNow();
                }
            }
            m_Transform.SetParentRaw(null);
            m_Transform.m_Destroyed = true;
            m_Destroyed = true;
            s_All.Remove(this);
        }

        // Components

        internal void AttachRaw(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoop.Register(mb);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.name = name;
            AttachRaw(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_Suspended && activeInHierarchy)
            {
                mb.EnsureAwake();
                if (mb.m_Enabled && !mb.m_OnEnableCalled && activeInHierarchy && !mb.m_Destroyed)
                {
                    mb.CallOnEnable();
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.GetType().Name == type && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            // as GetComponentsInChildren: only the children switched off below this object are left out
            foreach (Transform t in m_Transform.WalkSelfFirst())
            {
                if (!includeInactive && !IsActiveBelow(t))
                {
                    continue;
                }
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            // the search starts from this object as if it were active (an object's script looks into
            // its parts before it is shown): only the children switched off below it are left out
            List<Component> found = new List<Component>();
            foreach (Transform t in m_Transform.WalkSelfFirst())
            {
                if (includeInactive || IsActiveBelow(t))
                {
                    found.AddRange(t.gameObject.GetComponents(type));
                }
            }
            return found.ToArray();
        }

        private bool IsActiveBelow(Transform t)
        {
            for (; t != m_Transform; t = t.parent)
            {
                if (!t.gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        // Messages

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // The active state is not checked, so an inactive object still gets the call here;
            // Unity sends no messages to inactive objects.
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    received |= MonoBehaviour.CallByName(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// options is ignored and every level is sent with DontRequireReceiver, so no error is
        /// logged when nothing receives the message, unlike Unity with RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// As in SendMessageUpwards, options is ignored, so a message that no one receives logs no
        /// error here.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in m_Transform.WalkSelfFirst().ToArray())
            {
                if (t.gameObject.activeInHierarchy)
                {
                    t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // Finding

        /// <summary>
        /// Finds an active game object by name, or by a path of names joined by '/' (a leading '/' looks
        /// among the roots only).
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') < 0)
            {
                return s_All.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_All.ToArray())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (rootOnly && go.transform.parent != null))
                {
                    continue;
                }
                Transform found = go.transform.Find(string.Join("/", parts.Skip(1).ToArray()));
                if (parts.Length == 1)
                {
                    found = go.transform;
                }
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag just gives null in this stub; Unity throws for a tag that is not
            // defined.
            return s_All.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_All.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
