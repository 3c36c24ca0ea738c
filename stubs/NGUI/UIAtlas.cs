// Stand-in for NGUI's UIAtlas and UISpriteData: a material whose texture holds many sprites, and
// where each sprite sits in it.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;
	public int paddingLeft = 0;
	public int paddingRight = 0;
	public int paddingTop = 0;
	public int paddingBottom = 0;

	public bool hasBorder
	{
		get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; }
	}
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] float mPixelSize = 1f;

	[System.NonSerialized] Dictionary<string, int> mSpriteIndices;

	public Material spriteMaterial
	{
		// Always this atlas's own material. NGUI's UIAtlas can hand this, and the sprites, over to
		// a replacement atlas, which this stub has no field for.
		get { return material; }
		set
		{
			if (material != value)
			{
				material = value;
				MarkAsChanged();
			}
		}
	}

	public Texture texture
	{
		get { return material != null ? material.mainTexture : null; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set
		{
			mSprites = value ?? new List<UISpriteData>();
			mSpriteIndices = null;
		}
	}

	public float pixelSize
	{
		get { return mPixelSize; }
		set
		{
			float val = Mathf.Clamp(value, 0.25f, 4f);
			if (mPixelSize != val)
			{
				mPixelSize = val;
				MarkAsChanged();
			}
		}
	}

	/// <summary>The sprite of that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (mSpriteIndices == null || mSpriteIndices.Count != mSprites.Count)
		{
			mSpriteIndices = new Dictionary<string, int>();
			for (int i = 0; i < mSprites.Count; ++i)
			{
				UISpriteData s = mSprites[i];
				if (s != null && s.name != null && !mSpriteIndices.ContainsKey(s.name))
				{
					mSpriteIndices[s.name] = i;
				}
			}
		}
		int index;
		if (mSpriteIndices.TryGetValue(name, out index) && index < mSprites.Count && mSprites[index] != null && mSprites[index].name == name)
		{
			return mSprites[index];
		}
		mSpriteIndices = null;
		foreach (UISpriteData s in mSprites)
		{
			if (s != null && s.name == name)
			{
				return s;
			}
		}
		return null;
	}

	/// <summary>Tells the sprites that use the atlas to look it up again.</summary>
	public void MarkAsChanged()
	{
		mSpriteIndices = null;
		foreach (UISprite sp in FindObjectsOfType<UISprite>())
		{
			if (sp.atlas == this)
			{
				sp.MarkAsChanged();
			}
		}
	}
}
