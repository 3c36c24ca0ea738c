// Stand-in for Unity's renderers, meshes, sprites and LOD groups: their state and bounds; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2,
        CustomProvided = 4
    }

    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3,
        Custom = 4
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool[] m_Instanced = new bool[0];
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// The ID and sortingLayerName are kept apart in this stub, so setting one leaves the other
        /// unchanged, whereas in Unity both name the same layer and setting either updates the
        /// other.
        /// </summary>
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        /// <summary>Seen by some camera: enabled and on an active object.</summary>
        public bool isVisible
        {
            // True for every enabled renderer on an active object even when no camera's view holds
            // it, unlike Unity, where culling decides.
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    SetMaterials(new[] { value });
                }
                else
                {
                    m_Materials[0] = value;
                    m_Instanced[0] = false;
                }
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { SetMaterials(value ?? new Material[0]); }
        }

        /// <summary>The renderer's own copy of its first material, made on first use as Unity does.</summary>
        public Material material
        {
            get { return Instance(0); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { SetMaterials(value ?? new Material[0]); }
        }

        private void SetMaterials(Material[] value)
        {
            m_Materials = (Material[])value.Clone();
            m_Instanced = new bool[m_Materials.Length];
        }

        private Material Instance(int index)
        {
            if (index >= m_Materials.Length || m_Materials[index] == null)
            {
                return null;
            }
            if (!m_Instanced[index])
            {
                Material copy = new Material(m_Materials[index]);
                copy.name = m_Materials[index].name + " (Instance)";
                m_Materials[index] = copy;
                m_Instanced[index] = true;
            }
            return m_Materials[index];
        }

        /// <summary>The bounds in the renderer's own space; the kinds of renderer give theirs.</summary>
        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        /// <summary>World-space box around the renderer's local bounds.</summary>
        public Bounds bounds
        {
            get { return Geometry.ToWorld(transform, LocalBounds); }
        }
    }

    internal static class Geometry
    {
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f));
            Vector3 ay = m.MultiplyVector(new Vector3(0f, e.y, 0f));
            Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            Vector3 size = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(c, size * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        /// <summary>The filter's own copy of its mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Instanced = true;
                }
                else if (!m_Instanced)
                {
                    m_Mesh = Instantiate(m_Mesh);
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Bounds localBounds { get; set; }

        internal override Bounds LocalBounds
        {
            get { return localBounds.size != Vector3.zero || sharedMesh == null ? localBounds : sharedMesh.bounds; }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public Color32[] colors32
        {
            get { return colors.Select(c => (Color32)c).ToArray(); }
            set { colors = value != null ? value.Select(c => (Color)c).ToArray() : new Color[0]; }
        }

        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
                while (m_SubMeshes.Count > Math.Max(value, 1))
                {
                    m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                }
            }
        }

        public int[] triangles
        {
            get { return m_SubMeshes.SelectMany(s => s).ToArray(); }
            set
            {
                m_SubMeshes.Clear();
                // No index is checked against vertexCount here, unlike Unity, which rejects
                // triangles that reference vertices out of range and logs an error.
                m_SubMeshes.Add(value != null ? (int[])value.Clone() : new int[0]);
            }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])m_SubMeshes[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            m_SubMeshes[submesh] = (int[])triangles.Clone();
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            SetTriangles(triangles.ToArray(), submesh);
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }

        public void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// keepVertexLayout is ignored in this stub, which has no vertex layout; in Unity, false
        /// resets the vertex attributes to the default layout.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            uv2 = new Vector2[0];
            colors = new Color[0];
            m_SubMeshes.Clear();
            m_SubMeshes.Add(new int[0]);
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>Each vertex's normal is the normalized sum of the normals of the triangles it is in.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = m_Vertices[tris[i]];
                Vector3 face = Vector3.Cross(m_Vertices[tris[i + 1]] - a, m_Vertices[tris[i + 2]] - a);
                n[tris[i]] += face;
                n[tris[i + 1]] += face;
                n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            normals = n;
        }

        public void MarkDynamic()
        {
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public Rect textureRect
        {
            get { return rect; }
        }

        public Vector2 textureRectOffset
        {
            get { return Vector2.zero; }
        }

        public bool packed
        {
            // Always false in this stub, where sprites are never packed into an atlas; in Unity a
            // sprite packed into an atlas reports true.
            get { return false; }
        }

        /// <summary>The sprite's box in its own space, in units, around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        }

        /// <summary>The pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // extrude and meshType are ignored because no sprite mesh is built here, while Unity
            // uses them to build the sprite's mesh.
            if (texture == null)
            {
                return null;
            }
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            sprite.border = border;
            sprite.name = texture.name;
            return sprite;
        }
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }

        internal override Bounds LocalBounds
        {
            // Sliced and Tiled draw modes still give the sprite's own bounds and ignore size,
            // whereas Unity uses size for the bounds of those modes.
            get { return sprite != null ? sprite.bounds : base.LocalBounds; }
        }
    }

    /// <summary>A line through points; the points and widths are kept, nothing is drawn.</summary>
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[Math.Max(value, 0)];
                Array.Copy(m_Positions, resized, Math.Min(m_Positions.Length, resized.Length));
                m_Positions = resized;
            }
        }

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            // The line is resized to the array's length here, while in Unity positionCount must be
            // set first and only that many positions are taken.
            m_Positions = (Vector3[])positions.Clone();
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (m_Positions.Length == 0)
                {
                    return base.LocalBounds;
                }
                // Only the points are enclosed, with no room for the line's width, unlike Unity,
                // whose line bounds also take in the width.
                Bounds b = new Bounds(Local(m_Positions[0]), Vector3.zero);
                foreach (Vector3 p in m_Positions)
                {
                    b.Encapsulate(Local(p));
                }
                return b;
            }
        }

        private Vector3 Local(Vector3 p)
        {
            return useWorldSpace ? transform.InverseTransformPoint(p) : p;
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public sealed class LODGroup : Component
    {
        private LOD[] m_Lods = new LOD[0];
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int lodCount
        {
            get { return m_Lods.Length; }
        }

        public LOD[] GetLODs()
        {
            return (LOD[])m_Lods.Clone();
        }

        public void SetLODs(LOD[] lods)
        {
            m_Lods = lods != null ? (LOD[])lods.Clone() : new LOD[0];
        }

        /// <summary>Forcing a level shows only that level's renderers (a negative level shows them all again).</summary>
        public void ForceLOD(int index)
        {
            for (int i = 0; i < m_Lods.Length; i++)
            {
                foreach (Renderer r in m_Lods[i].renderers ?? new Renderer[0])
                {
                    if (r != null)
                    {
                        // This overwrites each renderer's enabled flag, which the game's own code
                        // can also read and change, unlike Unity, where forcing a level leaves
                        // enabled untouched; with no forced level, nothing here switches levels by
                        // screen height.
                        r.enabled = index < 0 || i == index;
                    }
                }
            }
        }
    }
}
