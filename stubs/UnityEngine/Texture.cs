// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and WebCamTexture: sizes, settings and a pixel buffer in memory.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RGBAHalf = 17,
        RGBAFloat = 20,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47,
        ASTC_RGBA_4x4 = 54
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9,
        ARGBFloat = 11,
        R8 = 16
    }

    public enum RenderTextureReadWrite
    {
        Default,
        Linear,
        sRGB
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int mipmapCount { get; protected set; } = 1;

        public Vector2 texelSize
        {
            get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); }
        }
    }

    /// <summary>A texture whose pixels live in memory; (0, 0) is the bottom-left pixel, as in Unity.</summary>
    public class Texture2D : Texture
    {
        internal Color[] m_Pixels;
        private TextureFormat m_Format;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(width, 0);
            m_Height = Math.Max(height, 0);
            m_Format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(m_Width, m_Height), 1), 2)) : 1;
            m_Pixels = new Color[m_Width * m_Height];
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        public bool isReadable
        {
            // Always true in this stub; in Unity it is false for a texture not imported as
            // readable or made unreadable by Apply.
            get { return true; }
        }

        /// <summary>Keeps what the format can hold: no alpha in RGB24, one channel in Alpha8.</summary>
        private Color Stored(Color c)
        {
            switch (m_Format)
            {
                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.ETC_RGB4:
                    c.a = 1f;
                    break;
                case TextureFormat.Alpha8:
                    c = new Color(1f, 1f, 1f, c.a);
                    break;
            }
            // Colours are kept as full floats, so a colour set in an 8-bit format such as RGBA32
            // reads back unrounded here, while Unity stores 8 bits per channel and rounds it.
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
            {
                return Color.clear;
            }
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>Samples at normalized coordinates, blending the four nearest pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f;
            float y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x);
            int y0 = Mathf.FloorToInt(y);
            float fx = x - x0;
            float fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return;
            }
            m_Pixels[y * m_Width + x] = Stored(color);
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, m_Width, m_Height);
        }

        public Color[] GetPixels(int miplevel)
        {
            // The mip level is ignored and the full-size pixels come back; Unity returns that
            // level's smaller array.
            return GetPixels();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = m_Pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            // The mip level is ignored and the base level is written; Unity writes the pixels of
            // the given level.
            SetPixels(colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    m_Pixels[(y + row) * m_Width + x + col] = Stored(colors[row * blockWidth + col]);
                }
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = Stored(colors[i]);
            }
        }

        /// <summary>The pixels are used as they are set; nothing is uploaded.</summary>
        public void Apply()
        {
            Apply(true, false);
        }

        public void Apply(bool updateMipmaps)
        {
            Apply(updateMipmaps, false);
        }

        /// <summary>
        /// Empty in this stub: nothing is uploaded, no mipmaps are rebuilt and the texture stays
        /// readable, whereas Unity uploads to the GPU and with makeNoLongerReadable frees the copy
        /// kept in memory.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>Gives the texture a new size; its pixels are then undefined (here: cleared).</summary>
        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(width, 0);
            m_Height = Math.Max(height, 0);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Format = format;
            return Resize(width, height);
        }

        /// <summary>Copies pixels of the active render texture (or the screen) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active ?? RenderTexture.Screen;
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    int fx = sx + col;
                    int fy = sy + row;
                    if (fx < 0 || fy < 0 || fx >= from.width || fy >= from.height)
                    {
                        continue;
                    }
                    // Every copied pixel gets the render texture's clear colour, as nothing is
                    // drawn; Unity reads the rendered pixels back from the GPU.
                    SetPixel(destX + col, destY + row, from.m_Fill);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            return ImageConversion.EncodeToPNG(this);
        }

        public bool LoadImage(byte[] data)
        {
            return ImageConversion.LoadImage(this, data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            return ImageConversion.LoadImage(this, data, markNonReadable);
        }

        internal void SetFromImage(int width, int height, Color32[] topDownPixels)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                int from = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    m_Pixels[y * width + x] = topDownPixels[from + x];
                }
            }
        }
    }

    public static class ImageConversion
    {
        /// <summary>8-bit RGBA PNG of the texture, top row first as PNG stores it.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width;
            int h = tex.height;
            byte[] rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.m_Pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            return PngCodec.Encode(w, h, rgba);
        }

        /// <summary>Loads a PNG into the texture, which takes the image's size. Other formats are refused.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            int w;
            int h;
            // Only PNG decodes here and markNonReadable is ignored; Unity's LoadImage also accepts
            // JPG.
            Color32[] pixels = PngCodec.Decode(data, out w, out h);
            if (pixels == null)
            {
                return false;
            }
            tex.SetFromImage(w, h, pixels);
            return true;
        }
    }

    /// <summary>A render target; as nothing is drawn, its content is the colour it was last cleared to.</summary>
    public class RenderTexture : Texture
    {
        internal Color m_Fill;
        private static RenderTexture s_Screen;

        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            // The readWrite argument is ignored in this stub; in Unity it chooses linear or sRGB
            // conversion.
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        /// <summary>What the cameras without a target texture clear: the screen's pixels.</summary>
        internal static RenderTexture Screen
        {
            get
            {
                int w = UnityEngine.Screen.width;
                int h = UnityEngine.Screen.height;
                if (s_Screen == null || s_Screen.width != w || s_Screen.height != h)
                {
                    s_Screen = new RenderTexture(w, h, 24);
                }
                return s_Screen;
            }
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isCreated { get; private set; }

        public bool Create()
        {
            // Only a flag here; Unity allocates the GPU resources.
            isCreated = true;
            return true;
        }

        public void Release()
        {
            isCreated = false;
        }

        public void DiscardContents()
        {
            m_Fill = Color.clear;
        }

        internal void Clear(Color color)
        {
            m_Fill = color;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0, RenderTextureFormat.Default);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // A new texture on every call; Unity hands out pooled textures and reuses released
            // ones.
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
            {
                temp.Release();
                if (active == temp)
                {
                    active = null;
                }
            }
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>A camera feed; this machine has no camera, so it never plays and its pixels stay clear.</summary>
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture() : this("", 0, 0)
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            m_Width = 16;
            m_Height = 16;
        }

        public static WebCamDevice[] devices
        {
            // Always empty in this stub; Unity lists the attached cameras.
            get { return new WebCamDevice[0]; }
        }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>With no device of that name there is nothing to play.</summary>
        public void Play()
        {
            Debug.LogError("Cannot start the web cam: no device found.");
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public Color32[] GetPixels32()
        {
            return new Color32[width * height];
        }
    }
}
