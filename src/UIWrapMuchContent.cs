/*
 * Extends NGUI's UIWrapContent so that its wrapping loop never recycles a child onto an index
 * outside minIndex..maxIndex. Any child sitting on such an index is hidden. GetRealIndex turns a
 * child's local position into its index. WrapContent moves children across the pool's span as the
 * base class does, but only when the target index is valid. The UpdateItem override stops
 * out-of-range children from being filled.
 */
using UnityEngine;

/// <summary>
/// UIWrapContent for a pool of children that may be larger than the list: a child whose index
/// falls outside minIndex..maxIndex is hidden and never handed to onInitializeItem, also when
/// minIndex equals maxIndex (a list of one) or maxIndex is below minIndex (an empty list).
/// </summary>
public class UIWrapMuchContent : UIWrapContent
{
	private bool IsInRange(int realIndex)
	{
		return minIndex <= realIndex && realIndex <= maxIndex;
	}

	private int GetRealIndex(Vector3 localPosition)
	{
		// Divides the scroll-axis coordinate by itemSize and rounds; for example, with an itemSize
		// of 100, y = -300 gives index -3.
		return Mathf.RoundToInt((mHorizontal ? localPosition.x : localPosition.y) / itemSize);
	}

	protected override void UpdateItem(Transform item, int index)
	{
		if (!IsInRange(GetRealIndex(item.localPosition)))
		{
			item.gameObject.SetActive(false);
			return;
		}
		base.UpdateItem(item, index);
	}

	public override bool WrapContent()
	{
		if (mPanel == null && !CacheScrollView())
		{
			return true;
		}
		// Half the span the whole pool covers; for example, 6 children of size 100 give 300, so a
		// child more than 300 from the view center is moved by 600 to the other side.
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		for (int i = 0; i < 4; i++)
		{
			corners[i] = mTrans.InverseTransformPoint(corners[i]);
		}
		Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
		// The visible range padded by one item on each side, used only for culling.
		float viewMin = (mHorizontal ? corners[0].x : corners[0].y) - itemSize;
		float viewMax = (mHorizontal ? corners[2].x : corners[2].y) + itemSize;
		bool allWithinRange = true;
		bool moved = false;

		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
			float shift = 0f;
			if (distance < -extents)
			{
				shift = extents * 2f;
			}
			else if (distance > extents)
			{
				shift = -extents * 2f;
			}
			if (shift != 0f)
			{
				if (mHorizontal)
				{
					pos.x += shift;
				}
				else
				{
					pos.y += shift;
				}
				// A move that would land on an invalid index is refused; the child stays put, and
				// restrictWithinPanel is turned on so scrolling stops at the end of the list.
				if (IsInRange(GetRealIndex(pos)))
				{
					t.localPosition = pos;
					UpdateItem(t, i);
					moved = true;
				}
				else
				{
					allWithinRange = false;
				}
			}
			else if (mFirstTime)
			{
				UpdateItem(t, i);
			}

			bool inRange = IsInRange(GetRealIndex(t.localPosition));
			if (!inRange)
			{
				if (t.gameObject.activeSelf)
				{
					t.gameObject.SetActive(false);
				}
			}
			else if (cullContent && !UICamera.IsPressed(t.gameObject))
			{
				float p = mHorizontal ? t.localPosition.x : t.localPosition.y;
				bool show = p > viewMin && p < viewMax;
				if (t.gameObject.activeSelf != show)
				{
					t.gameObject.SetActive(show);
				}
			}
		}
		mScroll.restrictWithinPanel = !allWithinRange;
		mScroll.InvalidateBounds();
		// Returns false whenever any child was moved during this pass.
		return !moved;
	}
}
