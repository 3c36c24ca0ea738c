// Stand-in for NGUI's UIWidget: a rectangle of the UI with colour, alpha, depth, size and pivot,
// kept by the panel above it; nothing is drawn, but the panel groups widgets into draw calls.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public delegate void OnDimensionsChanged();

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;

	public OnDimensionsChanged onChange;

	/// <summary>Set when something that would be drawn changed; the panel regroups its draw calls then.</summary>
	[NonSerialized] public bool mChanged = true;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] UIDrawCall mDrawCall;
	[NonSerialized] UIDrawCall.OnRenderCallback mOnRender;

	public UIDrawCall drawCall
	{
		get { return mDrawCall; }
		set { mDrawCall = value; }
	}

	/// <summary>Called with the draw call's material each time the widget's draw call is rendered.</summary>
	public UIDrawCall.OnRenderCallback onRender
	{
		get { return mOnRender; }
		set
		{
			// The draw call keeps the old callback until UIDrawCall.Add runs again. NGUI's
			// UIWidget swaps it on its current draw call at once.
			if (mOnRender != value)
			{
				mOnRender = value;
				if (mPanel != null)
				{
					mPanel.SetDirty();
				}
			}
		}
	}

	/// <summary>The panel that holds the widget: the nearest one above it.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !cachedTransform.IsChildOf(mPanel.cachedTransform))
			{
				CreatePanel();
			}
			return mPanel;
		}
		set { mPanel = value; }
	}

	public UIPanel CreatePanel()
	{
		UIPanel p = NGUITools.FindInParents<UIPanel>(cachedTransform);
		if (p != mPanel)
		{
			if (mPanel != null)
			{
				mPanel.RemoveWidget(this);
			}
			mPanel = p;
			if (mPanel != null && enabled && gameObject.activeInHierarchy)
			{
				mPanel.AddWidget(this);
			}
		}
		return mPanel;
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				bool alphaChange = mColor.a != value.a;
				mColor = value;
				Invalidate(alphaChange);
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				Invalidate(true);
			}
		}
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		// frameID is ignored and nothing is cached, so each call walks every parent. NGUI's
		// UIWidget keeps the result per frame.
		UIRect p = parent;
		return p != null ? mColor.a * p.CalculateFinalAlpha(frameID) : mColor.a;
	}

	/// <summary>Whether the widget would show: enabled, in an active object and not fully transparent.</summary>
	public bool isVisible
	{
		// Clipping is not considered. NGUI's UIWidget also counts a widget outside its panel's
		// clip area as not visible.
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	public bool hasVertices
	{
		// With no geometry here, any visible widget with a material or texture counts. NGUI's
		// UIWidget answers from the vertices it built.
		get { return isVisible && (material != null || mainTexture != null); }
	}

	/// <summary>Changing the pivot keeps the rectangle where it is and moves the transform.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				Vector3 before = worldCorners[0];
				mPivot = value;
				mChanged = true;
				Vector3 after = worldCorners[0];
				Transform t = cachedTransform;
				Vector3 pos = t.position;
				float z = t.localPosition.z;
				pos.x += before.x - after.x;
				pos.y += before.y - after.y;
				t.position = pos;
				pos = t.localPosition;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				pos.z = z;
				t.localPosition = pos;
			}
		}
	}

	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(pivot); }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				if (mPanel != null)
				{
					mPanel.SetDirty();
				}
			}
		}
	}

	public virtual int minWidth
	{
		get { return 2; }
	}

	public virtual int minHeight
	{
		get { return 2; }
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			// The value is stored directly. NGUI's UIWidget also applies keepAspectRatio and moves
			// the anchors of an anchored widget.
			int min = minWidth;
			if (value < min)
			{
				value = min;
			}
			if (mWidth != value)
			{
				mWidth = value;
				OnSizeChanged();
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min)
			{
				value = min;
			}
			if (mHeight != value)
			{
				mHeight = value;
				OnSizeChanged();
			}
		}
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
		set { SetDimensions(Mathf.RoundToInt(value.x), Mathf.RoundToInt(value.y)); }
	}

	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, minWidth);
		h = Mathf.Max(h, minHeight);
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			OnSizeChanged();
		}
	}

	void OnSizeChanged()
	{
		MarkAsChanged();
		if (onChange != null)
		{
			onChange();
		}
	}

	/// <summary>Bottom left, top left, top right, bottom right in the widget's own space.</summary>
	public override Vector3[] localCorners
	{
		get { return NGUIMath.GetCorners(new Vector2(mWidth, mHeight), pivotOffset); }
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = t.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public virtual Material material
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

	public virtual Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set { throw new NotImplementedException(GetType() + " has no mainTexture setter"); }
	}

	public virtual Shader shader
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.shader : null;
		}
		set { throw new NotImplementedException(GetType() + " has no shader setter"); }
	}

	public Bounds CalculateBounds()
	{
		return CalculateBounds(null);
	}

	/// <summary>The widget's rectangle in the space of the transform given (its own space when null).</summary>
	public Bounds CalculateBounds(Transform relativeParent)
	{
		Vector3[] corners = relativeParent == null ? localCorners : worldCorners;
		if (relativeParent != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = relativeParent.InverseTransformPoint(corners[i]);
			}
		}
		Bounds b = new Bounds(corners[0], Vector3.zero);
		for (int i = 1; i < 4; ++i)
		{
			b.Encapsulate(corners[i]);
		}
		return b;
	}

	void Invalidate(bool includeChildren)
	{
		// includeChildren is ignored and only this widget is marked. NGUI's UIWidget also
		// refreshes its visibility and, when asked, its children.
		mChanged = true;
		if (mPanel != null)
		{
			mPanel.SetDirty();
		}
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
		if (mPanel != null && enabled && gameObject.activeInHierarchy)
		{
			mPanel.SetDirty();
		}
	}

	/// <summary>Sizes the widget to its content and puts it on whole units.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.z = Mathf.Round(pos.z);
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
		Vector3 ls = cachedTransform.localScale;
		// Scale is rounded, so 0.4 becomes 0 and 2.6 becomes 3. NGUI's UIWidget sets each axis to
		// its sign, 1 or -1.
		cachedTransform.localScale = new Vector3(Mathf.Round(ls.x), Mathf.Round(ls.y), 1f);
	}

	protected override void OnAnchor()
	{
		Transform trans = cachedTransform;
		Transform parentTrans = trans.parent;
		Vector3 pos = trans.localPosition;
		Vector2 pvt = pivotOffset;
		float lt;
		float bt;
		float rt;
		float tt;

		if (leftAnchor.target == bottomAnchor.target && leftAnchor.target == rightAnchor.target && leftAnchor.target == topAnchor.target)
		{
			Vector3[] sides = leftAnchor.GetSides(parentTrans);
			if (sides != null)
			{
				lt = Mathf.Lerp(sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
				rt = Mathf.Lerp(sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
				bt = Mathf.Lerp(sides[3].y, sides[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
				tt = Mathf.Lerp(sides[3].y, sides[1].y, topAnchor.relative) + topAnchor.absolute;
			}
			else
			{
				Vector3 lp = GetLocalPos(leftAnchor, parentTrans);
				lt = lp.x + leftAnchor.absolute;
				bt = lp.y + bottomAnchor.absolute;
				rt = lp.x + rightAnchor.absolute;
				tt = lp.y + topAnchor.absolute;
			}
		}
		else
		{
			lt = AnchorSide(leftAnchor, parentTrans, true, pos.x - pvt.x * mWidth);
			rt = AnchorSide(rightAnchor, parentTrans, true, pos.x - pvt.x * mWidth + mWidth);
			bt = AnchorSide(bottomAnchor, parentTrans, false, pos.y - pvt.y * mHeight);
			tt = AnchorSide(topAnchor, parentTrans, false, pos.y - pvt.y * mHeight + mHeight);
		}

		Vector3 newPos = new Vector3(Mathf.Round(Mathf.Lerp(lt, rt, pvt.x)), Mathf.Round(Mathf.Lerp(bt, tt, pvt.y)), pos.z);
		int w = Mathf.Max(Mathf.FloorToInt(rt - lt + 0.5f), minWidth);
		int h = Mathf.Max(Mathf.FloorToInt(tt - bt + 0.5f), minHeight);
		if (Vector3.SqrMagnitude(pos - newPos) > 0.001f)
		{
			trans.localPosition = newPos;
		}
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			OnSizeChanged();
		}
	}

	float AnchorSide(AnchorPoint ac, Transform parentTrans, bool horizontal, float current)
	{
		if (!ac.target)
		{
			return current;
		}
		Vector3[] sides = ac.GetSides(parentTrans);
		if (sides != null)
		{
			return horizontal
				? Mathf.Lerp(sides[0].x, sides[2].x, ac.relative) + ac.absolute
				: Mathf.Lerp(sides[3].y, sides[1].y, ac.relative) + ac.absolute;
		}
		Vector3 lp = GetLocalPos(ac, parentTrans);
		return (horizontal ? lp.x : lp.y) + ac.absolute;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		mChanged = true;
		mPanel = null;
		CreatePanel();
	}

	protected override void OnDisable()
	{
		if (mPanel != null)
		{
			mPanel.RemoveWidget(this);
			mPanel = null;
		}
		mDrawCall = null;
		base.OnDisable();
	}
}
