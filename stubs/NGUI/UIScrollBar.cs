// Stand-in for NGUI's UIScrollBar: a slider whose bar is as long as the share of the content in
// view (barSize); a scroll view sets both and follows its value.
using UnityEngine;

public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	/// <summary>The share of the content in view, 0 to 1.</summary>
	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize != val)
			{
				mSize = val;
				ForceUpdate();
			}
		}
	}

	/// <summary>Places a foreground of barSize's share of the background along it, at the value.</summary>
	public override void ForceUpdate()
	{
		if (mFG == null || mBG == null)
		{
			base.ForceUpdate();
			return;
		}
		bool horizontal = isHorizontal;
		int full = horizontal ? mBG.width : mBG.height;
		int length = Mathf.Max(Mathf.RoundToInt(full * mSize), horizontal ? mFG.minWidth : mFG.minHeight);
		if (horizontal)
		{
			mFG.width = length;
		}
		else
		{
			mFG.height = length;
		}
		if (mFG.cachedTransform.parent != mBG.cachedTransform.parent)
		{
			return;
		}
		float v = isInverted ? 1f - value : value;
		float travel = full - length;
		Vector3[] bg = mBG.localCorners;
		Vector3 pos = mFG.cachedTransform.localPosition;
		Vector2 pvt = mFG.pivotOffset;
		if (horizontal)
		{
			pos.x = bg[0].x + mBG.cachedTransform.localPosition.x + travel * v + pvt.x * length;
		}
		else
		{
			// Value 0 is at the top.
			pos.y = bg[1].y + mBG.cachedTransform.localPosition.y - travel * v - (1f - pvt.y) * length;
		}
		mFG.cachedTransform.localPosition = pos;
	}
}
