// Stand-in for UnityEngine.Font: a dynamic font whose glyphs get fixed metrics from their size; no glyph is rasterized.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
        public int glyphWidth;
        public int glyphHeight;
        public int minX;
        public int maxX;
        public int minY;
        public int maxY;
        public int bearing;
        public Vector2 uvBottomLeft;
        public Vector2 uvBottomRight;
        public Vector2 uvTopLeft;
        public Vector2 uvTopRight;
    }

    public sealed class Font : Object
    {
        /// <summary>
        /// Never raised in this stub, since no texture is built; Unity raises it when the font's
        /// atlas is rebuilt.
        /// </summary>
        public static event Action<Font> textureRebuilt;

        private readonly Dictionary<long, CharacterInfo> m_Glyphs = new Dictionary<long, CharacterInfo>();

        public Font()
        {
            material = new Material(Shader.Find("UI/Default Font"));
        }

        public Font(string name) : this()
        {
            this.name = name;
        }

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic
        {
            get { return true; }
        }

        public int fontSize { get; set; } = 16;

        public int ascent
        {
            get { return (int)(fontSize * 0.8f); }
        }

        public int lineHeight
        {
            get { return (int)(fontSize * 1.2f); }
        }

        public CharacterInfo[] characterInfo
        {
            get { return new List<CharacterInfo>(m_Glyphs.Values).ToArray(); }
            set
            {
                m_Glyphs.Clear();
                foreach (CharacterInfo info in value ?? new CharacterInfo[0])
                {
                    m_Glyphs[Key((char)info.index, info.size, info.style)] = info;
                }
            }
        }

        public static string[] GetOSInstalledFontNames()
        {
            // Always empty in this stub; Unity lists the fonts installed on the system.
            return new string[0];
        }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font(fontname) { fontSize = size };
        }

        private static long Key(char ch, int size, FontStyle style)
        {
            return ((long)ch << 32) | ((long)(size & 0xFFFFFF) << 8) | (long)style;
        }

        public bool HasCharacter(char c)
        {
            // Any non-control character counts as present in this stub; Unity checks the font's
            // own glyphs.
            return !char.IsControl(c);
        }

        /// <summary>
        /// Makes glyph metrics for the characters: wide (CJK) characters are a square of the size,
        /// others about half as wide.
        /// </summary>
        public void RequestCharactersInTexture(string characters)
        {
            RequestCharactersInTexture(characters, 0, FontStyle.Normal);
        }

        public void RequestCharactersInTexture(string characters, int size)
        {
            RequestCharactersInTexture(characters, size, FontStyle.Normal);
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            if (characters == null)
            {
                return;
            }
            int px = size > 0 ? size : fontSize;
            foreach (char ch in characters)
            {
                long key = Key(ch, size, style);
                if (m_Glyphs.ContainsKey(key) || char.IsControl(ch))
                {
                    continue;
                }
                bool wide = ch >= 0x1100 && (ch <= 0x115F || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3) || (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFF00 && ch <= 0xFF60));
                // Invented metrics, not Unity's: at 20 px a space advances 5, a wide character 20,
                // others (220 + 10) / 20 = 11, with glyphs spanning y from -4 to 16.
                int advance = ch == ' ' ? px / 4 : (wide ? px : (px * 11 + 10) / 20);
                CharacterInfo info = new CharacterInfo();
                info.index = ch;
                info.size = size;
                info.style = style;
                info.advance = advance;
                info.bearing = 0;
                info.minX = 0;
                info.maxX = ch == ' ' ? 0 : advance;
                info.minY = ch == ' ' ? 0 : -px / 5;
                info.maxY = ch == ' ' ? 0 : px * 4 / 5;
                info.glyphWidth = info.maxX - info.minX;
                info.glyphHeight = info.maxY - info.minY;
                info.uvBottomLeft = Vector2.zero;
                info.uvBottomRight = new Vector2(1f, 0f);
                info.uvTopLeft = new Vector2(0f, 1f);
                info.uvTopRight = Vector2.one;
                m_Glyphs[key] = info;
            }
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            return GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            return GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            return m_Glyphs.TryGetValue(Key(ch, size, style), out info);
        }
    }
}
