/*
 * Builds NGUI label geometry (quad vertices, UVs and vertex colors) for text that may carry ruby
 * annotations, emphasis dots and NGUI-style markup. Callers can first expand [dot] spans into ruby
 * tags or strip ruby tags. PrintWithRuby then walks the text and hands every bracketed tag to the
 * private ParseSymbol. ParseSymbol advances the index, updates style flags and the color stack,
 * and on a ruby opening tag measures the annotation and base widths and switches the mode to
 * RUBYSTART. The color stack, alpha and gradient colors are static and shared between calls;
 * PrintWithRuby seeds the stack with white and clears it when done.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Text;

namespace Wizard
{
	public static class RubyText
	{
		/// <summary>
		/// Ruby markup has the form '[rub&lt;annotation&gt;]base[/rub]': the annotation sits
		/// between rubStartStr and rubEndStr, and the base text runs up to rubTagEndStr.
		/// </summary>
		private const string rubStartStr = "[rub<";
		private const string rubEndStr = ">]";
		private const string rubTagEndStr = "[/rub]";

		/// <summary>
		/// True for the space character and three other fixed code points. PrintWithRuby emits no
		/// quad for these unless an underline or strike turns them into a bar character.
		/// </summary>
		private static bool IsSpace(int ch)
		{
			if (ch == ' ' || ch == 8202 || ch == 8203 || ch == 8201) return true;
			return false;
		}

		/// <summary>
		/// Gradient colors for the current glyph's bottom and top edges, reused for every quad.
		/// </summary>
		private static Color32 s_c0;
		private static Color32 s_c1;

		/// <summary>
		/// ruby用Dot表記からRubyタグに置き換える
		/// ruby表記で同じ表記をするのはそれなりにコストがかかる割とよくある表記であるため
		/// 実装上Dotで表記した方が幅などを計算しやすいため、Dotで表記したテキストをRubyタグに置き換えて処理する
		/// </summary>
		public static string ReplaceDotTagToRubyTag(string text)
		{
			// The lazy match makes '[dot]A[/dot] x [dot]B[/dot]' two separate replacements. The
			// dot tags are dropped and only group 2 is converted.
			return Regex.Replace(text, @"(\[dot\])(.+?)(\[\/dot\])", m =>
			{
				return ConvertRubyTagForDotText(m.Groups[2].Value);
			});
		}

		/// <summary>
		/// Rubyが付いたテキストからRubyタグを取り除く
		/// </summary>
		public static string RemoveRubyTag(string text)
		{
			// Drops each opening tag together with its annotation text, then every closing tag, so
			// '[rub<yomi>]X[/rub]' gives 'X'. The pattern's '.' does not cross a line break, so an
			// annotation containing one stays in the text.
			return Regex.Replace(Regex.Replace(text, @"\[rub<.*?>\]", ""), @"\[/rub\]", "");
		}

		/// <summary>
		/// dot用の表記をしているテキストのタグをRubyタグに変換する関数
		/// </summary>
		private static string ConvertRubyTagForDotText(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
			{
				// Each character gets its own one-character '・' annotation, so 'AB' becomes
				// '[rub<・>]A[/rub][rub<・>]B[/rub]'. ParseSymbol later recognises exactly this
				// annotation and sets isDot.
				sb.Append(string.Format("[rub<・>]{0}[/rub]", c));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Parse a symbol under the cursor, advancing it appropriately.
		/// </summary>

		static public bool ParseSymbol(string text, ref int index, BetterList<Color> colors, bool premultiply,
			ref int sub, ref bool bold, ref bool italic, ref bool underline, ref bool strike, ref bool ignoreColor)
		{
			// Passes isRuby false, so a ruby opening tag makes the parser skip past the annotation
			// and its '>]'. The measured widths and the dot flag land in these locals and are
			// discarded.
			float a = 0f;
			float b = 0f;
			bool isDot = false;

			return ParseSymbol(text, ref index, colors, premultiply, ref sub, ref bold, ref italic, ref underline, ref strike, ref ignoreColor, ref a, ref b, false, ref isDot);
		}
		static private bool ParseSymbol(string text, ref int index, BetterList<Color> colors, bool premultiply,
			ref int sub, ref bool bold, ref bool italic, ref bool underline, ref bool strike, ref bool ignoreColor, ref float rubyTotalAdvanceRaw, ref float charWithRubyTotalAdvance, bool isRuby, ref bool isDot)
		{
			int textLen		= text.Length;
			int remainLen	= textLen - index;

			// 途中に '[rub<' が含まれると中断されてしまうことがあるため、 '>]' が見つかったらタグではなくただの文字として扱う様にしている
			if (index + 1 < textLen && text.Substring(index, rubEndStr.Length) == rubEndStr)
			{
				if (isRuby) sub = (int)eSubscriptMode.RUBYEND;
				index += rubEndStr.Length;
				return true;
			}

			// Not enough space left for a symbol? No parsing
			if (remainLen < 3 || text[index] != '[') return false;

			// Color tag
			if (text[index + 2] == ']')
			{
				// [-] pops the color stack but never its bottom entry, which PrintWithRuby seeds
				// with white.
				if (text[index + 1] == '-')
				{
					if (colors != null && colors.size > 1) colors.RemoveAt(colors.size - 1);
					index += 3;
					return true;
				}
				else
				{
					// One-letter style tags set their flag, and the matching four-character
					// closing tags below clear it.
					string s = text.Substring(index, 3);
					switch (s)
					{
						case "[b]": bold 	  = true; index += 3; return true;
						case "[i]": italic 	  = true; index += 3; return true;
						case "[u]": underline = true; index += 3; return true;
						case "[s]": strike 	  = true; index += 3; return true;
						case "[c]": ignoreColor = true; index += 3; return true;
					}
				}
			}
			if (remainLen < 4) return false;

			// [-] or [/tag] 
			if (text[index + 3] == ']')
			{
				string s = text.Substring(index, 4);

				switch (s)
				{
					case "[/b]": bold 	  = false; index += 4; return true;
					case "[/i]": italic   = false; index += 4; return true;
					case "[/u]": underline= false; index += 4; return true;
					case "[/s]": strike   = false; index += 4; return true;
					case "[/c]": ignoreColor = false; index += 4; return true;
				}

				// A '[' followed by two hex digits and ']' sets the shared alpha. For example,
				// '[80]' gives 0x80 = 128, and 128 / 255 ≈ 0.50.
				if (NGUIText.IsHex(text[index + 1]) && NGUIText.IsHex(text[index + 2]))
				{
					mAlpha = (NGUIMath.HexToDecimal(text[index + 1]) << 4 |
						NGUIMath.HexToDecimal(text[index + 2])) / 255f;
					index += 4;
					return true;
				}
			}
			if (remainLen < 5) return false;

			// [sub] or [sup]
			if (text[index + 4] == ']')
			{
				string s = text.Substring(index, 5);

				switch (s)
				{
					case "[sub]": sub = (int)eSubscriptMode.SUBSCRIPT; index += 5; return true;
					case "[sup]": sub = (int)eSubscriptMode.SUPERSCRIPT; index += 5; return true;
				}
			}

			// ルビ
			if (text[index + 4] == '<')
			{
				string s = text.Substring(index, 5);

				if (s == rubStartStr)
				{
					// From here index points at the first annotation character, and the loop below
					// reads ahead without moving it.
					index += rubStartStr.Length;

					// ルビ幅を計算
					bool isFadeStart = false;
					rubyTotalAdvanceRaw = 0f;
					int count = 0;
					StringBuilder sb = new StringBuilder();
					// Measures the annotation up to '>]'. count includes every character except
					// line breaks, including those of embedded fade tags, so that index can later
					// jump past the annotation. Only characters outside fade tags add glyph
					// advance plus spacing to rubyTotalAdvanceRaw and go into sb. The loop
					// condition keeps the two-character Substring in range.
					for (int i = index; i + rubEndStr.Length < textLen; i++)
					{
						char current = text[i];
						if (current == '\n') continue;
						if (text.Substring(i, rubEndStr.Length) == rubEndStr) break;
						count++; // ルビ終了文字数のカウント

						// グラデーションのタグをスキップする
						if (!isFadeStart && IsFadeTagStart(text, i))
						{
							isFadeStart = true;
						}
						if (isFadeStart)
						{
							if (current == ']')
							{
								isFadeStart = false;
							}
						}
						else
						{
							// Kerning uses the previous raw text character, or 0 at the start of
							// the text.
							int prev = i > 0 ? text[i - 1] : 0;
							rubyTotalAdvanceRaw += NGUIText.finalSpacingX + NGUIText.GetGlyph(current, prev).advance;
							sb.Append(current);
						}
					}

					// In ruby mode index stays on the annotation, so PrintWithRuby draws it next.
					// The base text is measured from just past '>]' up to '[/rub]' (or the end)
					// into charWithRubyTotalAdvance, skipping line breaks and fade tags the same
					// way.
					if (isRuby)
					{
						// ルビ付きの文字の幅を計算
						bool isFadeStart2 = false;
						charWithRubyTotalAdvance = 0f;
						for (int i = index + count + rubEndStr.Length; i < textLen; i++)
						{
							char current = text[i];
							if (current == '\n') continue;
							if (i + rubTagEndStr.Length <= textLen && text.Substring(i, rubTagEndStr.Length) == rubTagEndStr) break;

							// グラデーションのタグをスキップする
							if (!isFadeStart2 && IsFadeTagStart(text, i))
							{
								isFadeStart2 = true;
							}
							if (isFadeStart2)
							{
								if (current == ']')
								{
									isFadeStart2 = false;
								}
							}
							else
							{
								int prev = i > 0 ? text[i - 1] : 0;
								charWithRubyTotalAdvance += NGUIText.finalSpacingX + NGUIText.GetGlyph(current, prev).advance;
							}
						}

						// Only an annotation that is exactly '・', as produced by
						// ConvertRubyTagForDotText, counts as an emphasis dot.
						if (sb.ToString() == "・")
						{
							isDot = true;
						}
						else
						{
							isDot = false;
						}

						sub = (int)eSubscriptMode.RUBYSTART;
					}
					else
					{
						// Without ruby, the annotation and '>]' are skipped so only the base text
						// is drawn, in normal mode. If they reach the end of the text, index stays
						// on the annotation and it is drawn as ordinary text.
						if (textLen > index + count + rubEndStr.Length)
						{
							index += count + rubEndStr.Length;
						}
						sub = (int)eSubscriptMode.NORMAL;
					}

					return true;
				}
			}
			if (remainLen < 6) return false;

			// [/sub]
			if (text[index + 5] == ']')
			{
				string s = text.Substring(index, 6);

				switch (s)
				{
					case "[/sub]": sub = (int)eSubscriptMode.NORMAL; index += 6; return true;
					case "[/sup]": sub = (int)eSubscriptMode.NORMAL; index += 6; return true;
					// [/rub] returns to normal mode. PrintWithRuby keeps shifting later characters
					// left by the accumulated ruby width.
					case rubTagEndStr: sub = (int)eSubscriptMode.NORMAL; index += 6; return true;
					case "[/url]": index += 6; return true;
				}
			}
			// '[url=...]' is consumed up to its ']'; with no ']', the rest of the text is
			// consumed.
			if (text[index + 1] == 'u' && text[index + 2] == 'r' && text[index + 3] == 'l' && text[index + 4] == '=')
			{
				int closingBracket = text.IndexOf(']', index + 4);

				if (closingBracket != -1)
				{
					index = closingBracket + 1;
					return true;
				}
				else
				{
					index = text.Length;
					return true;
				}
			}
			if (remainLen < 8) return false;
			Color c;

			// Color with alpha
			if (text[index + 7] == ']')
			{
				// For '[RRGGBB]', parsing and re-encoding must reproduce the six digits (ignoring
				// case), so bracketed non-hex text is not taken as a color. The new color inherits
				// the alpha of the current top of the stack.
				c = NGUIText.ParseColor24(text, index + 1);
				if (NGUIText.EncodeColor24(c) != text.Substring(index + 1, 6).ToUpper()) return false;

				if (colors != null)
				{
					c.a = colors[colors.size - 1].a;

					// With premultiply, every component, alpha included, is multiplied by the
					// alpha. For example, alpha 0.5 halves RGB and leaves alpha 0.25.
					if (premultiply && c.a != 1f)
						c = Color.Lerp(mInvisible, c, c.a);

					colors.Add(c);
				}
				index += 8;
				return true;
			}
			if (remainLen < 10) return false;

			// Color with alpha
			if (text[index + 9] == ']')
			{
				// '[RRGGBBAA]' gets the same round-trip check over eight digits, and its alpha
				// comes from the tag itself.
				c = NGUIText.ParseColor32(text, index + 1);
				if (NGUIText.EncodeColor32(c) != text.Substring(index + 1, 8).ToUpper()) return false;

				if (colors != null)
				{
					if (premultiply && c.a != 1f)
						c = Color.Lerp(mInvisible, c, c.a);

					colors.Add(c);
				}
				index += 10;
				return true;
			}
			// Any other bracketed text is not a tag and is drawn as characters.
			return false;
		}

		/// <summary>
		/// [0xFFFFFFFF]::: [0xFFFFFFF]　などのグラデーションタグなのか
		/// </summary>
		static bool IsFadeTagStart(string text, int offset)
		{
			// [0xFFFFFFFF] このタグを取得する
			if (offset + 3 >= text.Length) return false;
			// Matches '[', two hex digits and ']' at offset, the same shape as the alpha tag. The
			// measuring loops treat everything from here through the next ']' as markup with no
			// width.
			if (text[offset] == '[' && text[offset + 3] == ']') {
				char c1 = text[offset + 1];
				char c2 = text[offset + 2];
				if (NGUIText.IsHex(c1) && NGUIText.IsHex(c2))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// この UILabel に対する FillBuffers() 関数の copy です
		/// Ruby 機能を使用した場合は FillBuffers( ) 関数のほうが比較対象になってしまうため、ここで処理を書いて吸収を行っています
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="verts">Verts.</param>
		/// <param name="uvs">Uvs.</param>
		/// <param name="cols">Cols.</param>
		public static void PrintWithRuby(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, UILabel uiLabel = null)
		{
			if (string.IsNullOrEmpty(text)) return;

			// A UICurveLabel on the same object, when present, supplies per-character height and
			// rotation. Init gets the full marked-up text, and later calls pass the raw index i.
			UICurveLabel curveLabel = uiLabel.GetComponent<UICurveLabel>();
			if (null != curveLabel)
			{
				curveLabel.Init(text);
			}

			// 今回のテキストの情報から設定の初期化
			int indexOffset = verts.size;
			NGUIText.Prepare(text);

			// Seeds the color stack with a white bottom entry; [-] never removes it and the stack
			// is cleared at the end.
			mColors.Add(Color.white);
			mAlpha = 1f;

			int ch = 0;
			int prev = 0;

			float x = 0f;              // 字面の前側の x ベタ位置
			float fx = 0f;             // 前提のその他の要素を入れた x ベタ位置
			float y = 0f;              // 文字列底面のベタ位置
			float maxX = 0f;           // 一行の最大幅

			float size = NGUIText.finalSize;

			Color cg0 = NGUIText.tint * NGUIText.gradientBottom;
			Color cg1 = NGUIText.tint * NGUIText.gradientTop;
			Color32 uvc = NGUIText.tint;

			int textLength = text.Length;

			Rect uvRect = new Rect();

			float textureWidth = 0f;
			float textureHeight = 0f;

			float pixelDensity = size * NGUIText.pixelDensity;

			bool subscript = false;
			int subMode = 0;
			bool bold = false;
			bool italic = false;
			bool underline = false;
			bool strike = false;
			bool ignoreColor = false;

#region ルビ系変数宣言
			// ルビ等で使用する変数
			float old = 0f;
			// rubyAdd is the total annotation width already drawn on this line. Every later
			// character is shifted left by it, so annotations take no horizontal room, and fx
			// tracks the same widths for the fit test and alignment.
			float rubyAdd = 0f;
			// Filled by ParseSymbol on each ruby opening tag with the annotation's unscaled width
			// and the base text's width.
			float rubyTotalAdvanceRaw = 0f;
			float charWithRubyTotalAdvance = 0f;
			bool enableSubscript = false;       // ルビ寄せにおいて文字位置を擦らすかどうか
			bool isRuby = uiLabel.IsRuby;

			// ルビのY位置調整値
			float RubyMargin = NGUIText.fontScale * NGUIText.fontSize * uiLabel.RubyMargin;
			// 傍点のY位置調整値
			float DotMargin = NGUIText.fontScale * NGUIText.fontSize * uiLabel.DotMargin;

			bool isDot = false;
#endregion
			// Bitmap fonts have their own texture
			if (NGUIText.bitmapFont != null)
			{
				uvRect = NGUIText.bitmapFont.uvRect;
				textureWidth  = uvRect.width / NGUIText.bitmapFont.texWidth;
				textureHeight = uvRect.height / NGUIText.bitmapFont.texHeight;
			}

			for (int i = 0; i < textLength; ++i)
			{
				ch = text[i];
				old = x;

				// Start a new line
				if (ch == '\n')
				{
					// A line break records the widest line and aligns the finished line. It then
					// resets the pen, the kerning and, in ruby mode, the per-line ruby offsets.
					if (x > maxX) maxX = x;

					if (NGUIText.alignment != NGUIText.Alignment.Left)
					{
						NGUIText.Align(verts, indexOffset, CalcAlignPrintedWidth(x, fx, isRuby), 4);
						indexOffset = verts.size;
					}
					x = 0;
					y += NGUIText.finalLineHeight;
					prev = 0;

					if (isRuby)
					{
						rubyAdd = 0f;               // ルビのずらし幅をリセット
						fx = 0f;
					}
					continue;
				}

				// Other control characters draw nothing but still become the kerning predecessor.
				if (ch < ' ')
				{
					prev = ch;
					continue;
				}

				// Color changing and emoticons are on hold until the end for improved performance
				if (NGUIText.encoding)
				{
					// ParseSymbol leaves i on the first character after the tag, and --i offsets
					// the loop's ++i. After a ruby opening tag in ruby mode, that character is the
					// first annotation character.
					if (ParseSymbol(text, ref i, mColors, NGUIText.premultiply, ref subMode, ref bold, ref italic, ref underline, ref strike, ref ignoreColor, ref rubyTotalAdvanceRaw, ref charWithRubyTotalAdvance, isRuby, ref isDot))
					{
						Color col;
						// With [c], the tag color is used as is and only the tint's alpha applies;
						// otherwise the tint multiplies the color. uvc takes this color before the
						// loop below multiplies in the alphas of all stack entries but the top
						// two, which only the gradient colors receive.
						if (ignoreColor)
						{
							col = mColors[mColors.size - 1];
							col.a *= mAlpha * NGUIText.tint.a;
						}
						else
						{
							col = NGUIText.tint * mColors[mColors.size - 1];
							col.a *= mAlpha;
						}
						uvc = col;

						for (int ii = 0, imax = mColors.size - 2; ii < imax; ++ii)
							col.a *= mColors[ii].a;

						if (NGUIText.gradient)
						{
							cg0 = NGUIText.gradientBottom * col;
							cg1 = NGUIText.gradientTop * col;
						}
						--i;
						continue;
					}
				}

				// Look for symbols
				BMSymbol sym = NGUIText.useSymbols ? NGUIText.GetSymbol(text, i, textLength) : null;

				if (sym != null)
				{
					float w0 = x + sym.offsetX * NGUIText.fontScale;
					float h0 = w0 + sym.width  * NGUIText.fontScale;
					float h1 = -(y + sym.offsetY * NGUIText.fontScale);
					float h2 = h1 - sym.height * NGUIText.fontScale;

					// A symbol that overflows wraps to the next line. If it already sits at the
					// start of a line, printing stops and the rest of the text is dropped.
					if (Mathf.RoundToInt(x + sym.advance * NGUIText.fontScale) > NGUIText.regionWidth)
					{
						if (x == 0f)
							return;

						if (NGUIText.alignment != NGUIText.Alignment.Left && indexOffset < verts.size)
						{
							NGUIText.Align(verts, indexOffset, CalcAlignPrintedWidth(x, fx, isRuby), 4);
							indexOffset = verts.size;
						}
						w0 -= x;
						h0 -= x;
						h2 -= NGUIText.finalLineHeight;
						h1 -= NGUIText.finalLineHeight;
						x = 0f;
						y += NGUIText.finalLineHeight;
						old = 0;
					}

					verts.Add(new Vector3(w0, h2));
					verts.Add(new Vector3(w0, h1));
					verts.Add(new Vector3(h0, h1));
					verts.Add(new Vector3(h0, h2));

					// Advance the position
					x += NGUIText.finalSpacingX + sym.advance * NGUIText.fontScale;
					// Skips the rest of the symbol's characters; with the loop's ++i, i lands just
					// past it.
					i += sym.length - 1;
					prev = 0;

					// UVs are simple
					if (uvs != null)
					{
						Rect uv = sym.uvRect;
						float u0 = uv.xMin;
						float u1 = uv.yMin;
						float u2 = uv.xMax;
						float u3 = uv.yMax;

						uvs.Add(new Vector2(u0, u1));
						uvs.Add(new Vector2(u0, u3));
						uvs.Add(new Vector2(u2, u3));
						uvs.Add(new Vector2(u2, u1));
					}

					if (cols != null)
					{
						// If its not bold, just change the alpha of the symbols to match the color tint
						if (NGUIText.symbolStyle == NGUIText.SymbolStyle.Colored)
						{
							// The symbol should always appear the way it was designed
							for (int b = 0; b < 4; ++b) cols.Add(uvc);
						}
						else
						{
							// Otherwise the symbol keeps white RGB and takes only the current
							// alpha.
							Color32 c = Color.white;
							c.a = uvc.a;
							for (int b = 0; b < 4; ++b) cols.Add(c);
						}
					}
				}
				else // This is a regular character
				{
					NGUIText.GlyphInfo glyph = NGUIText.GetGlyph(ch, prev);

					if (glyph != null)
					{
						prev = ch;
						// Annotation glyphs use RubyScale and are raised by RubyMargin. For an '・'
						// annotation on a label with IsDot set, they use DotScale and DotMargin
						// instead.
						float scale = 1f * uiLabel.RubyScale;
						float sup = RubyMargin;

						// 暫定で、渡された文字列に 'ruby を含む場合は、ルビで表記させるための字面の大きさ変更を行う
						// Subscript mode -- we start with a smaller font
						if (subMode == (int)eSubscriptMode.RUBYSTART || subMode == (int)eSubscriptMode.RUBYEND)
						{
							if (uiLabel.IsDot && isDot)
							{
								// 「・」判定は出来たが、「・」の前の文字種を意識した表示を出来ていない
								scale = uiLabel.DotScale;
								sup = DotMargin;
							}
						}

						if (subMode != (int)eSubscriptMode.NORMAL)
						{
							if (subMode == (int)eSubscriptMode.SUBSCRIPT)
							{
								// Subscript and superscript shrink the glyph to 75% and move it
								// down by 40% or up by 5% of the scaled font size.
								glyph.v0.x *= 0.75f;
								glyph.v0.y *= 0.75f;
								glyph.v1.x *= 0.75f;
								glyph.v1.y *= 0.75f;

								glyph.v0.y -= NGUIText.fontScale * NGUIText.fontSize * 0.40f;
								glyph.v1.y -= NGUIText.fontScale * NGUIText.fontSize * 0.40f;
							}
							else if (subMode == (int)eSubscriptMode.SUPERSCRIPT)
							{
								glyph.v0.x *= 0.75f;
								glyph.v0.y *= 0.75f;
								glyph.v1.x *= 0.75f;
								glyph.v1.y *= 0.75f;

								glyph.v0.y += NGUIText.fontScale * NGUIText.fontSize * 0.05f;
								glyph.v1.y += NGUIText.fontScale * NGUIText.fontSize * 0.05f;
							}
							else if (subMode == (int)eSubscriptMode.RUBYSTART)
							{
								// Each annotation glyph is scaled, raised, then shifted by rubyAdd
								// and by half the difference between the scaled annotation width
								// and the base width, which centres it over the base. Example: raw
								// 40, scale 0.5 and base 30 give (20 - 30) / 2 = -5, so the
								// annotation starts 5 right of the base start and ends 5 before
								// its end.
								glyph.v0.x *= scale;
								glyph.v0.y *= scale;
								glyph.v1.x *= scale;
								glyph.v1.y *= scale;

								glyph.v0.y += sup;
								glyph.v1.y += sup;

								float rubyMargin = (scale * rubyTotalAdvanceRaw - charWithRubyTotalAdvance) / 2;
								glyph.v0.x -= rubyAdd + rubyMargin;
								glyph.v1.x -= rubyAdd + rubyMargin;

								// Cleared on every annotation glyph, so the first base glyph after
								// '>]' adds this annotation's width to rubyAdd exactly once.
								enableSubscript = false;
							}
							else if (subMode == (int)eSubscriptMode.RUBYEND)
							{
								// By now x has advanced by the annotation's scaled width. Adding
								// that width to rubyAdd pulls the base back to where the
								// annotation's pen started; for example, an annotation 20 wide
								// moves x by 20 and rubyAdd by 20.
								if (!enableSubscript)
								{
									enableSubscript = true;
									rubyAdd += rubyTotalAdvanceRaw * scale;
								}

								glyph.v0.x -= rubyAdd;
								glyph.v1.x -= rubyAdd;
							}
						}
						else if (isRuby)
						{
							// Subscript mode -- we end with a normal mode
							glyph.v0.x -= rubyAdd;
							glyph.v1.x -= rubyAdd;
						}

						float w0;
						float h0;
						float h1;
						float h2;

						// Doesn't fit? Move down to the next line
						if (curveLabel != null)
						{
							// A curved label supplies the baseline height for each character in
							// place of the line's y.
							y = curveLabel.GetTargetCharacterHeight(i);
							w0 = glyph.v0.x + x;
							h2 = glyph.v0.y - y;
							h0 = glyph.v1.x + x;
							h1 = glyph.v1.y - y;
						}
						else
						{
							w0 = glyph.v0.x + x;
							h2 = glyph.v0.y - y;
							h0 = glyph.v1.x + x;
							h1 = glyph.v1.y - y;
						}

						float adv = glyph.advance;

						// Negative spacing tightens the fit test; positive spacing is not counted.
						if (NGUIText.finalSpacingX < 0f) adv += NGUIText.finalSpacingX;

						// Subtracting fx keeps annotation widths from counting against the region
						// width.
						if (Mathf.RoundToInt(x - fx + adv) > NGUIText.regionWidth)
						{
							if (x == 0f)
								return;

							if (NGUIText.alignment != NGUIText.Alignment.Left && indexOffset < verts.size)
							{
								NGUIText.Align(verts, indexOffset, CalcAlignPrintedWidth(x, fx, isRuby), 4);
								indexOffset = verts.size;
							}
							// On a wrap, the glyph's rubyAdd shift is undone before it moves to
							// the new line, where the ruby offsets start again from zero.
							if (isRuby)
							{
								w0 += rubyAdd;
								h0 += rubyAdd;
								rubyAdd = 0f;               // ルビのずらし幅をリセット
								fx = 0f;
							}
							w0 -= x;
							h0 -= x;
							h2 -= NGUIText.finalLineHeight;
							h1 -= NGUIText.finalLineHeight;
							x = 0f;
							y += NGUIText.finalLineHeight;
							old = 0;
						}

						// An underlined or struck space becomes the bar character, so it passes
						// the check below and gets a quad and a bar. A plain space emits nothing
						// but still advances x.
						if (IsSpace(ch))
						{
							if (underline)
							{
								ch = '_';
							}
							else if (strike)
							{
								ch = '-';
							}
						}

						// Base and normal glyphs advance at full width, subscript and superscript
						// at 75%, and annotation glyphs at their ruby scale. Only annotation
						// advances also go into fx.
						if (subMode == (int)eSubscriptMode.NORMAL || subMode == (int)eSubscriptMode.RUBYEND)
						{
							x += NGUIText.finalSpacingX + glyph.advance;
						}
						else if (subMode == (int)eSubscriptMode.SUBSCRIPT || subMode == (int)eSubscriptMode.SUPERSCRIPT)
						{
							x += (NGUIText.finalSpacingX + glyph.advance) * 0.75f;
						}
						else if (subMode == (int)eSubscriptMode.RUBYSTART)
						{
							float adv2 = (NGUIText.finalSpacingX + glyph.advance) * scale;
							x += adv2;
							fx += adv2;
						}

						if (!IsSpace(ch))
						{
							// Texture coordinates
							if (uvs != null)
							{
								// For bitmap fonts the UV rectangle class should be used
								if (NGUIText.bitmapFont != null)
								{
									// Bitmap fonts use an offset uv rectangle
									glyph.u0.x = uvRect.xMin + textureWidth * glyph.u0.x;
									glyph.u2.x = uvRect.xMin + textureWidth * glyph.u2.x;
									glyph.u0.y = uvRect.yMax - textureHeight * glyph.u0.y;
									glyph.u2.y = uvRect.yMax - textureHeight * glyph.u2.y;
									// The two remaining corners are assembled from the converted
									// ones.
									glyph.u1.x = glyph.u0.x;
									glyph.u1.y = glyph.u2.y;
									glyph.u3.x = glyph.u2.x;
									glyph.u3.y = glyph.u0.y;
								}

								// Bold emits four offset copies, so a glyph adds 16 UVs, 16 colors
								// and 16 vertices instead of 4.
								for (int b = bold ? 4 : 1; b > 0; --b )
								{
									uvs.Add(glyph.u0);
									uvs.Add(glyph.u1);
									uvs.Add(glyph.u2);
									uvs.Add(glyph.u3);
								}
							}

							// Vertex colors
							if (cols != null)
							{
								// Channel 0 or 15 means a full-color glyph; any other value
								// selects one packed channel.
								if (glyph.channel == 0 || glyph.channel == 15)
								{
									if (NGUIText.gradient)
									{
										// The glyph's bottom and top heights, relative to the
										// scaled font size, become lerp factors between the bottom
										// and top gradient colors.
										float min = pixelDensity + glyph.v0.y / NGUIText.fontScale;
										float max = pixelDensity + glyph.v1.y / NGUIText.fontScale;

										min /= pixelDensity;
										max /= pixelDensity;

										s_c0 = Color.Lerp(cg0, cg1, min);
										s_c1 = Color.Lerp(cg0, cg1, max);

										for (int b = bold ? 4 : 1; b > 0; --b)
										{
											cols.Add(s_c0);
											cols.Add(s_c1);
											cols.Add(s_c1);
											cols.Add(s_c0);
										}
									}
									else
									{
										for (int b = bold ? 16 : 4; b > 0; --b)
											cols.Add(uvc);
									}
								}
								else
								{
									Color c = uvc;
									// Scaling by 0.49 and adding 0.51 to the glyph's channel
									// leaves that component at 0.51 or more and all others at 0.49
									// or less.
									c *= 0.49f;

									switch (glyph.channel)
									{
										case 1: c.b += 0.51f; break;
										case 2: c.g += 0.51f; break;
										case 4: c.r += 0.51f; break;
										case 8: c.a += 0.51f; break;
									}

									Color32 col = c;
									for (int b = bold ? 16 : 4; b > 0; --b)
										cols.Add(col);
								}
							}

							// 表示位置に飛ばす場合の処理は、通常の表示処理がはじめから行うの以外で使用するのはこちら
							if (!bold)
							{
								// Non-bold characters are simple
								if (!italic)
								{
									// Regular text is the simplest case
									if (curveLabel != null)
									{
										// On a curved label the quad's corners come back rotated
										// for this character. This path applies only to regular
										// text that is neither italic nor bold.
										Vector2[] vecs = curveLabel.SetTargetCharacterRotation(i, ref w0, ref h2, ref h0, ref h1);
										verts.Add(new Vector3(vecs[0].x, vecs[0].y));
										verts.Add(new Vector3(vecs[1].x, vecs[1].y));
										verts.Add(new Vector3(vecs[2].x, vecs[2].y));
										verts.Add(new Vector3(vecs[3].x, vecs[3].y));
									}
									else
									{
										verts.Add(new Vector3(w0, h2));
										verts.Add(new Vector3(w0, h1));
										verts.Add(new Vector3(h0, h1));
										verts.Add(new Vector3(h0, h2));
									}
								}
								else
								{
									// Italicized text (slant)
									float glitch = NGUIText.fontSize * 0.1f * ((h1 - h2) / NGUIText.fontSize);

									verts.Add(new Vector3(w0 - glitch, h2));
									verts.Add(new Vector3(w0 + glitch, h1));
									verts.Add(new Vector3(h0 + glitch, h1));
									verts.Add(new Vector3(h0 - glitch, h2));
								}
							}
							else
							{
								// Bold text
								for (int b = 0; b < 4; ++b)
								{
									// mBoldOffset holds four (x, y) pairs, and copy b uses pair b.
									float x0 = mBoldOffset[b << 1];
									float x1 = mBoldOffset[(b << 1) + 1];

									// Embolden: top-right, bottom-right, bottom-left, top-left
									float glitch = italic ? NGUIText.fontSize * 0.1f * ((h1 - h2) / NGUIText.fontSize)  : 0f;

									verts.Add(new Vector3(w0 + x0 - glitch, h2 + x1));
									verts.Add(new Vector3(w0 + x0 + glitch, h1 + x1));
									verts.Add(new Vector3(h0 + x0 + glitch, h1 + x1));
									verts.Add(new Vector3(h0 + x0 - glitch, h2 + x1));
								}
							}


							// 下線・打線を後付けでの対応になる！！！

							// Add an underline
							if (glyph != null && (underline || strike))
							{
								// The bar reuses the '-' or '_' glyph, stretched from old, the pen
								// position before this character, to x, the position after it.
								NGUIText.GlyphInfo uschar = NGUIText.GetGlyph(strike ? '-' : '_', prev);
								if (uschar != null)
								{
									// 下線・打線の指定文字は、呼び出している色情報を利用してのレンダリングはされるようにならないとダメかも
									if (uvs != null)
									{
										// For bitmap fonts the UV rectangle class should be used
										if (NGUIText.bitmapFont != null)
										{
											// Bitmap fonts use an offset uv rectangle
											uschar.u0.x = uvRect.xMin + textureWidth * uschar.u0.x;
											uschar.u2.x = uvRect.xMin + textureWidth * uschar.u2.x;
											uschar.u0.y = uvRect.yMax - textureHeight * uschar.u0.y;
											uschar.u2.y = uvRect.yMax - textureHeight * uschar.u2.y;
										}
										// Sampling only the horizontal middle of the bar glyph's
										// UVs keeps the stretched bar uniform.
										float midpoint = (uschar.u0.x + uschar.u2.x) * 0.5f;

										for (int b = bold ? 4 : 1; b > 0; --b)
										{
											uvs.Add(new Vector2(midpoint, uschar.u0.y));
											uvs.Add(new Vector2(midpoint, uschar.u2.y));
											uvs.Add(new Vector2(midpoint, uschar.u2.y));
											uvs.Add(new Vector2(midpoint, uschar.u0.y));
										}
									}

									if (subscript && strike)
									{
										h2 = (-y + uschar.v0.y) * 0.75f;
										h1 = (-y + uschar.v1.y) * 0.75f;
									}
									else
									{
										// The bar's height comes from the bar glyph, not from the
										// drawn character.
										h2 = -y + uschar.v0.y;
										h1 = -y + uschar.v1.y;
									}

									if (bold)
									{
										// Bold text
										for (int b = 0; b < 4; ++b)
										{
											float x0 = mBoldOffset[b << 1];
											float y0 = mBoldOffset[(b << 1) + 1];

											verts.Add(new Vector3(old + x0, h2 + y0));
											verts.Add(new Vector3(old + x0, h1 + y0));
											verts.Add(new Vector3(x + x0, h1 + y0));
											verts.Add(new Vector3(x + x0, h2 + y0));
										}
									}
									else
									{
										// Non-bold text
										verts.Add(new Vector3(old, h2));
										verts.Add(new Vector3(old, h1));
										verts.Add(new Vector3(x, h1));
										verts.Add(new Vector3(x, h2));
									}

									// Bar colors follow the same gradient or flat-color rules as
									// glyph colors.
									if (NGUIText.gradient)
									{
										float min = ( pixelDensity + uschar.v0.y / NGUIText.fontScale ) / pixelDensity;
										float max = ( pixelDensity + uschar.v1.y / NGUIText.fontScale ) / pixelDensity;

										s_c0 = Color.Lerp(cg0, cg1, min);
										s_c1 = Color.Lerp(cg0, cg1, max);

										for (int b = bold ? 4 : 1; b > 0; --b)
										{
											cols.Add(s_c0);
											cols.Add(s_c1);
											cols.Add(s_c1);
											cols.Add(s_c0);
										}
									}
									else
									{
										for (int b = bold ? 16 : 4; b > 0; --b)
											cols.Add(uvc);
									}
								}
							}
						}
					}
				}
			}

			// Align the entire label's contents appropriately
			if (NGUIText.alignment != NGUIText.Alignment.Left && indexOffset < verts.size)
			{
				// Aligns the last line, which no line break closed.
				NGUIText.Align(verts, indexOffset, CalcAlignPrintedWidth(x, fx, isRuby), 4);
				indexOffset = verts.size;
			}

			// Empties the shared color stack so the next call starts from its own white entry.
			mColors.Clear();
		}

		/// <summary>
		/// Gives the width passed to alignment: the pen position minus the trailing spacing, minus
		/// annotation widths in ruby mode. Example: x 120, spacing 2 and fx 20 give 98.
		/// </summary>
		private static float CalcAlignPrintedWidth(float textWidth, float rubyTextWidth, bool isRuby)
		{
			float printedWidth = textWidth - NGUIText.finalSpacingX;

			if (isRuby)
			{
				printedWidth -= rubyTextWidth;
			}

			return printedWidth;
		}

		/// <summary>
		/// Transparent black, the lerp origin for premultiplied colors.
		/// </summary>
		private static Color mInvisible = new Color(0f, 0f, 0f, 0f);
		/// <summary>
		/// Set by two-digit alpha tags and reset to 1 at the start of each print.
		/// </summary>
		private static float mAlpha = 1f;
		/// <summary>
		/// Color stack shared by every call: color tags push onto it and [-] pops it.
		/// </summary>
		private static BetterList<Color> mColors = new BetterList<Color>();
		private static float[] mBoldOffset = new float[] { -0.25f, 0f, 0.25f, 0f, 0f, -0.25f, 0f, 0.25f };

		/// <summary>
		/// Rendering mode held in the int sub and subMode. RUBYSTART is set while drawing
		/// annotation text and RUBYEND while drawing the base text under it; '[/rub]' returns both
		/// to NORMAL.
		/// </summary>
		private enum eSubscriptMode
		{
			NORMAL = 0,
			SUBSCRIPT = 1,
			SUPERSCRIPT = 2,
			RUBYSTART = 3,
			RUBYEND = 4,
		}
	}
}
