// Stand-in for NGUI's UIDrawCall: one batch of a panel's widgets sharing material, texture and
// shader. Nothing is drawn; rendering a draw call hands its material to the widgets' callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	public delegate void OnRenderCallback(Material mat);

	static readonly List<UIDrawCall> mActiveList = new List<UIDrawCall>();
	static readonly List<UIDrawCall> mInactiveList = new List<UIDrawCall>();

	[System.NonSerialized] public UIPanel panel;
	[System.NonSerialized] public int sortingOrder;
	public OnRenderCallback onRender;

	readonly List<UIWidget> mWidgets = new List<UIWidget>();
	Material mBaseMaterial;
	Texture mTexture;
	Shader mShader;
	Material mDynamicMat;
	bool mRebuildMat = true;
	bool mLegacyShader = true;
	int mRenderQueue = 3000;
	Clipping mClipping = Clipping.None;

	public Material baseMaterial
	{
		get { return mBaseMaterial; }
		set
		{
			if (mBaseMaterial != value)
			{
				mBaseMaterial = value;
				mRebuildMat = true;
			}
		}
	}

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			mTexture = value;
			if (mDynamicMat != null)
			{
				mDynamicMat.mainTexture = value;
			}
		}
	}

	public Shader shader
	{
		get { return mShader; }
		set
		{
			if (mShader != value)
			{
				mShader = value;
				mRebuildMat = true;
			}
		}
	}

	/// <summary>The copy of the base material that this draw call renders with.</summary>
	public Material dynamicMaterial
	{
		get
		{
			if (mRebuildMat)
			{
				RebuildMaterial();
			}
			return mDynamicMat;
		}
	}

	public int renderQueue
	{
		get { return mRenderQueue; }
		set
		{
			if (mRenderQueue != value)
			{
				mRenderQueue = value;
				if (mDynamicMat != null)
				{
					mDynamicMat.renderQueue = value;
				}
			}
		}
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set
		{
			if (mClipping != value)
			{
				mClipping = value;
				mRebuildMat = true;
			}
		}
	}

	/// <summary>
	/// Keeps the shader as given when the panel clips, instead of looking for the clipping variant
	/// of a legacy shader.
	/// </summary>
	public void SetDisableLegacyShader()
	{
		if (mLegacyShader)
		{
			mLegacyShader = false;
			mRebuildMat = true;
		}
	}

	void RebuildMaterial()
	{
		mRebuildMat = false;
		Shader sdr = mShader;
		if (sdr == null && mBaseMaterial != null)
		{
			sdr = mBaseMaterial.shader;
		}
		if (sdr != null && mLegacyShader && mClipping == Clipping.SoftClip)
		{
			Shader clipped = Shader.Find("Hidden/" + sdr.name + " 1");
			if (clipped != null)
			{
				sdr = clipped;
			}
		}
		if (mBaseMaterial != null)
		{
			mDynamicMat = new Material(mBaseMaterial);
			if (sdr != null)
			{
				mDynamicMat.shader = sdr;
			}
		}
		else if (sdr != null)
		{
			mDynamicMat = new Material(sdr);
		}
		else
		{
			mDynamicMat = null;
			return;
		}
		mDynamicMat.name = "[NGUI] " + (mBaseMaterial != null ? mBaseMaterial.name : sdr.name);
		mDynamicMat.renderQueue = mRenderQueue;
		if (mTexture != null)
		{
			mDynamicMat.mainTexture = mTexture;
		}
	}

	internal void Setup(UIPanel owner, Material mat, Texture tex, Shader sdr)
	{
		panel = owner;
		clipping = owner.clipping;
		mWidgets.Clear();
		onRender = null;
		baseMaterial = mat;
		shader = sdr;
		mainTexture = tex;
	}

	internal void Add(UIWidget w)
	{
		mWidgets.Add(w);
		w.drawCall = this;
		if (w.onRender != null)
		{
			onRender += w.onRender;
		}
	}

	/// <summary>Renders the batch: its widgets' callbacks get the material.</summary>
	internal void Render()
	{
		// NGUI's UIDrawCall runs this callback from OnWillRenderObject whenever Unity renders its
		// mesh. Nothing renders here, so it runs only when Render is called.
		if (onRender != null)
		{
			onRender(dynamicMaterial);
		}
	}

	internal static UIDrawCall Create(UIPanel panel)
	{
		UIDrawCall dc;
		if (mInactiveList.Count > 0)
		{
			dc = mInactiveList[mInactiveList.Count - 1];
			mInactiveList.RemoveAt(mInactiveList.Count - 1);
			if (dc == null)
			{
				return Create(panel);
			}
			dc.gameObject.SetActive(true);
		}
		else
		{
			GameObject go = new GameObject("_UIDrawCall [" + panel.name + "]");
			go.hideFlags = HideFlags.DontSave;
			DontDestroyOnLoad(go);
			dc = go.AddComponent<UIDrawCall>();
		}
		dc.panel = panel;
		dc.gameObject.layer = panel.gameObject.layer;
		mActiveList.Add(dc);
		return dc;
	}

	/// <summary>Puts the draw call aside for reuse.</summary>
	internal static void Release(UIDrawCall dc)
	{
		if (dc == null)
		{
			return;
		}
		foreach (UIWidget w in dc.mWidgets)
		{
			if (w != null && w.drawCall == dc)
			{
				w.drawCall = null;
			}
		}
		dc.mWidgets.Clear();
		dc.onRender = null;
		dc.panel = null;
		mActiveList.Remove(dc);
		mInactiveList.Add(dc);
		dc.gameObject.SetActive(false);
	}

	/// <summary>Destroys the draw calls that were put aside.</summary>
	public static void ReleaseInactive()
	{
		foreach (UIDrawCall dc in mInactiveList)
		{
			if (dc != null)
			{
				if (dc.mDynamicMat != null)
				{
					Destroy(dc.mDynamicMat);
				}
				Destroy(dc.gameObject);
			}
		}
		mInactiveList.Clear();
	}

	void OnDestroy()
	{
		mActiveList.Remove(this);
		mInactiveList.Remove(this);
	}
}
