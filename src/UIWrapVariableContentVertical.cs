using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical wrap content for items of different heights. The list's items are kept as sizes and
/// top positions (ItemParamList); a small pool of children is laid over the items around the view
/// and each child is handed to onInitializeItem with realIndex = -(item index), so item 0, the
/// first, is at the top.
/// </summary>
public class UIWrapVariableContentVertical : UIWrapContent
{
	public class ItemParam
	{
		/// <summary>Height of the item.</summary>
		public int Size;

		/// <summary>Y of the item's top edge, in the wrap content's own space.</summary>
		public float Position;
	}

	private const float BOTTOM_EASING_STRENGTH = 8f;

	private List<ItemParam> _itemParamList = new List<ItemParam>();

	private int _objectNum = 0;

	/// <summary>The item each child shows; -1 before it shows one.</summary>
	private Dictionary<Transform, int> _childItemIndex = new Dictionary<Transform, int>();

	/// <summary>Set when the items changed, so every child is filled again on the next wrap.</summary>
	private bool _isRefreshAll = true;

	public List<ItemParam> ItemParamList
	{
		get { return _itemParamList; }
	}

	/// <summary>Empties the list and sets the pool size, the index range to use while empty, and the callback.</summary>
	public void Init(int objectNum, int minIndex, int maxIndex, OnInitializeItem onInitializeItem)
	{
		_objectNum = objectNum;
		this.minIndex = minIndex;
		this.maxIndex = maxIndex;
		this.onInitializeItem = onInitializeItem;
		_itemParamList.Clear();
		_childItemIndex.Clear();
		_isRefreshAll = true;
	}

	/// <summary>
	/// Adds items of the given heights after the last one (isAddBottom) or before the first one.
	/// Items added before keep the others where they are, so the view does not jump.
	/// </summary>
	public void AddItemList(List<int> sizeList, bool isAddBottom)
	{
		if (sizeList == null || sizeList.Count == 0)
		{
			return;
		}
		if (isAddBottom)
		{
			foreach (int size in sizeList)
			{
				float position = GetContentBottom();
				_itemParamList.Add(new ItemParam { Size = size, Position = position });
			}
		}
		else
		{
			for (int i = sizeList.Count - 1; i >= 0; i--)
			{
				float position = GetContentTop() + sizeList[i];
				_itemParamList.Insert(0, new ItemParam { Size = sizeList[i], Position = position });
			}
			// The children keep their places, but the items they show have moved along the list.
			List<Transform> keys = new List<Transform>(_childItemIndex.Keys);
			foreach (Transform key in keys)
			{
				if (_childItemIndex[key] >= 0)
				{
					_childItemIndex[key] += sizeList.Count;
				}
			}
		}
		UpdateIndexRange();
		_isRefreshAll = true;
	}

	/// <summary>Changes the height of the item; the items below it move with its bottom edge.</summary>
	public void UpdateItemSize(int index, int size)
	{
		if (index < 0 || index >= _itemParamList.Count)
		{
			return;
		}
		int delta = size - _itemParamList[index].Size;
		_itemParamList[index].Size = size;
		for (int i = index + 1; i < _itemParamList.Count; i++)
		{
			_itemParamList[i].Position -= delta;
		}
		_isRefreshAll = true;
		if (mPanel != null)
		{
			WrapContent();
		}
	}

	/// <summary>Whether the items are taller than the view, so that it can scroll.</summary>
	public bool IsScrollEnableSize()
	{
		if (!CacheView())
		{
			return false;
		}
		return GetContentTop() - GetContentBottom() > GetViewTop() - GetViewBottom();
	}

	/// <summary>Whether the view shows the bottom of the last item (always so when it cannot scroll).</summary>
	public bool IsBottom()
	{
		if (!IsScrollEnableSize())
		{
			return true;
		}
		return GetViewBottom() - GetContentBottom() <= 1f;
	}

	/// <summary>How much of the items lies above the view.</summary>
	public float TopOverflowItemSize()
	{
		if (!CacheView())
		{
			return 0f;
		}
		return Mathf.Max(0f, GetContentTop() - GetViewTop());
	}

	/// <summary>How far the bottom of the last item lies below the bottom of the view.</summary>
	public float GetDistanceBetweenBottomItemAndScrollBottomPos()
	{
		if (!CacheView())
		{
			return 0f;
		}
		return GetViewBottom() - GetContentBottom();
	}

	/// <summary>Moves the scroll view to the local height; its clipping moves the other way, so the view stays and the items move.</summary>
	public void MoveScrollPanel(float positionY)
	{
		if (!CacheView())
		{
			return;
		}
		Transform panelTrans = mPanel.transform;
		Vector3 pos = panelTrans.localPosition;
		float delta = positionY - pos.y;
		if (Mathf.Approximately(delta, 0f))
		{
			return;
		}
		pos.y = positionY;
		panelTrans.localPosition = pos;
		Vector2 offset = mPanel.clipOffset;
		offset.y -= delta;
		mPanel.clipOffset = offset;
		WrapContent();
	}

