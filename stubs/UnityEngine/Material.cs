// Stand-in for UnityEngine.Shader and Material: shaders by name, global values and keywords, and a material's properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Shaders are made and cached by name on first request, and property names map to sequential
    /// ids that the id overloads turn back into names. Each material keeps its values in a
    /// MaterialProperties dictionary keyed by name, with a texture's offset and scale packed into
    /// one entry named after it plus "_ST". Copying a material copies that dictionary and the
    /// keyword set.
    /// </summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly List<string> s_PropertyNames = new List<string>();
        internal static readonly MaterialProperties s_Globals = new MaterialProperties();
        private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();

        private Shader(string name)
        {
            this.name = name;
        }

        public int renderQueue
        {
            // Always 2000 in this stub, whereas Unity's Shader.renderQueue is the queue the shader
            // itself declares, so a transparent shader reports 3000 there.
            get { return 2000; }
        }

        /// <summary>The shader of that name; every name the game asks for is one it ships, so one is made on first use.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Shader shader;
            // Any non-empty name gives a shader here, made and cached on first use, whereas
            // Unity's Shader.Find gives null for a name it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
            {
                id = s_PropertyNames.Count + 1;
                s_PropertyIds[name] = id;
                s_PropertyNames.Add(name);
            }
            return id;
        }

        internal static string NameOf(int id)
        {
            return id > 0 && id <= s_PropertyNames.Count ? s_PropertyNames[id - 1] : "";
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_Globals.Set(name, value);
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            SetGlobalFloat(NameOf(nameID), value);
        }

        public static void SetGlobalColor(string name, Color value)
        {
            s_Globals.Set(name, value);
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            SetGlobalColor(NameOf(nameID), value);
        }

        public static void EnableKeyword(string keyword)
        {
            s_GlobalKeywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_GlobalKeywords.Remove(keyword);
        }
    }

    /// <summary>Named values of a material (or the global ones), kept by property name.</summary>
    internal sealed class MaterialProperties
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal void Set(string name, object value)
        {
            m_Values[name] = value;
        }

        internal T Get<T>(string name, T fallback)
        {
            object value;
            if (m_Values.TryGetValue(name, out value) && value is T)
            {
                return (T)value;
            }
            return fallback;
        }

        internal float Get(string name, float fallback)
        {
            object value;
            if (m_Values.TryGetValue(name, out value))
            {
                if (value is float)
                {
                    return (float)value;
                }
                if (value is int)
                {
                    return (int)value;
                }
            }
            return fallback;
        }

        internal void CopyFrom(MaterialProperties other)
        {
            m_Values.Clear();
            foreach (KeyValuePair<string, object> pair in other.m_Values)
            {
                m_Values[pair.Key] = pair.Value;
            }
        }
    }

    public class Material : Object
    {
        internal readonly MaterialProperties m_Properties = new MaterialProperties();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private Shader m_Shader;
        private int m_RenderQueue = -1;

        private Material()
        {
        }

        internal override Object CloneAsset()
        {
            return new Material(this);
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            name = source.name;
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        /// <summary>-1 takes the queue of the shader.</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set
            {
                m_Keywords.Clear();
                if (value != null)
                {
                    m_Keywords.UnionWith(value);
                }
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public bool HasProperty(string name)
        {
            // True only for names already set on this material (or the texture's "_ST" entry),
            // whereas Unity's HasProperty asks whether the shader declares the property, set or
            // not.
            return m_Properties.m_Values.ContainsKey(name) || m_Properties.m_Values.ContainsKey(name + "_ST");
        }

        public bool HasProperty(int nameID)
        {
            return HasProperty(Shader.NameOf(nameID));
        }

        public void SetFloat(string name, float value)
        {
            m_Properties.Set(name, value);
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.NameOf(nameID), value);
        }

        public float GetFloat(string name)
        {
            return m_Properties.Get(name, 0f);
        }

        public float GetFloat(int nameID)
        {
            return GetFloat(Shader.NameOf(nameID));
        }

        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        public void SetInt(int nameID, int value)
        {
            SetFloat(nameID, value);
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public int GetInt(int nameID)
        {
            return (int)GetFloat(nameID);
        }

        public void SetColor(string name, Color value)
        {
            m_Properties.Set(name, value);
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Shader.NameOf(nameID), value);
        }

        public Color GetColor(string name)
        {
            object value;
            if (m_Properties.m_Values.TryGetValue(name, out value) && value is Vector4)
            {
                return (Vector4)value;
            }
            return m_Properties.Get(name, Color.white);
        }

        public Color GetColor(int nameID)
        {
            return GetColor(Shader.NameOf(nameID));
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Properties.Set(name, value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            SetVector(Shader.NameOf(nameID), value);
        }

        public Vector4 GetVector(string name)
        {
            object value;
            if (m_Properties.m_Values.TryGetValue(name, out value) && value is Color)
            {
                return (Color)value;
            }
            return m_Properties.Get(name, Vector4.zero);
        }

        public Vector4 GetVector(int nameID)
        {
            return GetVector(Shader.NameOf(nameID));
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties.Set(name, value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            SetTexture(Shader.NameOf(nameID), value);
        }

        public Texture GetTexture(string name)
        {
            return m_Properties.Get<Texture>(name, null);
        }

        public Texture GetTexture(int nameID)
        {
            return GetTexture(Shader.NameOf(nameID));
        }

        /// <summary>Offset and scale of a texture are kept as its "_ST" vector (scale in xy, offset in zw).</summary>
        private Vector4 GetST(string name)
        {
            return m_Properties.Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Vector4 st = GetST(name);
            m_Properties.Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
        }

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            SetTextureOffset(Shader.NameOf(nameID), value);
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st = GetST(name);
            return new Vector2(st.z, st.w);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            Vector4 st = GetST(name);
            m_Properties.Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w));
        }

        public void SetTextureScale(int nameID, Vector2 value)
        {
            SetTextureScale(Shader.NameOf(nameID), value);
        }

        public Vector2 GetTextureScale(string name)
        {
            Vector4 st = GetST(name);
            return new Vector2(st.x, st.y);
        }

        public void EnableKeyword(string keyword)
        {
            m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_Keywords.Contains(keyword);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties.CopyFrom(mat.m_Properties);
            m_Keywords.Clear();
            m_Keywords.UnionWith(mat.m_Keywords);
        }
    }
}
