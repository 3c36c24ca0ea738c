// Stand-in for NGUI's UITexture: a widget showing a whole texture (or the part uvRect picks).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null)
			{
				return mTexture;
			}
			return mMat != null ? mMat.mainTexture : null;
		}
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				MarkAsChanged();
			}
		}
	}

	public override Shader shader
	{
		get { return mMat != null ? mMat.shader : mShader; }
		set
		{
			if (mShader != value)
			{
				mShader = value;
				if (mMat == null)
				{
					MarkAsChanged();
				}
			}
		}
	}

	/// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>Gives the widget the texture's size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType == Type.Tiled)
		{
			return;
		}
		Texture tex = mainTexture;
		if (tex == null)
		{
			return;
		}
		if (mType == Type.Simple || mType == Type.Filled)
		{
			int x = Mathf.RoundToInt(tex.width * uvRect.width);
			int y = Mathf.RoundToInt(tex.height * uvRect.height);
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
