// Stand-in for NGUI's NGUIText: the text settings a label hands over before measuring or printing,
// and the measuring itself. Glyphs follow a fixed-width rule: a wide (CJK, full-width) character is
// as wide as the font size, any other half of it; a line is the font size plus the line spacing.
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	public enum SymbolStyle
	{
		None,
		Normal,
		Colored,
	}

	/// <summary>One glyph: its quad (v0 bottom left, v1 top right), texture corners and advance.</summary>
	public class GlyphInfo
	{
		public Vector2 v0;
		public Vector2 v1;
		public Vector2 u0;
		public Vector2 u1;
		public Vector2 u2;
		public Vector2 u3;
		public float advance = 0f;
		public int channel = 0;
	}

	public static UIFont bitmapFont;
	public static GlyphInfo glyph = new GlyphInfo();

	public static int fontSize = 16;
	public static float fontScale = 1f;
	public static float pixelDensity = 1f;
	public static Alignment alignment = Alignment.Left;
	public static Color tint = Color.white;

	public static int rectWidth = 1000000;
	public static int regionWidth = 1000000;
	public static int regionHeight = 1000000;
	public static int maxLines = 0;

	public static bool gradient = false;
	public static Color gradientBottom = Color.white;
	public static Color gradientTop = Color.white;

	public static bool encoding = false;
	public static float spacingX = 0f;
	public static float spacingY = 0f;
	public static bool premultiply = false;
	public static SymbolStyle symbolStyle;

	public static int finalSize = 0;
	public static float finalSpacingX = 0f;
	public static float finalLineHeight = 0f;
	public static bool useSymbols = false;

	/// <summary>Works out the final sizes from the settings.</summary>
	public static void Update()
	{
		finalSize = Mathf.RoundToInt(fontSize / pixelDensity);
		finalSpacingX = spacingX * fontScale;
		finalLineHeight = (finalSize + spacingY) * fontScale;
		useSymbols = bitmapFont != null && bitmapFont.hasSymbols && encoding && symbolStyle != SymbolStyle.None;
	}

	/// <summary>Gets ready to measure or print the text.</summary>
	public static void Prepare(string text)
	{
		Update();
	}

	public static BMSymbol GetSymbol(string text, int index, int textLength)
	{
		return bitmapFont != null ? bitmapFont.MatchSymbol(text, index, textLength) : null;
	}

	/// <summary>Whether the character takes a full em: CJK, Hangul and full-width forms.</summary>
	public static bool IsWide(int ch)
	{
		return (ch >= 0x1100 && ch <= 0x115F)
			|| (ch >= 0x2E80 && ch <= 0xA4CF)
			|| (ch >= 0xAC00 && ch <= 0xD7A3)
			|| (ch >= 0xF900 && ch <= 0xFAFF)
			|| (ch >= 0xFE30 && ch <= 0xFE4F)
			|| (ch >= 0xFF00 && ch <= 0xFF60)
			|| (ch >= 0xFFE0 && ch <= 0xFFE6);
	}

	/// <summary>The glyph of a character under the fixed-width rule.</summary>
	public static GlyphInfo GetGlyph(int ch, int prev)
	{
		float size = finalSize;
		float w = IsWide(ch) ? size : Mathf.Round(size * 0.5f);
		glyph.v0 = new Vector2(0f, -size * fontScale);
		glyph.v1 = new Vector2(w * fontScale, 0f);
		glyph.u0 = new Vector2(0f, 0f);
		glyph.u1 = new Vector2(0f, 1f);
		glyph.u2 = new Vector2(1f, 1f);
		glyph.u3 = new Vector2(1f, 0f);
		glyph.advance = w * fontScale;
		glyph.channel = 0;
		return glyph;
	}

	public static float GetGlyphWidth(int ch, int prev)
	{
		return GetGlyph(ch, prev).advance;
	}

	public static bool IsHex(char ch)
	{
		return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
	}

	public static Color ParseColor24(string text, int offset)
	{
		int r = (NGUIMath.HexToDecimal(text[offset]) << 4) | NGUIMath.HexToDecimal(text[offset + 1]);
		int g = (NGUIMath.HexToDecimal(text[offset + 2]) << 4) | NGUIMath.HexToDecimal(text[offset + 3]);
		int b = (NGUIMath.HexToDecimal(text[offset + 4]) << 4) | NGUIMath.HexToDecimal(text[offset + 5]);
		const float f = 1f / 255f;
		return new Color(f * r, f * g, f * b);
	}

	public static Color ParseColor32(string text, int offset)
	{
		Color c = ParseColor24(text, offset);
		int a = (NGUIMath.HexToDecimal(text[offset + 6]) << 4) | NGUIMath.HexToDecimal(text[offset + 7]);
		c.a = a / 255f;
		return c;
	}

	public static string EncodeColor24(Color c)
	{
		int i = 0xFFFFFF & (ColorToInt(c) >> 8);
		return i.ToString("X6");
	}

	public static string EncodeColor32(Color c)
	{
		return ((uint)ColorToInt(c)).ToString("X8");
	}

	static int ColorToInt(Color c)
	{
		int retVal = 0;
		retVal |= Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f) << 24;
		retVal |= Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f) << 16;
		retVal |= Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f) << 8;
		retVal |= Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255f);
		return retVal;
	}

	static readonly string[] mTags =
	{
		"[-]", "[b]", "[/b]", "[i]", "[/i]", "[u]", "[/u]", "[s]", "[/s]", "[c]", "[/c]",
		"[sub]", "[/sub]", "[sup]", "[/sup]", "[/url]", "[/rub]", "[dot]", "[/dot]",
	};

	/// <summary>
	/// If a markup tag starts at the index ([RRGGBB], [RRGGBBAA], [AA], [-], [b], [i], [u], [s], [c],
	/// [sub], [sup], [url=...], the ruby tags and their closing forms), moves past it and says so.
	/// </summary>
	public static bool ParseSymbol(string text, ref int index)
	{
		int length = text.Length;
		if (index >= length || text[index] != '[')
		{
			return false;
		}
		foreach (string tag in mTags)
		{
			if (string.CompareOrdinal(text, index, tag, 0, tag.Length) == 0)
			{
				index += tag.Length;
				return true;
			}
		}
		if (index + 3 < length && text[index + 3] == ']' && IsHex(text[index + 1]) && IsHex(text[index + 2]))
		{
			index += 4;
			return true;
		}
		if (index + 7 < length && text[index + 7] == ']' && IsHexRun(text, index + 1, 6))
		{
			index += 8;
			return true;
		}
		if (index + 9 < length && text[index + 9] == ']' && IsHexRun(text, index + 1, 8))
		{
			index += 10;
			return true;
		}
		if (string.CompareOrdinal(text, index, "[url=", 0, 5) == 0)
		{
			int end = text.IndexOf(']', index + 5);
			if (end != -1)
			{
				index = end + 1;
				return true;
			}
		}
		if (string.CompareOrdinal(text, index, "[rub<", 0, 5) == 0)
		{
			int end = text.IndexOf(">]", index + 5, System.StringComparison.Ordinal);
			if (end != -1)
			{
				index = end + 2;
				return true;
			}
		}
		return false;
	}

	static bool IsHexRun(string text, int offset, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			if (!IsHex(text[offset + i]))
			{
				return false;
			}
		}
		return true;
	}

	static int LinesThatFit()
	{
		int lines = maxLines > 0 ? maxLines : int.MaxValue;
		if (regionHeight < 1000000 && finalLineHeight > 0f)
		{
			int byHeight = Mathf.FloorToInt((regionHeight + spacingY * fontScale) / finalLineHeight);
			lines = Mathf.Min(lines, byHeight);
		}
		return lines;
	}

	/// <summary>
	/// Breaks the text into lines no wider than the region (at a space when the line has one, else
	/// before the character that does not fit) and keeps the lines that fit the region's height and
	/// the line limit. False if some of the text did not fit.
	/// </summary>
	public static bool WrapText(string text, out string finalText)
	{
		if (string.IsNullOrEmpty(text))
		{
			finalText = "";
			return true;
		}
		int lineLimit = LinesThatFit();
		if (lineLimit < 1)
		{
			finalText = "";
			return false;
		}
		StringBuilder sb = new StringBuilder(text.Length + 8);
		int lines = 1;
		float x = 0f;
		int lineStart = 0;
		int lastSpace = -1;
		float widthAtSpace = 0f;
		bool fits = true;

		for (int i = 0; i < text.Length;)
		{
			if (encoding)
			{
				int start = i;
				if (ParseSymbol(text, ref i))
				{
					sb.Append(text, start, i - start);
					continue;
				}
			}
			char ch = text[i];
			if (ch == '\n')
			{
				if (lines >= lineLimit)
				{
					fits = false;
					break;
				}
				sb.Append(ch);
				++lines;
				x = 0f;
				lineStart = sb.Length;
				lastSpace = -1;
				++i;
				continue;
			}
			float adv = GetGlyphWidth(ch, 0);
			float step = x > 0f ? adv + finalSpacingX : adv;
			if (x > 0f && x + step > regionWidth)
			{
				if (lines >= lineLimit)
				{
					fits = false;
					break;
				}
				++lines;
				if (ch == ' ')
				{
					// The space that does not fit becomes the line break.
					sb.Append('\n');
					x = 0f;
					lineStart = sb.Length;
					lastSpace = -1;
					++i;
					continue;
				}
				if (lastSpace > lineStart)
				{
					// Break at the last space: it becomes the line break.
					sb[lastSpace] = '\n';
					x = Mathf.Max(0f, x - widthAtSpace - finalSpacingX);
					lineStart = lastSpace + 1;
					lastSpace = -1;
					step = x > 0f ? adv + finalSpacingX : adv;
				}
				else
				{
					sb.Append('\n');
					x = 0f;
					lineStart = sb.Length;
					lastSpace = -1;
					step = adv;
				}
			}
			if (ch == ' ')
			{
				lastSpace = sb.Length;
				widthAtSpace = x + step;
			}
			sb.Append(ch);
			x += step;
			++i;
		}
		finalText = sb.ToString();
		return fits;
	}

	/// <summary>The size of the text as printed: the widest line by the number of lines.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		float x = 0f;
		float maxX = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length;)
		{
			if (encoding && ParseSymbol(text, ref i))
			{
				continue;
			}
			char ch = text[i++];
			if (ch == '\n')
			{
				maxX = Mathf.Max(maxX, x);
				x = 0f;
				++lines;
				continue;
			}
			float adv = GetGlyphWidth(ch, 0);
			x += x > 0f ? adv + finalSpacingX : adv;
		}
		maxX = Mathf.Max(maxX, x);
		return new Vector2(maxX, lines * finalLineHeight - spacingY * fontScale);
	}

	/// <summary>Moves the vertices of the last line (from indexOffset) to the line's alignment.</summary>
	public static void Align(BetterList<Vector3> verts, int indexOffset, float printedWidth, int elements = 4)
	{
		float padding;
		switch (alignment)
		{
			case Alignment.Right:
				padding = rectWidth - printedWidth;
				break;
			case Alignment.Center:
				padding = Mathf.Round((rectWidth - printedWidth) * 0.5f);
				break;
			default:
				return;
		}
		if (padding < 0f)
		{
			padding = 0f;
		}
		for (int i = indexOffset; i < verts.size; ++i)
		{
			Vector3 v = verts.buffer[i];
			v.x += padding;
			verts.buffer[i] = v;
		}
	}

	/// <summary>
	/// Each printed character's box as two vertices (bottom left, top right) with its index in the
	/// text; the first line's top is at y 0 and lines go down.
	/// </summary>
	public static void PrintExactCharacterPositions(string text, BetterList<Vector3> verts, BetterList<int> indices)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		Prepare(text);
		float lineHeight = finalLineHeight;
		float x = 0f;
		float y = 0f;
		int lineStart = verts.size;
		for (int i = 0; i < text.Length;)
		{
			if (encoding && ParseSymbol(text, ref i))
			{
				continue;
			}
			char ch = text[i];
			if (ch == '\n')
			{
				Align(verts, lineStart, x, 2);
				lineStart = verts.size;
				x = 0f;
				y += lineHeight;
				++i;
				continue;
			}
			float adv = GetGlyphWidth(ch, 0);
			if (x > 0f)
			{
				x += finalSpacingX;
			}
			verts.Add(new Vector3(x, -y - finalSize * fontScale));
			verts.Add(new Vector3(x + adv, -y));
			indices.Add(i);
			x += adv;
			++i;
		}
		Align(verts, lineStart, x, 2);
	}

	/// <summary>The index of the character whose box holds the point, or -1.</summary>
	public static int GetExactCharacterIndex(BetterList<Vector3> verts, BetterList<int> indices, Vector2 pos)
	{
		for (int i = 0; i < indices.size; ++i)
		{
			int i0 = i << 1;
			int i1 = i0 + 1;
			float x0 = verts[i0].x;
			if (pos.x < x0)
			{
				continue;
			}
			float x1 = verts[i1].x;
			if (pos.x > x1)
			{
				continue;
			}
			float y0 = verts[i0].y;
			if (pos.y < y0)
			{
				continue;
			}
			float y1 = verts[i1].y;
			if (pos.y > y1)
			{
				continue;
			}
			return indices[i];
		}
		return -1;
	}

	/// <summary>The index of the character nearest the point: the nearest line first, then the nearest box on it.</summary>
	public static int GetApproximateCharacterIndex(BetterList<Vector3> verts, BetterList<int> indices, Vector2 pos)
	{
		float bestX = float.MaxValue;
		float bestY = float.MaxValue;
		int best = 0;
		for (int i = 0; i < indices.size; ++i)
		{
			Vector3 a = verts[i << 1];
			Vector3 b = verts[(i << 1) + 1];
			float cy = (a.y + b.y) * 0.5f;
			float cx = (a.x + b.x) * 0.5f;
			float dy = Mathf.Abs(pos.y - cy);
			float dx = Mathf.Abs(pos.x - cx);
			if (dy < bestY - 0.001f || (Mathf.Abs(dy - bestY) <= 0.001f && dx < bestX))
			{
				bestY = dy;
				bestX = dx;
				best = indices[i];
			}
		}
		return best;
	}
}
