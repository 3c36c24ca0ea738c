// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 (optionally in steps) shown by its
// foreground widget (filled share or width) and thumb; a change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public delegate void OnDragFinished();

	/// <summary>The bar whose onChange list is running.</summary>
	public static UIProgressBar current;

	public OnDragFinished onDragFinished;
	public Transform thumb;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	[System.NonSerialized] int mFullSize = -1;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set
		{
			if (mFG != value)
			{
				mFG = value;
				mFullSize = -1;
				ForceUpdate();
			}
		}
	}

	public UIWidget backgroundWidget
	{
		get { return mBG; }
		set
		{
			if (mBG != value)
			{
				mBG = value;
				ForceUpdate();
			}
		}
	}

	public FillDirection fillDirection
	{
		get { return mFill; }
		set
		{
			if (mFill != value)
			{
				mFill = value;
				ForceUpdate();
			}
		}
	}

	protected bool isHorizontal
	{
		get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; }
	}

	protected bool isInverted
	{
		get { return mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom; }
	}

	/// <summary>The value, snapped to the nearest step when there are steps.</summary>
	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return mValue;
		}
		set { Set(value, true); }
	}

	public float alpha
	{
		get
		{
			if (mFG != null)
			{
				return mFG.alpha;
			}
			return mBG != null ? mBG.alpha : 1f;
		}
		set
		{
			if (mFG != null)
			{
				mFG.alpha = value;
			}
			if (mBG != null)
			{
				mBG.alpha = value;
			}
			if (thumb != null)
			{
				UIWidget w = thumb.GetComponent<UIWidget>();
				if (w != null)
				{
					w.alpha = value;
				}
			}
		}
	}

	protected void Set(float input, bool notify)
	{
		float val = Mathf.Clamp01(input);
		if (mValue == val)
		{
			return;
		}
		float before = value;
		mValue = val;
		if (before != value)
		{
			ForceUpdate();
			if (notify && current == null && EventDelegate.IsValid(onChange))
			{
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = null;
				}
			}
		}
	}

	protected virtual void Start()
	{
		ForceUpdate();
	}

	/// <summary>Shows the value: a filled foreground shows that share, any other is sized to it; the thumb moves to its end.</summary>
	public virtual void ForceUpdate()
	{
		if (mFG == null)
		{
			return;
		}
		float v = value;
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = v;
			sprite.invert = isInverted;
		}
		else
		{
			// The size at the first update counts as full, and the widget is resized. NGUI's
			// UIProgressBar keeps the size and sets the widget's drawRegion instead.
			if (mFullSize < 0)
			{
				mFullSize = isHorizontal ? mFG.width : mFG.height;
			}
			int size = Mathf.RoundToInt(mFullSize * v);
			if (isHorizontal)
			{
				mFG.width = size;
			}
			else
			{
				mFG.height = size;
			}
		}
		if (thumb != null)
		{
			Vector3[] corners = mFG.worldCorners;
			Vector3 end;
			switch (mFill)
			{
				case FillDirection.RightToLeft:
					end = Vector3.Lerp(corners[0], corners[1], 0.5f);
					break;
				case FillDirection.BottomToTop:
					end = Vector3.Lerp(corners[1], corners[2], 0.5f);
					break;
				case FillDirection.TopToBottom:
					end = Vector3.Lerp(corners[0], corners[3], 0.5f);
					break;
				default:
					end = Vector3.Lerp(corners[2], corners[3], 0.5f);
					break;
			}
			thumb.position = end;
		}
	}
}
