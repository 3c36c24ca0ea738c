// Stand-in for UnityEngine.SceneManagement: scenes loaded by name; what a scene holds is made by whoever
// listens to sceneLoaded (the start program plays the scene files' part).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int s_NextHandle = 1;

        public readonly string Name;
        public readonly int Handle = s_NextHandle++;
        public bool IsLoaded;

        public SceneData(string name)
        {
            Name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data != null ? m_Data.Name : null; }
        }

        public int handle
        {
            get { return m_Data != null ? m_Data.Handle : 0; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.IsLoaded; }
        }

        public int buildIndex
        {
            // Always -1 in this stub, as for a scene not in the build, whereas Unity gives a scene
            // listed in the build settings its index there.
            get { return -1; }
        }

        public bool IsValid()
        {
            return m_Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            SceneData data = m_Data;
            return GameObject.s_All.Where(go => go.transform.parent == null && go.m_Scene == data).ToArray();
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Data == b.m_Data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Data != b.m_Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        private sealed class Request
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public SceneData Unload;
        }

        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<Request> s_Pending = new List<Request>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroyOnLoad;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData("Boot") { IsLoaded = true };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (s_DontDestroyOnLoad == null)
                {
                    s_DontDestroyOnLoad = new SceneData("DontDestroyOnLoad") { IsLoaded = true };
                }
                return s_DontDestroyOnLoad;
            }
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveSceneData);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.IsLoaded)
            {
                return false;
            }
            Scene old = GetActiveScene();
            s_Active = scene.m_Data;
            if (activeSceneChanged != null)
            {
                activeSceneChanged(old, scene);
            }
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.LastOrDefault(s => s.Name == name));
        }

        /// <summary>Loads the scene in the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Request request = new Request { Name = sceneName, Mode = mode, Operation = new AsyncOperation() };
            s_Pending.Add(request);
            return request.Operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The last loaded scene is accepted for unloading here, which leaves no active scene
            // until one is asked for and a new Boot scene is made, whereas Unity refuses to unload
            // the last loaded scene.
            Request request = new Request { Unload = scene.m_Data, Operation = new AsyncOperation() };
            s_Pending.Add(request);
            return request.Operation;
        }

        internal static void ProcessPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                Request request = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (request.Unload != null)
                {
                    Unload(request.Unload);
                }
                else
                {
                    Load(request.Name, request.Mode);
                }
                request.Operation.Complete();
            }
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject go in new Scene(data).GetRootGameObjects())
            {
                go.DestroyNow();
            }
            data.IsLoaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data)
            {
                s_Active = s_Loaded.LastOrDefault();
            }
            if (sceneUnloaded != null)
            {
                sceneUnloaded(new Scene(data));
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData data = new SceneData(name) { IsLoaded = true };
            s_Loaded.Add(data);
            Scene previous = new Scene(s_Active);
            if (mode == LoadSceneMode.Single || s_Active == null)
            {
                s_Active = data;
                Time.LevelLoaded();
            }
            // What the scene holds is made in the new scene, then the listeners hear of it.
            SceneData active = s_Active;
            s_Active = data;
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(data), mode);
            }
            s_Active = mode == LoadSceneMode.Single ? data : active;
            if (s_Active != previous.m_Data && activeSceneChanged != null)
            {
                activeSceneChanged(previous, new Scene(s_Active));
            }
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_DontDestroyOnLoad = null;
        }
    }
}
