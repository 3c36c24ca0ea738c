// Stand-in for NGUI's UISlider: a progress bar the user drags; a drag moves the value by the share
// of the bar's length dragged, and letting go runs onDragFinished.
using UnityEngine;

public class UISlider : UIProgressBar
{
	float BarLength()
	{
		UIWidget w = mBG != null ? mBG : mFG;
		if (w == null)
		{
			return 0f;
		}
		return isHorizontal ? w.width : w.height;
	}

	protected void OnPress(bool pressed)
	{
		if (!pressed && onDragFinished != null)
		{
			onDragFinished();
		}
	}

	protected void OnDrag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		float length = BarLength();
		if (length <= 0f)
		{
			return;
		}
		float moved = (isHorizontal ? delta.x : delta.y) * UIRoot.GetPixelSizeAdjustment(gameObject) / length;
		value = mValue + (isInverted ? -moved : moved);
	}
}
