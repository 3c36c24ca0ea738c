// Stand-in for NGUI's UIPanel: holds the widgets below it, their alpha, depth and sorting order, and
// the clipping rectangle that scroll views move; it groups its widgets into draw calls by material
// and depth and "renders" them each frame by calling their render callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	public static List<UIPanel> list = new List<UIPanel>();

	public OnClippingMoved onClipMove;

	[System.NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();
	[System.NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	bool mRebuild = true;
	Vector4 mDrawCallClipRange;

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				list.Sort(CompareFunc);
				SetDirty();
			}
		}
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set
		{
			if (mSortingOrder != value)
			{
				mSortingOrder = value;
				foreach (UIDrawCall dc in drawCalls)
				{
					dc.sortingOrder = value;
				}
			}
		}
	}

	public static int CompareFunc(UIPanel a, UIPanel b)
	{
		if (a != b && a != null && b != null)
		{
			if (a.mDepth < b.mDepth)
			{
				return -1;
			}
			if (a.mDepth > b.mDepth)
			{
				return 1;
			}
			return a.GetInstanceID() < b.GetInstanceID() ? -1 : 1;
		}
		return 0;
	}

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mAlpha != val)
			{
				mAlpha = val;
				SetDirty();
			}
		}
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		UIRect p = parent;
		return p != null ? p.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set
		{
			if (mClipping != value)
			{
				mClipping = value;
				SetDirty();
			}
		}
	}

	public bool hasClipping
	{
		get { return mClipping == UIDrawCall.Clipping.SoftClip; }
	}

	public UIPanel parentPanel
	{
		get { return cachedTransform.parent != null ? NGUITools.FindInParents<UIPanel>(cachedTransform.parent) : null; }
	}

	/// <summary>The clipping rectangle (centre x, centre y, width, height) before the offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (mClipRange != value)
			{
				mClipRange = value;
				SetDirty();
				if (onClipMove != null)
				{
					onClipMove(this);
				}
			}
		}
	}

	/// <summary>How far the scroll view has moved the clipping rectangle.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
			{
				mClipOffset = value;
				if (onClipMove != null)
				{
					onClipMove(this);
				}
			}
		}
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The clipping rectangle with the offset applied; the view's size when not clipping.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(0f, 0f, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	/// <summary>The clipping rectangle given to the draw calls: centre and half size.</summary>
	public Vector4 drawCallClipRange
	{
		get
		{
			Vector4 cr = finalClipRegion;
			mDrawCallClipRange = new Vector4(cr.x, cr.y, cr.z * 0.5f, cr.w * 0.5f);
			return mDrawCallClipRange;
		}
	}

	public float width
	{
		get { return GetViewSize().x; }
	}

	public float height
	{
		get { return GetViewSize().y; }
	}

	/// <summary>The clipping size, or the screen's size in the root's units when the panel does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None)
		{
			return new Vector2(mClipRange.z, mClipRange.w);
		}
		Vector2 size = new Vector2(Screen.width, Screen.height);
		UIRoot rt = root;
		if (rt != null)
		{
			size *= rt.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
		}
		return size;
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f;
			float y0 = cr.y - cr.w * 0.5f;
			float x1 = x0 + cr.z;
			float y1 = y0 + cr.w;
			return new[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	/// <summary>The clipping rectangle's corners, or those of the camera's view when not clipping.</summary>
	public override Vector3[] worldCorners
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Camera cam = NGUITools.FindCameraForLayer(cachedGameObject.layer);
				if (cam != null)
				{
					return GetCameraCorners(cam);
				}
			}
			Vector3[] corners = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = t.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	/// <summary>Whether any of the points lies in the clipping rectangle.</summary>
	public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		if (mClipping == UIDrawCall.Clipping.None)
		{
			return true;
		}
		Vector4 cr = finalClipRegion;
		Transform t = cachedTransform;
		a = t.InverseTransformPoint(a);
		b = t.InverseTransformPoint(b);
		c = t.InverseTransformPoint(c);
		d = t.InverseTransformPoint(d);
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		Vector3 min = Vector3.Min(Vector3.Min(a, b), Vector3.Min(c, d));
		Vector3 max = Vector3.Max(Vector3.Max(a, b), Vector3.Max(c, d));
		return !(max.x < cr.x - hx || min.x > cr.x + hx || max.y < cr.y - hy || min.y > cr.y + hy);
	}

	public bool IsVisible(Vector3 worldPos)
	{
		return IsVisible(worldPos, worldPos, worldPos, worldPos);
	}

	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.isVisible)
		{
			return false;
		}
		UIPanel p = this;
		while (p != null)
		{
			Vector3[] corners = w.worldCorners;
			if (!p.IsVisible(corners[0], corners[1], corners[2], corners[3]))
			{
				return false;
			}
			p = p.parentPanel;
		}
		return true;
	}

	/// <summary>How far content with these local bounds must move to sit within the clipping rectangle.</summary>
	public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float offsetX = cr.z * 0.5f;
		float offsetY = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
		Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	/// <summary>Anchors move the clipping rectangle of a clipping panel.</summary>
	protected override void OnAnchor()
	{
		if (mClipping == UIDrawCall.Clipping.None)
		{
			return;
		}
		Transform parentTrans = cachedTransform.parent;
		Vector2 size = new Vector2(mClipRange.z, mClipRange.w);
		float lt = mClipRange.x - size.x * 0.5f;
		float rt = lt + size.x;
		float bt = mClipRange.y - size.y * 0.5f;
		float tt = bt + size.y;
		lt = PanelSide(leftAnchor, parentTrans, true, lt);
		rt = PanelSide(rightAnchor, parentTrans, true, rt);
		bt = PanelSide(bottomAnchor, parentTrans, false, bt);
		tt = PanelSide(topAnchor, parentTrans, false, tt);
		Vector3 pos = cachedTransform.localPosition;
		baseClipRegion = new Vector4(Mathf.Lerp(lt, rt, 0.5f) - pos.x - mClipOffset.x, Mathf.Lerp(bt, tt, 0.5f) - pos.y - mClipOffset.y, rt - lt, tt - bt);
	}

	float PanelSide(AnchorPoint ac, Transform parentTrans, bool horizontal, float current)
	{
		if (!ac.target)
		{
			Vector3 pos = cachedTransform.localPosition;
			return current + (horizontal ? pos.x + mClipOffset.x : pos.y + mClipOffset.y);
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

	/// <summary>Asks for the draw calls to be grouped again.</summary>
	public void SetDirty()
	{
		mRebuild = true;
	}

	/// <summary>Groups the draw calls again now.</summary>
	public void Refresh()
	{
		mRebuild = true;
		UpdateDrawCalls();
	}

	public void AddWidget(UIWidget w)
	{
		if (!widgets.Contains(w))
		{
			widgets.Add(w);
			mRebuild = true;
		}
	}

	public void RemoveWidget(UIWidget w)
	{
		if (widgets.Remove(w))
		{
			if (w.drawCall != null)
			{
				w.drawCall = null;
			}
			mRebuild = true;
		}
	}

	/// <summary>The panel that holds the transform, if any.</summary>
	public static UIPanel Find(Transform trans)
	{
		return NGUITools.FindInParents<UIPanel>(trans);
	}

	static int CompareWidgets(UIWidget a, UIWidget b)
	{
		if (a.depth != b.depth)
		{
			return a.depth < b.depth ? -1 : 1;
		}
		Material ma = a.material;
		Material mb = b.material;
		int ia = ma != null ? ma.GetInstanceID() : 0;
		int ib = mb != null ? mb.GetInstanceID() : 0;
		return ia.CompareTo(ib);
	}

	/// <summary>
	/// Puts the visible widgets in depth order and joins neighbours that share material, texture and
	/// shader into one draw call, as NGUI batches them.
	/// </summary>
	void FillAllDrawCalls()
	{
		List<UIWidget> sorted = new List<UIWidget>();
		foreach (UIWidget w in widgets.ToArray())
		{
			if (w == null)
			{
				widgets.Remove(w);
			}
			else if (NGUITools.FindInParents<UIPanel>(w.cachedTransform) != this)
			{
				// Moved under another panel: it joins that one when next asked for its panel.
				widgets.Remove(w);
				w.drawCall = null;
				w.panel = null;
			}
			else
			{
				sorted.Add(w);
			}
		}
		sorted.Sort(CompareWidgets);

		int used = 0;
		UIDrawCall dc = null;
		foreach (UIWidget w in sorted)
		{
			w.drawCall = null;
			w.mChanged = false;
			if (!w.hasVertices)
			{
				continue;
			}
			Material mat = w.material;
			Texture tex = w.mainTexture;
			Shader sdr = w.shader;
			if (dc == null || dc.baseMaterial != mat || dc.mainTexture != tex || dc.shader != sdr)
			{
				if (used < drawCalls.Count)
				{
					dc = drawCalls[used];
				}
				else
				{
					dc = UIDrawCall.Create(this);
					drawCalls.Add(dc);
				}
				++used;
				dc.Setup(this, mat, tex, sdr);
			}
			dc.Add(w);
		}
		for (int i = drawCalls.Count - 1; i >= used; --i)
		{
			UIDrawCall.Release(drawCalls[i]);
			drawCalls.RemoveAt(i);
		}
		mRebuild = false;
		UpdateRenderQueues();
	}

	/// <summary>Gives every draw call of every panel its render queue from 3000 up, panels in depth order.</summary>
	static void UpdateRenderQueues()
	{
		list.Sort(CompareFunc);
		int rq = 3000;
		foreach (UIPanel p in list)
		{
			foreach (UIDrawCall dc in p.drawCalls)
			{
				dc.renderQueue = rq++;
				dc.sortingOrder = p.mSortingOrder;
			}
		}
	}

	void UpdateDrawCalls()
	{
		if (!mRebuild)
		{
			foreach (UIWidget w in widgets)
			{
				if (w != null && w.mChanged)
				{
					mRebuild = true;
					break;
				}
			}
		}
		if (mRebuild)
		{
			FillAllDrawCalls();
		}
		foreach (UIDrawCall dc in drawCalls)
		{
			dc.clipping = mClipping;
			dc.Render();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!list.Contains(this))
		{
			list.Add(this);
			list.Sort(CompareFunc);
		}
		mRebuild = true;
	}

	protected override void OnDisable()
	{
		list.Remove(this);
		foreach (UIDrawCall dc in drawCalls)
		{
			UIDrawCall.Release(dc);
		}
		drawCalls.Clear();
		foreach (UIWidget w in widgets)
		{
			if (w != null)
			{
				w.drawCall = null;
			}
		}
		base.OnDisable();
	}

	void LateUpdate()
	{
		UpdateDrawCalls();
	}
}
