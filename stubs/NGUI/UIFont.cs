// Stand-in for NGUI's UIFont: a bitmap font, its material and the symbols it shows as sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] Rect mUVRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] int mDefaultSize = 16;
	[SerializeField] List<BMSymbol> mSymbols = new List<BMSymbol>();

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public Texture texture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
	}

	public int texWidth
	{
		get
		{
			// Only the material's texture is read. NGUI's UIFont takes the size from its BMFont
			// data first.
			Texture tex = texture;
			return tex != null ? tex.width : 1;
		}
	}

	public int texHeight
	{
		get
		{
			Texture tex = texture;
			return tex != null ? tex.height : 1;
		}
	}

	public Rect uvRect
	{
		get { return mUVRect; }
		set { mUVRect = value; }
	}

	public int defaultSize
	{
		get { return mDefaultSize; }
		set { mDefaultSize = value; }
	}

	public List<BMSymbol> symbols
	{
		get { return mSymbols; }
	}

	public bool hasSymbols
	{
		get { return mSymbols != null && mSymbols.Count != 0; }
	}

	/// <summary>The longest symbol whose sequence starts at the offset.</summary>
	public BMSymbol MatchSymbol(string text, int offset, int textLength)
	{
		BMSymbol best = null;
		foreach (BMSymbol sym in mSymbols)
		{
			int len = sym.length;
			if (len == 0 || len > textLength - offset || (best != null && len <= best.length))
			{
				continue;
			}
			if (string.CompareOrdinal(text, offset, sym.sequence, 0, len) == 0)
			{
				best = sym;
			}
		}
		return best;
	}
}
