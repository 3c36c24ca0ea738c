// Stand-in for NGUI's UILabel: holds the text and its settings and measures it with NGUIText's
// fixed-width rule, wrapping it to the label's width and applying the overflow method (shrink,
// clamp, resize freely, resize height). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] bool mEncoding = true;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] NGUIText.SymbolStyle mSymbols = NGUIText.SymbolStyle.Normal;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;

	/// <summary>Whether the text's ruby tags are shown as ruby (reading aids above the characters).</summary>
	public bool IsRuby = false;

	/// <summary>The ruby text's size as a share of the font size.</summary>
	public float RubyScale = 0.5f;

	/// <summary>The gap under the ruby text as a share of the font size.</summary>
	public float RubyMargin = 0f;

	/// <summary>Whether emphasis dots are shown above dotted characters.</summary>
	public bool IsDot = false;

	/// <summary>The dots' size as a share of the font size.</summary>
	public float DotScale = 0.5f;

	/// <summary>The gap under the dots as a share of the font size.</summary>
	public float DotMargin = 0f;

	[System.NonSerialized] bool mShouldBeProcessed = true;
	[System.NonSerialized] string mProcessedText;
	[System.NonSerialized] int mPrintedSize;
	[System.NonSerialized] Vector2 mCalculatedSize = Vector2.zero;

	bool shouldBeProcessed
	{
		get { return mShouldBeProcessed; }
		set
		{
			if (value)
			{
				mChanged = true;
				mShouldBeProcessed = true;
			}
			else
			{
				mShouldBeProcessed = false;
			}
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (mText != value)
			{
				mText = value;
				MarkAsChanged();
				ProcessText();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				shouldBeProcessed = true;
				ProcessText();
			}
		}
	}

	/// <summary>The font size the text is measured at, after shrinking to fit.</summary>
	public int finalFontSize
	{
		get
		{
			if (shouldBeProcessed)
			{
				ProcessText();
			}
			return mPrintedSize;
		}
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set
		{
			if (mTrueTypeFont != value)
			{
				mTrueTypeFont = value;
				mFont = null;
				MarkAsChanged();
			}
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				if (value != null)
				{
					mTrueTypeFont = null;
				}
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get
		{
			if (mMat != null)
			{
				return mMat;
			}
			if (mFont != null)
			{
				return mFont.material;
			}
			if (mTrueTypeFont != null)
			{
				return mTrueTypeFont.material;
			}
			return null;
		}
		set { base.material = value; }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set
		{
			if (mAlignment != value)
			{
				mAlignment = value;
				shouldBeProcessed = true;
			}
		}
	}

	public bool supportEncoding
	{
		get { return mEncoding; }
		set
		{
			if (mEncoding != value)
			{
				mEncoding = value;
				shouldBeProcessed = true;
			}
		}
	}

	public NGUIText.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set
		{
			if (mSymbols != value)
			{
				mSymbols = value;
				shouldBeProcessed = true;
			}
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow != value)
			{
				mOverflow = value;
				shouldBeProcessed = true;
				ProcessText();
			}
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set
		{
			if (mEffectStyle != value)
			{
				mEffectStyle = value;
				MarkAsChanged();
			}
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			if (mEffectColor != value)
			{
				mEffectColor = value;
				if (mEffectStyle != Effect.None)
				{
					MarkAsChanged();
				}
			}
		}
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set
		{
			if (mApplyGradient != value)
			{
				mApplyGradient = value;
				MarkAsChanged();
			}
		}
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set
		{
			if (mGradientTop != value)
			{
				mGradientTop = value;
				if (mApplyGradient)
				{
					MarkAsChanged();
				}
			}
		}
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set
		{
			if (mGradientBottom != value)
			{
				mGradientBottom = value;
				if (mApplyGradient)
				{
					MarkAsChanged();
				}
			}
		}
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set
		{
			if (mSpacingX != value)
			{
				mSpacingX = value;
				shouldBeProcessed = true;
				ProcessText();
			}
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY != value)
			{
				mSpacingY = value;
				shouldBeProcessed = true;
				ProcessText();
			}
		}
	}

	/// <summary>The text as wrapped to the label (and cut to the lines that fit).</summary>
	public string processedText
	{
		get
		{
			if (shouldBeProcessed)
			{
				ProcessText();
			}
			return mProcessedText;
		}
	}

	/// <summary>The size of the text as printed.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (shouldBeProcessed)
			{
				ProcessText();
			}
			return mCalculatedSize;
		}
	}

	public override void MarkAsChanged()
	{
		shouldBeProcessed = true;
		base.MarkAsChanged();
	}

	/// <summary>Starts measuring again from the label's own font size, as after a change of font.</summary>
	public void InitializeFont()
	{
		mPrintedSize = mFontSize;
		shouldBeProcessed = true;
	}

	/// <summary>Takes the current font again and measures the text anew.</summary>
	public void RefreshCustom()
	{
		InitializeFont();
		MarkAsChanged();
		ProcessText();
	}

	/// <summary>Sets the text broken into lines at the label's width.</summary>
	public void SetWrapText(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			text = "";
			return;
		}
		UpdateNGUIText();
		NGUIText.fontSize = mFontSize;
		NGUIText.regionHeight = 1000000;
		NGUIText.maxLines = 0;
		NGUIText.Update();
		string wrapped;
		NGUIText.WrapText(value, out wrapped);
		text = wrapped;
	}

	/// <summary>Wraps the text to the label's settings; false if not all of it fits.</summary>
	public bool Wrap(string text, out string final)
	{
		UpdateNGUIText();
		return NGUIText.WrapText(text, out final);
	}

	/// <summary>
	/// Wraps and measures the text. ShrinkContent lowers the font size until the text fits,
	/// ResizeFreely sizes the label to the text and ResizeHeight its height.
	/// </summary>
	public void ProcessText()
	{
		mChanged = true;
		mShouldBeProcessed = false;
		UpdateNGUIText();
		int size = mFontSize;
		while (true)
		{
			NGUIText.fontSize = size;
			NGUIText.Update();
			bool fits = NGUIText.WrapText(mText, out mProcessedText);
			mCalculatedSize = NGUIText.CalculatePrintedSize(mProcessedText);
			if (mOverflow == Overflow.ShrinkContent && size > 1 && (!fits || (mMaxLineCount == 1 && mCalculatedSize.x > mWidth)))
			{
				--size;
				continue;
			}
			break;
		}
		mPrintedSize = size;

		int w = mWidth;
		int h = mHeight;
		if (mOverflow == Overflow.ResizeFreely)
		{
			w = Mathf.Max(minWidth, Mathf.CeilToInt(mCalculatedSize.x));
			h = Mathf.Max(minHeight, Mathf.CeilToInt(mCalculatedSize.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			h = Mathf.Max(minHeight, Mathf.CeilToInt(mCalculatedSize.y));
		}
		if (w != mWidth || h != mHeight)
		{
			mWidth = w;
			mHeight = h;
			if (onChange != null)
			{
				onChange();
			}
		}
	}

	/// <summary>Hands the label's settings to NGUIText for measuring or printing.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.bitmapFont = mFont;
		NGUIText.fontSize = mPrintedSize > 0 && !mShouldBeProcessed ? mPrintedSize : mFontSize;
		NGUIText.fontScale = 1f;
		NGUIText.pixelDensity = 1f;
		NGUIText.rectWidth = mWidth;
		NGUIText.regionWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
		NGUIText.regionHeight = mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight ? 1000000 : mHeight;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.gradient = mApplyGradient;
		NGUIText.gradientTop = mGradientTop;
		NGUIText.gradientBottom = mGradientBottom;
		NGUIText.encoding = mEncoding;
		NGUIText.premultiply = false;
		NGUIText.symbolStyle = mSymbols;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		Color tint = mColor;
		tint.a = finalAlpha;
		NGUIText.tint = tint;
		NGUIText.alignment = mAlignment;
		if (mAlignment == NGUIText.Alignment.Automatic)
		{
			Pivot p = pivot;
			if (p == Pivot.Left || p == Pivot.TopLeft || p == Pivot.BottomLeft)
			{
				NGUIText.alignment = NGUIText.Alignment.Left;
			}
			else if (p == Pivot.Right || p == Pivot.TopRight || p == Pivot.BottomRight)
			{
				NGUIText.alignment = NGUIText.Alignment.Right;
			}
			else
			{
				NGUIText.alignment = NGUIText.Alignment.Center;
			}
		}
		NGUIText.Update();
	}

	/// <summary>Sizes a resizing label to its text.</summary>
	public override void MakePixelPerfect()
	{
		ProcessText();
		base.MakePixelPerfect();
	}

	/// <summary>From print space (first line's top left at 0,0) to the label's own space, by its pivot.</summary>
	Vector2 PrintOffset()
	{
		Vector2 po = pivotOffset;
		float fx = Mathf.Lerp(0f, -mWidth, po.x);
		float fy = Mathf.Lerp(mHeight, 0f, po.y) + Mathf.Lerp(printedSize.y - mHeight, 0f, po.y);
		return new Vector2(fx, fy);
	}

	/// <summary>The boxes of the printed characters in the label's own space, with their indices.</summary>
	void GetCharacterBoxes(BetterList<Vector3> verts, BetterList<int> indices)
	{
		string s = processedText;
		if (string.IsNullOrEmpty(s))
		{
			return;
		}
		UpdateNGUIText();
		NGUIText.PrintExactCharacterPositions(s, verts, indices);
		Vector2 offset = PrintOffset();
		for (int i = 0; i < verts.size; ++i)
		{
			Vector3 v = verts.buffer[i];
			v.x += offset.x;
			v.y += offset.y;
			verts.buffer[i] = v;
		}
	}

	public int GetCharacterIndexAtPosition(Vector3 worldPos, bool precise)
	{
		Vector2 localPos = cachedTransform.InverseTransformPoint(worldPos);
		return GetCharacterIndexAtPosition(localPos, precise);
	}

	/// <summary>The index in the processed text of the character at the point (of the nearest one unless precise; -1 if none).</summary>
	public int GetCharacterIndexAtPosition(Vector2 localPos, bool precise)
	{
		BetterList<Vector3> verts = new BetterList<Vector3>();
		BetterList<int> indices = new BetterList<int>();
		GetCharacterBoxes(verts, indices);
		if (indices.size == 0)
		{
			return precise ? -1 : 0;
		}
		return precise ? NGUIText.GetExactCharacterIndex(verts, indices, localPos) : NGUIText.GetApproximateCharacterIndex(verts, indices, localPos);
	}

	/// <summary>
	/// The character at the point among those within the ranges (each range a first and last index,
	/// both included): the one whose box holds the point, else the nearest; -1 if no character is
	/// in a range.
	/// </summary>
	public int GetCharacterIndexAtPositionRangeSpecification(Vector3 worldPos, List<int[]> ranges)
	{
		Vector2 pos = cachedTransform.InverseTransformPoint(worldPos);
		BetterList<Vector3> verts = new BetterList<Vector3>();
		BetterList<int> indices = new BetterList<int>();
		GetCharacterBoxes(verts, indices);
		int best = -1;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < indices.size; ++i)
		{
			int index = indices[i];
			if (!InRanges(index, ranges))
			{
				continue;
			}
			Vector3 a = verts[i << 1];
			Vector3 b = verts[(i << 1) + 1];
			if (pos.x >= a.x && pos.x <= b.x && pos.y >= a.y && pos.y <= b.y)
			{
				return index;
			}
			float dx = Mathf.Max(Mathf.Max(a.x - pos.x, 0f), pos.x - b.x);
			float dy = Mathf.Max(Mathf.Max(a.y - pos.y, 0f), pos.y - b.y);
			float distance = dx * dx + dy * dy;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = index;
			}
		}
		return best;
	}

	static bool InRanges(int index, List<int[]> ranges)
	{
		if (ranges == null)
		{
			return true;
		}
		foreach (int[] range in ranges)
		{
			if (range != null && range.Length >= 2 && index >= range[0] && index <= range[1])
			{
				return true;
			}
		}
		return false;
	}

	public string GetUrlAtPosition(Vector3 worldPos)
	{
		return GetUrlAtCharacterIndex(GetCharacterIndexAtPosition(worldPos, true));
	}

	/// <summary>The address of the [url=...] link around the character, or null.</summary>
	public string GetUrlAtCharacterIndex(int charIndex)
	{
		string s = processedText;
		if (charIndex < 0 || string.IsNullOrEmpty(s) || charIndex >= s.Length)
		{
			return null;
		}
		int linkStart = s.LastIndexOf("[url=", charIndex, System.StringComparison.Ordinal);
		if (linkStart == -1)
		{
			return null;
		}
		linkStart += 5;
		int linkEnd = s.IndexOf(']', linkStart);
		if (linkEnd == -1)
		{
			return null;
		}
		int urlEnd = s.IndexOf("[/url]", linkEnd, System.StringComparison.Ordinal);
		if (urlEnd == -1 || charIndex <= urlEnd)
		{
			return s.Substring(linkStart, linkEnd - linkStart);
		}
		return null;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		shouldBeProcessed = true;
	}
}
