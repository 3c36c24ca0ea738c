// Stand-in for UnityEngine.Resources and the assets it hands out. An asset is found among those the game's
// code provides (Resources.Provide), then among the files under the data folder's Resources/; what is not
// there loads as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            MonoBehaviour.CallMessage(so, "Awake");
            MonoBehaviour.CallMessage(so, "OnEnable");
            return so;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Func<Object>> s_Providers = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        internal static int s_BuildingAsset;
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        /// <summary>
        /// Makes the asset at that path, as the asset file would hold it. Game objects made by it are a
        /// prefab: never active, found by no Find, copied into the scene by Instantiate.
        /// </summary>
        public static void Provide(string path, Func<Object> load)
        {
            s_Providers[path] = load;
            s_Loaded.Remove(path);
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Find(path);
            // a component type asks for that component of the prefab's root, as Unity gives it
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return prefab.GetComponent(systemTypeInstance);
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            // Only provided assets are searched; files under the data folder's Resources/ that
            // Load would find are left out.
            return s_Providers.Keys.Where(k => k.StartsWith(prefix) || k == path)
                .Select(k => Load(k, typeof(T))).OfType<T>().ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest { asset = Load(path, type) };
            // The request is already done when it is returned, unlike Unity, where loading
            // finishes over later frames.
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Does nothing in this stub: a provided asset stays cached, so the next Load of its path
        /// returns the same object, while Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        private static Object Find(string path)
        {
            Func<Object> load;
            Object asset;
            if (s_Loaded.TryGetValue(path, out asset) && asset)
            {
                return asset;
            }
            if (s_Providers.TryGetValue(path, out load))
            {
                s_BuildingAsset++;
                try
                {
                    asset = load();
                }
                finally
                {
                    s_BuildingAsset--;
                }
                if (asset != null && string.IsNullOrEmpty(asset.name))
                {
                    asset.name = Path.GetFileName(path);
                }
                s_Loaded[path] = asset;
                return asset;
            }
            string file = Path.Combine(Application.dataPath, "Resources", path);
            foreach (string ext in s_TextExtensions)
            {
                if (File.Exists(file + ext))
                {
                    return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }
    }
}
