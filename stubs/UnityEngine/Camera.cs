// Stand-in for UnityEngine.Camera (real projection math from its transform and settings), Light, RenderSettings,
// QualitySettings and ScreenCapture. Rendering clears the target to the background colour; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Cameras keep Unity's projection and point-conversion maths, built from their transform,
    /// field of view and pixel rect. The frame's RenderAll clears each camera's target in depth
    /// order and draws nothing. Quality levels change only a number. Screenshots copy the screen
    /// texture as it was last cleared.
    /// </summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreRender;
        private float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera()
        {
            s_Cameras.Add(this);
        }

        internal override void DestroyNow()
        {
            s_Cameras.Remove(this);
            base.DestroyNow();
        }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera current { get; private set; }

        /// <summary>The enabled cameras on active objects of the scenes, by depth.</summary>
        public static Camera[] allCameras
        {
            get { return s_Cameras.Where(c => c && c.gameObject != null && !c.gameObject.m_IsAsset && c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray(); }
        }

        /// <summary>Renders every camera, lowest depth first, as the end of each frame does.</summary>
        internal static void RenderAll()
        {
            foreach (Camera cam in allCameras)
            {
                if (cam)
                {
                    cam.Render();
                }
            }
        }

        /// <summary>The pixels the camera covers, of its target texture or of the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                float xMin = Mathf.Clamp01(r.xMin) * w;
                float yMin = Mathf.Clamp01(r.yMin) * h;
                float xMax = Mathf.Clamp01(r.xMax) * w;
                float yMax = Mathf.Clamp01(r.yMax) * h;
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
            set
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>World to camera space, looking down -z as OpenGL does.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize;
                    float w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        // Points: screen is in pixels of pixelRect, with z the distance along the view; viewport is 0..1.

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = Mathf.Abs(clip.w) > 1e-7f ? clip.w : 1e-7f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float x = position.x * 2f - 1f;
            float y = position.y * 2f - 1f;
            float d = position.z;
            Vector3 view;
            if (orthographic)
            {
                view = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -d);
            }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                view = new Vector3(x * t * aspect * d, y * t * d, -d);
            }
            return cameraToWorldMatrix.MultiplyPoint(view);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width > 0f ? (position.x - p.x) / p.width : 0f, p.height > 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        /// <summary>A ray from the near plane through the point, away from the camera.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>Runs the pre-render callback and clears the target as the clear flags say; nothing is drawn.</summary>
        public void Render()
        {
            Camera previous = current;
            current = this;
            try
            {
                // Only onPreRender is raised; Unity also raises onPreCull and onPostRender around
                // a render.
                if (onPreRender != null)
                {
                    onPreRender(this);
                }
                if (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox)
                {
                    RenderTexture target = targetTexture ?? RenderTexture.Screen;
                    // A Skybox camera fills the target with the ambient sky colour, where Unity
                    // draws the skybox material. Depth and Nothing leave the target as it is,
                    // though Unity clears the depth buffer for Depth.
                    target.Clear(clearFlags == CameraClearFlags.SolidColor ? backgroundColor : RenderSettings.ambientSkyColor);
                }
            }
            finally
            {
                current = previous;
            }
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color ambientSkyColor
        {
            get { return ambientLight; }
            set { ambientLight = value; }
        }

        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int s_Level = 5;

        public static string[] names
        {
            get { return (string[])s_Names.Clone(); }
        }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        /// <summary>
        /// applyExpensiveChanges is ignored, and only the stored level number changes; no settings
        /// that Unity ties to a level are applied.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the screen's pixels as a PNG; a relative name is taken from the working folder, as on desktop.</summary>
        public static void CaptureScreenshot(string filename)
        {
            CaptureScreenshot(filename, 1);
        }

        public static void CaptureScreenshot(string filename, int superSize)
        {
            // Writes the file at once from the screen as it was last cleared, where Unity captures
            // at the end of the current frame.
            Texture2D shot = CaptureScreenshotAsTexture(superSize);
            string path = Path.GetFullPath(filename);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(path, shot.EncodeToPNG());
        }

        public static Texture2D CaptureScreenshotAsTexture()
        {
            return CaptureScreenshotAsTexture(1);
        }

        /// <summary>
        /// superSize is ignored: the shot is always the screen's own size, where Unity multiplies
        /// the resolution by it.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            RenderTexture screen = RenderTexture.Screen;
            Texture2D shot = new Texture2D(screen.width, screen.height, TextureFormat.RGB24, false);
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = screen;
            shot.ReadPixels(new Rect(0, 0, screen.width, screen.height), 0, 0);
            RenderTexture.active = previous;
            return shot;
        }
    }
}
