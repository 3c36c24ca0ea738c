// Stand-in for NGUI's UIGrid: lays its children out in fixed-size cells, in rows (or columns) of
// maxPerLine, sorted as asked, when told to or when repositionNow is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;
	protected UIPanel mPanel;
	protected bool mInitDone = false;

	/// <summary>Asks for the children to be laid out on the next frame.</summary>
	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	/// <summary>The children taking part (active ones only, if hideInactive), in layout order.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t && t.gameObject.activeSelf))
			{
				list.Add(t);
			}
		}
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic)
			{
				SortStable(list, SortByName);
			}
			else if (sorting == Sorting.Horizontal)
			{
				SortStable(list, SortHorizontal);
			}
			else if (sorting == Sorting.Vertical)
			{
				SortStable(list, SortVertical);
			}
			else if (onCustomSort != null)
			{
				SortStable(list, onCustomSort);
			}
		}
		return list;
	}

	/// <summary>Sorts keeping the order of equal items, as the layout must not jump between frames.</summary>
	public static void SortStable(List<Transform> list, Comparison<Transform> comparison)
	{
		Transform[] items = list.ToArray();
		int[] order = new int[items.Length];
		for (int i = 0; i < order.Length; ++i)
		{
			order[i] = i;
		}
		Array.Sort(order, (a, b) =>
		{
			int c = comparison(items[a], items[b]);
			return c != 0 ? c : a.CompareTo(b);
		});
		list.Clear();
		foreach (int i in order)
		{
			list.Add(items[i]);
		}
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	/// <summary>Makes the transform a child and lays the children out again.</summary>
	public void AddChild(Transform trans)
	{
		AddChild(trans, true);
	}

	public void AddChild(Transform trans, bool sort)
	{
		if (trans != null)
		{
			trans.parent = transform;
			ResetPosition(GetChildList());
		}
	}

	/// <summary>Lays the children out without the transform; true if it was one of them.</summary>
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (list.Remove(t))
		{
			ResetPosition(list);
			return true;
		}
		return false;
	}

	protected virtual void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	protected virtual void Start()
	{
		if (!mInitDone)
		{
			Init();
		}
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	public static int SortByName(Transform a, Transform b)
	{
		return string.CompareOrdinal(a.name, b.name);
	}

	public static int SortHorizontal(Transform a, Transform b)
	{
		return a.localPosition.x.CompareTo(b.localPosition.x);
	}

	public static int SortVertical(Transform a, Transform b)
	{
		return b.localPosition.y.CompareTo(a.localPosition.y);
	}

	/// <summary>Lays the children out now.</summary>
	public virtual void Reposition()
	{
		if (!mInitDone && NGUITools.GetActive(gameObject))
		{
			Init();
		}
		mReposition = false;
		List<Transform> list = GetChildList();
		ResetPosition(list);
		if (keepWithinPanel)
		{
			ConstrainWithinPanel();
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	/// <summary>Moves the grid so that its cells lie within the panel's clipping.</summary>
	public void ConstrainWithinPanel()
	{
		if (mPanel != null)
		{
			Transform t = transform;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, t);
			Vector3 offset = mPanel.CalculateConstrainOffset(b.min, b.max);
			if (offset.sqrMagnitude > 0.0001f)
			{
				t.localPosition += t.parent != null ? t.parent.InverseTransformVector(mPanel.cachedTransform.TransformVector(offset)) : offset;
			}
			UIScrollView sv = mPanel.GetComponent<UIScrollView>();
			if (sv != null)
			{
				sv.UpdateScrollbars(true);
			}
		}
	}

	/// <summary>Puts each child in its cell: along the line, a new line every maxPerLine, then shifts all by the pivot.</summary>
	protected virtual void ResetPosition(List<Transform> list)
	{
		mReposition = false;
		int x = 0;
		int y = 0;
		int maxX = 0;
		int maxY = 0;
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0)
				{
					pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				}
				if (cellHeight > 0)
				{
					pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
				}
			}
			else
			{
				pos = arrangement == Arrangement.Horizontal
					? new Vector3(cellWidth * x, -cellHeight * y, depth)
					: new Vector3(cellWidth * y, -cellHeight * x, depth);
			}
			t.localPosition = pos;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx;
			float fy;
			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}
			foreach (Transform t in list)
			{
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}
	}
}