	/// <summary>Scrolls so that the item's top is at the top of the view, as far as the items reach.</summary>
	public void ResetScrollPositionByIndex(int index)
	{
		if (!CacheView() || _itemParamList.Count == 0)
		{
			return;
		}
		index = Mathf.Clamp(index, 0, _itemParamList.Count - 1);
		float viewTop = GetViewTop();
		float move = viewTop - _itemParamList[index].Position;
		move = ClampMove(move);
		mScroll.DisableSpring();
		mScroll.MoveRelative(new Vector3(0f, move, 0f));
		_isRefreshAll = true;
		WrapContent();
	}

	/// <summary>Eases the view down to the bottom of the last item.</summary>
	public void ResetScrollPositionBottomEasing()
	{
		if (!CacheView() || _itemParamList.Count == 0)
		{
			return;
		}
		float move = ClampMove(GetViewBottom() - GetContentBottom());
		Vector3 target = mPanel.transform.localPosition + new Vector3(0f, move, 0f);
		SpringPanel.Begin(mPanel.gameObject, target, BOTTOM_EASING_STRENGTH);
	}

	/// <summary>Keeps a move of the items (upwards positive) from taking the view past either end of them.</summary>
	private float ClampMove(float move)
	{
		float viewTop = GetViewTop();
		float viewBottom = GetViewBottom();
		float contentTop = GetContentTop();
		float contentBottom = GetContentBottom();
		if (contentTop - contentBottom <= viewTop - viewBottom)
		{
			// Items that fit stay at the top.
			return viewTop - contentTop;
		}
		return Mathf.Clamp(move, viewTop - contentTop, viewBottom - contentBottom);
	}

	private bool CacheView()
	{
		if (mPanel == null || mScroll == null)
		{
			return CacheScrollView();
		}
		return true;
	}

	private float GetContentTop()
	{
		return _itemParamList.Count > 0 ? _itemParamList[0].Position : 0f;
	}

	private float GetContentBottom()
	{
		if (_itemParamList.Count == 0)
		{
			return 0f;
		}
		ItemParam last = _itemParamList[_itemParamList.Count - 1];
		return last.Position - last.Size;
	}

	/// <summary>The view's top edge in the wrap content's space.</summary>
	private float GetViewTop()
	{
		return mTrans.InverseTransformPoint(mPanel.worldCorners[1]).y;
	}

	private float GetViewBottom()
	{
		return mTrans.InverseTransformPoint(mPanel.worldCorners[0]).y;
	}

	private void UpdateIndexRange()
	{
		minIndex = -(_itemParamList.Count - 1);
		maxIndex = 0;
	}

	private int GetPoolSize()
	{
		return _objectNum > 0 ? Mathf.Min(_objectNum, mChildren.Count) : mChildren.Count;
	}

	/// <summary>The first item whose bottom is below the view's top.</summary>
	private int GetFirstVisibleIndex()
	{
		float viewTop = GetViewTop();
		for (int i = 0; i < _itemParamList.Count; i++)
		{
			ItemParam param = _itemParamList[i];
			if (param.Position - param.Size < viewTop)
			{
				return i;
			}
		}
		return Mathf.Max(0, _itemParamList.Count - 1);
	}

	/// <summary>The last item whose top is above the view's bottom.</summary>
	private int GetLastVisibleIndex()
	{
		float viewBottom = GetViewBottom();
		for (int i = _itemParamList.Count - 1; i >= 0; i--)
		{
			if (_itemParamList[i].Position > viewBottom)
			{
				return i;
			}
		}
		return 0;
	}

	protected override void ResetChildPositions()
	{
		_childItemIndex.Clear();
		_isRefreshAll = true;
		WrapContent();
	}

	/// <summary>
	/// Lays the pool over the items from one above the first one in view (from the first one when
	/// the pool would not reach the last one in view otherwise): item i goes to child
	/// i % pool size. A child whose item changed, or every child after the items changed, is
	/// filled again. True when no child was filled again.
	/// </summary>
	public override bool WrapContent()
	{
		if (!CacheView())
		{
			return true;
		}
		int poolSize = GetPoolSize();
		if (poolSize == 0)
		{
			return true;
		}
		int count = _itemParamList.Count;
		int first = GetFirstVisibleIndex();
		int start = Mathf.Max(0, first - 1);
		// The item above the view is kept only while the pool still reaches the view's last item.
		if (GetLastVisibleIndex() - start + 1 > poolSize)
		{
			start = first;
		}
		start = Mathf.Clamp(start, 0, Mathf.Max(0, count - poolSize));
		bool moved = false;
		for (int item = start; item < start + poolSize; item++)
		{
			Transform child = mChildren[item % poolSize];
			int current;
			if (!_childItemIndex.TryGetValue(child, out current))
			{
				current = -1;
			}
			float y = item < count ? _itemParamList[item].Position : GetContentBottom();
			child.localPosition = new Vector3(child.localPosition.x, y, child.localPosition.z);
			if (current != item || _isRefreshAll)
			{
				_childItemIndex[child] = item;
				UpdateItem(child, item % poolSize);
				moved = true;
			}
		}
		_isRefreshAll = false;
		mScroll.InvalidateBounds();
		return !moved;
	}

	protected override void UpdateItem(Transform item, int index)
	{
		int itemIndex;
		if (onInitializeItem != null && _childItemIndex.TryGetValue(item, out itemIndex))
		{
			onInitializeItem(item.gameObject, index, -itemIndex);
		}
	}
}
