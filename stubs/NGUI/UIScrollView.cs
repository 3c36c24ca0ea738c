// Stand-in for NGUI's UIScrollView: moves a clipping panel's content by dragging, scrolling and
// momentum (moving the panel and shifting its clip offset the other way), keeps the content within
// the panel with a spring, and keeps its scroll bars in step.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragNotification();

	public static BetterList<UIScrollView> list = new BetterList<UIScrollView>();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public float dampenStrength = 9f;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	/// <summary>
	/// For content that wraps around without end (as a UIWrapContent carousel): such a view is not
	/// kept within its content's bounds and its scroll bars stay as they are.
	/// </summary>
	public bool isNtSpecaillBound = false;

	[System.NonSerialized] public UICenterOnChild centerOnChild = null;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected bool mPressed = false;
	protected Vector3 mMomentum = Vector3.zero;
	protected float mScroll = 0f;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;
	protected bool mShouldMove = false;
	protected bool mIgnoreCallbacks = false;
	protected bool mDragStarted = false;
	protected bool mStarted = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	Transform cachedTrans
	{
		get
		{
			return mTrans;
		}
	}

	public bool isDragging
	{
		get { return mPressed && mDragStarted; }
	}

	/// <summary>The content's bounds in the view's own space.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTrans, cachedTrans);
			}
			return mBounds;
		}
	}

	/// <summary>Whether the bounds are to be worked out again when next needed.</summary>
	public bool NeedsCalculateBounds
	{
		get { return !mCalculatedBounds; }
		set { mCalculatedBounds = !value; }
	}

	/// <summary>The scroll wheel movement still to be turned into momentum.</summary>
	public float CurrentScroll
	{
		get { return mScroll; }
		set { mScroll = value; }
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	/// <summary>Whether the content is taller than the view.</summary>
	public virtual bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip)
			{
				size += panel.clipSoftness.y * 2f;
			}
			return Mathf.RoundToInt(size - panel.height) > 0;
		}
	}

	protected virtual bool shouldMove
	{
		get
		{
			if (!disableDragIfFits)
			{
				return true;
			}
			if (panel == null)
			{
				return false;
			}
			Vector4 clip = panel.finalClipRegion;
			Bounds b = bounds;
			float hx = clip.z == 0f ? Screen.width : clip.z * 0.5f;
			float hy = clip.w == 0f ? Screen.height : clip.w * 0.5f;
			if (canMoveHorizontally && (b.min.x + 0.001f < clip.x - hx || b.max.x - 0.001f > clip.x + hx))
			{
				return true;
			}
			if (canMoveVertically && (b.min.y + 0.001f < clip.y - hy || b.max.y - 0.001f > clip.y + hy))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>The momentum, in world space; setting it sets the view moving.</summary>
	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set
		{
			mMomentum = value;
			mShouldMove = true;
		}
	}

	void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel != null && panel.clipping == UIDrawCall.Clipping.None)
		{
			panel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		}
	}

	void OnEnable()
	{
		list.Add(this);
		if (mStarted && Application.isPlaying)
		{
			CheckScrollbars();
		}
	}

	void Start()
	{
		mStarted = true;
		if (Application.isPlaying)
		{
			CheckScrollbars();
		}
	}

	void CheckScrollbars()
	{
		if (horizontalScrollBar != null)
		{
			EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		}
		if (verticalScrollBar != null)
		{
			EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		}
		mShouldMove = shouldMove;
		UpdateScrollbars(true);
	}

	void OnDisable()
	{
		list.Remove(this);
		mPressed = false;
	}

	/// <summary>Brings the content back within the view: at once, or with a spring.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (panel == null || isNtSpecaillBound)
		{
			return false;
		}
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal)
		{
			constraint.x = 0f;
		}
		if (!vertical)
		{
			constraint.y = 0f;
		}
		if (constraint.sqrMagnitude > 0.1f)
		{
			if (!instant && dragEffect == DragEffect.MomentumAndSpring)
			{
				Vector3 pos = cachedTrans.localPosition + constraint;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				SpringPanel.Begin(panel.gameObject, pos, 8f);
			}
			else
			{
				MoveRelative(constraint);
				if (Mathf.Abs(constraint.x) > 0.01f)
				{
					mMomentum.x = 0f;
				}
				if (Mathf.Abs(constraint.y) > 0.01f)
				{
					mMomentum.y = 0f;
				}
				if (Mathf.Abs(constraint.z) > 0.01f)
				{
					mMomentum.z = 0f;
				}
				mScroll = 0f;
			}
			return true;
		}
		return false;
	}

	/// <summary>Stops the spring that is bringing the content back.</summary>
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
		{
			sp.enabled = false;
		}
	}

	public void UpdateScrollbars()
	{
		UpdateScrollbars(true);
	}

	/// <summary>Sets the scroll bars' values and sizes from where the content is in the view.</summary>
	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (panel == null)
		{
			return;
		}
		if (horizontalScrollBar != null || verticalScrollBar != null)
		{
			if (recalculateBounds)
			{
				mCalculatedBounds = false;
				mShouldMove = shouldMove;
			}
			if (isNtSpecaillBound)
			{
				return;
			}
			Bounds b = bounds;
			Vector2 bmin = b.min;
			Vector2 bmax = b.max;
			Vector4 clip = panel.finalClipRegion;
			if (horizontalScrollBar != null && bmax.x > bmin.x)
			{
				float half = HalfView(clip.z, panel.clipSoftness.x);
				float contentMin = clip.x - half - bmin.x;
				float contentMax = bmax.x - (clip.x + half);
				UpdateScrollbars(horizontalScrollBar, contentMin, contentMax, bmax.x - bmin.x, half * 2f, false);
			}
			if (verticalScrollBar != null && bmax.y > bmin.y)
			{
				float half = HalfView(clip.w, panel.clipSoftness.y);
				float contentMin = clip.y - half - bmin.y;
				float contentMax = bmax.y - (clip.y + half);
				UpdateScrollbars(verticalScrollBar, contentMin, contentMax, bmax.y - bmin.y, half * 2f, true);
			}
		}
		else if (recalculateBounds)
		{
			mCalculatedBounds = false;
		}
	}

	float HalfView(float size, float softness)
	{
		int intSize = Mathf.RoundToInt(size);
		if ((intSize & 1) != 0)
		{
			intSize -= 1;
		}
		float half = Mathf.Round(intSize * 0.5f);
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			half -= softness;
		}
		return half;
	}

	/// <summary>
	/// contentMin and contentMax are how far the content reaches past the view's two ends; the bar's
	/// value is the share of the hidden part that lies before the view (top first for a vertical bar).
	/// </summary>
	protected void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		if (slider == null)
		{
			return;
		}
		mIgnoreCallbacks = true;
		float contentPadding;
		if (viewSize < contentSize)
		{
			contentMin = Mathf.Clamp01(contentMin / contentSize);
			contentMax = Mathf.Clamp01(contentMax / contentSize);
			contentPadding = contentMin + contentMax;
			slider.value = inverted
				? (contentPadding > 0.001f ? 1f - contentMin / contentPadding : 0f)
				: (contentPadding > 0.001f ? contentMin / contentPadding : 1f);
		}
		else
		{
			contentMin = Mathf.Clamp01(-contentMin / contentSize);
			contentMax = Mathf.Clamp01(-contentMax / contentSize);
			contentPadding = contentMin + contentMax;
			slider.value = inverted
				? (contentPadding > 0.001f ? 1f - contentMin / contentPadding : 0f)
				: (contentPadding > 0.001f ? contentMin / contentPadding : 1f);
			if (contentSize > 0f)
			{
				contentMin = Mathf.Clamp01(contentMin / contentSize);
				contentMax = Mathf.Clamp01(contentMax / contentSize);
				contentPadding = contentMin + contentMax;
			}
		}
		UIScrollBar sb = slider as UIScrollBar;
		if (sb != null)
		{
			sb.barSize = 1f - contentPadding;
		}
		mIgnoreCallbacks = false;
	}

	/// <summary>Moves the content so that the view shows the given share of it (0,0 the top left).</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
		{
			return;
		}
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = cachedTrans.localPosition;
			if (canMoveHorizontally)
			{
				pos.x += clip.x - ox;
			}
			if (canMoveVertically)
			{
				pos.y += clip.y - oy;
			}
			cachedTrans.localPosition = pos;
		}
		if (canMoveHorizontally)
		{
			clip.x = ox;
		}
		if (canMoveVertically)
		{
			clip.y = oy;
		}
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars)
		{
			UpdateScrollbars(false);
		}
	}

	public void InvalidateBounds()
	{
		mCalculatedBounds = false;
	}

	/// <summary>Puts the content back at its start, as the content pivot says.</summary>
	public void ResetPosition()
	{
		if (NGUITools.GetActive(this))
		{
			mCalculatedBounds = false;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			SetDragAmount(pv.x, 1f - pv.y, false);
			SetDragAmount(pv.x, 1f - pv.y, true);
		}
	}

	/// <summary>Moves the content to where the scroll bars say.</summary>
	public void UpdatePosition()
	{
		if (!mIgnoreCallbacks && (horizontalScrollBar != null || verticalScrollBar != null))
		{
			mIgnoreCallbacks = true;
			mCalculatedBounds = false;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			float x = horizontalScrollBar != null ? horizontalScrollBar.value : pv.x;
			float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pv.y;
			SetDragAmount(x, y, false);
			UpdateScrollbars(true);
			mIgnoreCallbacks = false;
		}
	}

	public void OnScrollBar()
	{
		if (!mIgnoreCallbacks)
		{
			mIgnoreCallbacks = true;
			float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
			float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
			SetDragAmount(x, y, false);
			mIgnoreCallbacks = false;
		}
	}

	/// <summary>Moves the content by the local offset; the panel's clipping moves the other way.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		cachedTrans.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars(false);
	}

	/// <summary>Moves the content by the world-space offset.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = cachedTrans.InverseTransformPoint(absolute);
		Vector3 b = cachedTrans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>A press starts a drag; letting go keeps the content within the view and ends it.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject))
		{
			return;
		}
		if (pressed)
		{
			mShouldMove = shouldMove;
			if (!mShouldMove)
			{
				return;
			}
			mPressed = true;
			mDragStarted = false;
			mMomentum = Vector3.zero;
			mScroll = 0f;
			DisableSpring();
			return;
		}
		if (!mPressed)
		{
			return;
		}
		mPressed = false;
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None)
		{
			RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
		}
		if (mDragStarted && onDragFinished != null)
		{
			onDragFinished();
		}
		if (!mShouldMove && onStoppedMoving != null)
		{
			onStoppedMoving();
		}
		if (centerOnChild != null && NGUITools.GetActive(centerOnChild))
		{
			centerOnChild.Recenter();
		}
	}

	/// <summary>Moves the content by the current pointer's movement (UICamera.currentTouch).</summary>
	public void Drag()
	{
		if (!mPressed || !enabled || !NGUITools.GetActive(gameObject) || !mShouldMove)
		{
			return;
		}
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (touch == null)
		{
			return;
		}
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null)
			{
				onDragStarted();
			}
		}
		Vector3 offset = new Vector3(touch.delta.x, touch.delta.y, 0f) * UIRoot.GetPixelSizeAdjustment(gameObject);
		if (movement == Movement.Horizontal)
		{
			offset.y = 0f;
		}
		else if (movement == Movement.Vertical)
		{
			offset.x = 0f;
		}
		else if (movement == Movement.Custom)
		{
			offset.x *= customMovement.x;
			offset.y *= customMovement.y;
		}
		Transform parent = cachedTrans.parent;
		Vector3 worldOffset = parent != null ? parent.TransformVector(offset) : offset;
		mMomentum = Vector3.Lerp(mMomentum, mMomentum + worldOffset * (0.01f * momentumAmount), 0.67f);
		if (dragEffect == DragEffect.MomentumAndSpring && restrictWithinPanel && !isNtSpecaillBound
			&& panel.CalculateConstrainOffset(bounds.min, bounds.max).magnitude > 1f)
		{
			// Past the end, the content follows the pointer at half the speed.
			MoveRelative(offset * 0.5f);
			mMomentum *= 0.5f;
		}
		else
		{
			MoveRelative(offset);
		}
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
		{
			RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
		}
	}

	/// <summary>Scroll wheel movement, turned into momentum over the next frames.</summary>
	public void Scroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollWheelFactor != 0f)
		{
			DisableSpring();
			mShouldMove |= shouldMove;
			if (Mathf.Sign(mScroll) != Mathf.Sign(delta))
			{
				mScroll = 0f;
			}
			mScroll += delta * scrollWheelFactor;
		}
	}

	/// <summary>A pad or stick push: moves the bar that follows it, or scrolls.</summary>
	public void OnPan(Vector2 delta)
	{
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.value += delta.x * 0.01f;
		}
		else if (verticalScrollBar != null)
		{
			verticalScrollBar.value -= delta.y * 0.01f;
		}
		else if (canMoveHorizontally)
		{
			Scroll(delta.x);
		}
		else if (canMoveVertically)
		{
			Scroll(delta.y);
		}
	}

	/// <summary>Carries the content on by its momentum and the scroll wheel's, slowing down, until it stops.</summary>
	void LateUpdate()
	{
		if (!Application.isPlaying || !mShouldMove)
		{
			return;
		}
		float delta = RealTime.deltaTime;
		if (mPressed)
		{
			mScroll = 0f;
			NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
			return;
		}
		if (mMomentum.magnitude > 0.0001f || Mathf.Abs(mScroll) > 0.0001f)
		{
			if (movement == Movement.Horizontal)
			{
				mMomentum -= cachedTrans.TransformDirection(new Vector3(mScroll * 0.05f, 0f, 0f));
			}
			else if (movement == Movement.Vertical)
			{
				mMomentum -= cachedTrans.TransformDirection(new Vector3(0f, mScroll * 0.05f, 0f));
			}
			else if (movement == Movement.Unrestricted)
			{
				mMomentum -= cachedTrans.TransformDirection(new Vector3(mScroll * 0.05f, mScroll * 0.05f, 0f));
			}
			else
			{
				mMomentum -= cachedTrans.TransformDirection(new Vector3(mScroll * customMovement.x * 0.05f, mScroll * customMovement.y * 0.05f, 0f));
			}
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
			Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, dampenStrength, delta);
			MoveAbsolute(offset);
			if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None)
			{
				if (centerOnChild != null && NGUITools.GetActive(centerOnChild))
				{
					if (centerOnChild.nextPageThreshold != 0f)
					{
						mMomentum = Vector3.zero;
						mScroll = 0f;
					}
					else
					{
						centerOnChild.Recenter();
					}
				}
				else
				{
					RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
				}
			}
			if (onMomentumMove != null)
			{
				onMomentumMove();
			}
		}
		else
		{
			mScroll = 0f;
			mMomentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null && sp.enabled)
			{
				return;
			}
			mShouldMove = false;
			if (onStoppedMoving != null)
			{
				onStoppedMoving();
			}
		}
	}
}
