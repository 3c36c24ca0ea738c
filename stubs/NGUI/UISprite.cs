// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas, by name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	[System.NonSerialized] UISpriteData mSprite;
	[System.NonSerialized] bool mSpriteSet = false;

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
	}

	public override Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
	}

	/// <summary>The atlas; a sprite without a name takes the atlas's first sprite.</summary>
	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mSpriteSet = false;
				mSprite = null;
				if (string.IsNullOrEmpty(mSpriteName) && mAtlas != null && mAtlas.spriteList.Count > 0)
				{
					SetAtlasSprite(mAtlas.spriteList[0]);
					mSpriteName = mSprite != null ? mSprite.name : null;
				}
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(mSpriteName))
				{
					return;
				}
				mSpriteName = "";
				mSprite = null;
				mSpriteSet = false;
				MarkAsChanged();
			}
			else if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mSpriteSet = false;
				MarkAsChanged();
			}
		}
	}

	public bool isValid
	{
		get { return GetAtlasSprite() != null; }
	}

	/// <summary>The atlas's data for the sprite, or null when the atlas has no sprite of that name.</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (!mSpriteSet)
		{
			mSprite = null;
		}
		if (mSprite == null && mAtlas != null)
		{
			if (!string.IsNullOrEmpty(mSpriteName))
			{
				UISpriteData sp = mAtlas.GetSprite(mSpriteName);
				if (sp == null)
				{
					return null;
				}
				SetAtlasSprite(sp);
			}
			if (mSprite == null && mAtlas.spriteList.Count > 0)
			{
				UISpriteData sp = mAtlas.spriteList[0];
				if (sp == null)
				{
					return null;
				}
				SetAtlasSprite(sp);
				mSpriteName = sp.name;
			}
		}
		return mSprite;
	}

	protected void SetAtlasSprite(UISpriteData sp)
	{
		mChanged = true;
		mSpriteSet = true;
		mSprite = sp;
		if (sp != null)
		{
			mSpriteName = sp.name;
		}
	}

	public override void MarkAsChanged()
	{
		mSpriteSet = false;
		base.MarkAsChanged();
	}

	/// <summary>Gives a simple or filled sprite the size of its image in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType == Type.Tiled)
		{
			return;
		}
		UISpriteData sp = GetAtlasSprite();
		if (sp == null)
		{
			return;
		}
		if (mType == Type.Simple || mType == Type.Filled || !sp.hasBorder)
		{
			float pixelSize = mAtlas != null ? mAtlas.pixelSize : 1f;
			int x = Mathf.RoundToInt(pixelSize * (sp.width + sp.paddingLeft + sp.paddingRight));
			int y = Mathf.RoundToInt(pixelSize * (sp.height + sp.paddingTop + sp.paddingBottom));
			if ((x & 1) == 1)
			{
				++x;
			}
			if ((y & 1) == 1)
			{
				++y;
			}
			width = x;
			height = y;
		}
	}
}
