// Stand-in for NGUI's UIWrapContent: a few children stand for a long list in a scroll view. As the
// view moves, a child that leaves one end is moved to the other and onInitializeItem is called to
// fill it for the list index it now shows.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	/// <summary>go is the child, wrapIndex its place among the children, realIndex the list index it shows (negative going down a vertical list).</summary>
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public bool cullContent = true;
	public int minIndex = 0;
	public int maxIndex = 0;
	public bool hideInactive = false;
	public OnInitializeItem onInitializeItem;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected UIScrollView mScroll;
	protected bool mHorizontal = false;
	protected bool mFirstTime = true;
	protected List<Transform> mChildren = new List<Transform>();

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mScroll != null)
		{
			mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		}
		mFirstTime = false;
	}

	protected virtual void OnMove(UIPanel panel)
	{
		WrapContent();
	}

	/// <summary>Takes the children in their order along the scroll direction and lines them up from the start.</summary>
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView())
		{
			return;
		}
		mChildren.Clear();
		for (int i = 0; i < mTrans.childCount; ++i)
		{
			Transform t = mTrans.GetChild(i);
			if (hideInactive && !t.gameObject.activeInHierarchy)
			{
				continue;
			}
			mChildren.Add(t);
		}
		if (mHorizontal)
		{
			UIGrid.SortStable(mChildren, UIGrid.SortHorizontal);
		}
		else
		{
			UIGrid.SortStable(mChildren, UIGrid.SortVertical);
		}
		ResetChildPositions();
	}

	protected bool CacheScrollView()
	{
		mTrans = transform;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
		if (mScroll == null)
		{
			return false;
		}
		if (mScroll.movement == UIScrollView.Movement.Horizontal)
		{
			mHorizontal = true;
		}
		else if (mScroll.movement == UIScrollView.Movement.Vertical)
		{
			mHorizontal = false;
		}
		else
		{
			return false;
		}
		return true;
	}

	protected virtual void ResetChildPositions()
	{
		for (int i = 0, imax = mChildren.Count; i < imax; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	/// <summary>
	/// Moves the children that went past either end of the view to the other end (within minIndex
	/// and maxIndex, when they differ) and refills them. True when no child had to move.
	/// </summary>
	public virtual bool WrapContent()
	{
		if (mPanel == null && !CacheScrollView())
		{
			return true;
		}
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		for (int i = 0; i < 4; ++i)
		{
			corners[i] = mTrans.InverseTransformPoint(corners[i]);
		}
		Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
		bool allWithinRange = true;
		bool moved = false;
		float ext2 = extents * 2f;

		for (int i = 0, imax = mChildren.Count; i < imax; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = (mHorizontal ? pos.x - center.x : pos.y - center.y);
			float shift = 0f;
			if (distance < -extents)
			{
				shift = ext2;
			}
			else if (distance > extents)
			{
				shift = -ext2;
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
				distance += shift;
				int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
				if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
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

			if (cullContent)
			{
				// Only children within an item of the view stay active.
				float min = (mHorizontal ? corners[0].x : corners[0].y) - itemSize;
				float max = (mHorizontal ? corners[2].x : corners[2].y) + itemSize;
				Vector3 at = t.localPosition;
				float p = mHorizontal ? at.x : at.y;
				if (!UICamera.IsPressed(t.gameObject))
				{
					bool show = p > min && p < max;
					if (t.gameObject.activeSelf != show)
					{
						t.gameObject.SetActive(show);
					}
				}
			}
		}
		mScroll.restrictWithinPanel = !allWithinRange;
		mScroll.InvalidateBounds();
		return !moved;
	}

	/// <summary>Calls onInitializeItem for the child with the list index its position stands for.</summary>
	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem != null)
		{
			int realIndex = mScroll.movement == UIScrollView.Movement.Vertical
				? Mathf.RoundToInt(item.localPosition.y / itemSize)
				: Mathf.RoundToInt(item.localPosition.x / itemSize);
			onInitializeItem(item.gameObject, index, realIndex);
		}
	}
}
