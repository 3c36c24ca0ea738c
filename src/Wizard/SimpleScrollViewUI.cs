using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A scroll view listing any number of entries with a fixed pool of plates: the plates are
	/// copies of one original under a wrap content, recycled as the view scrolls, and each is
	/// filled through the callback with the index of the entry it now shows. Plates with no entry
	/// are hidden.
	/// </summary>
	public class SimpleScrollViewUI : MonoBehaviour
	{
		[SerializeField]
		private UIScrollView _scrollView = null;

		[SerializeField]
		private UIWrapContent _wrapContent = null;

		[SerializeField]
		private GameObject _plateOriginal = null;

		[SerializeField]
		private int _scrollObjectNum = 10;

		[SerializeField]
		private UIScrollBar _scrollBar = null;

		[SerializeField]
		private WrapContentsScrollBarSize _scrollBarSize = null;

		private List<GameObject> _plateList = new List<GameObject>();

		private int _itemCount = 0;

		private Action<int, GameObject> _onInitializePlate;

		private bool _isWrapPositionSaved = false;

		private Vector3 _wrapDefaultPosition;

		/// <summary>How many plates there are; entries past this many are shown by reusing them.</summary>
		public int ScrollObjectNum
		{
			get { return _scrollObjectNum; }
		}

		/// <summary>The plates now showing an entry.</summary>
		public List<GameObject> ActivePlateList
		{
			get { return _plateList.FindAll(p => p != null && p.activeSelf); }
		}

		private bool IsHorizontal
		{
			get { return _scrollView != null && _scrollView.movement == UIScrollView.Movement.Horizontal; }
		}

		public void SetVisiable(bool isVisible)
		{
			if (_scrollView != null)
			{
				_scrollView.gameObject.SetActive(isVisible);
			}
			if (_scrollBar != null)
			{
				_scrollBar.gameObject.SetActive(isVisible);
			}
		}

		/// <summary>Shows itemCount entries from the first one, filling each plate through onInitializePlate(entry index, plate).</summary>
		public void CreateScrollView(int itemCount, Action<int, GameObject> onInitializePlate)
		{
			_itemCount = Mathf.Max(0, itemCount);
			_onInitializePlate = onInitializePlate;
			CreatePlates();

			if (!_isWrapPositionSaved)
			{
				_wrapDefaultPosition = _wrapContent.transform.localPosition;
				_isWrapPositionSaved = true;
			}
			_wrapContent.transform.localPosition = _wrapDefaultPosition;

			// Vertical lists count down from 0, horizontal ones up.
			if (IsHorizontal)
			{
				_wrapContent.minIndex = 0;
				_wrapContent.maxIndex = _itemCount - 1;
			}
			else
			{
				_wrapContent.minIndex = -(_itemCount - 1);
				_wrapContent.maxIndex = 0;
			}
			// The plates are shown or hidden here by whether they have an entry.
			_wrapContent.cullContent = false;
			_wrapContent.onInitializeItem = OnInitializeItem;

			foreach (GameObject plate in _plateList)
			{
				plate.SetActive(true);
			}
			if (_scrollView != null)
			{
				_scrollView.DisableSpring();
				_scrollView.currentMomentum = Vector3.zero;
				_scrollView.ResetPosition();
			}
			_wrapContent.SortBasedOnScrollMovement();
			_wrapContent.WrapContent();
			if (_scrollBarSize != null)
			{
				_scrollBarSize.ContentUpdate();
			}
			if (_scrollView != null)
			{
				_scrollView.ResetPosition();
				_scrollView.UpdateScrollbars();
			}
		}

		/// <summary>Whether every entry fits in the view, so that nothing needs scrolling.</summary>
		public bool IsAllPlateWithinPanel()
		{
			UIPanel panel = _scrollView != null ? _scrollView.panel : null;
			if (panel == null)
			{
				return true;
			}
			Vector2 viewSize = panel.GetViewSize();
			float viewLength = IsHorizontal ? viewSize.x : viewSize.y;
			return _itemCount * _wrapContent.itemSize <= viewLength;
		}

		/// <summary>Moves the plates so that the entries sit in the middle of the view.</summary>
		public void CenteringPlate()
		{
			UIPanel panel = _scrollView != null ? _scrollView.panel : null;
			if (panel == null || _itemCount == 0)
			{
				return;
			}
			Transform wrapTrans = _wrapContent.transform;
			Vector3[] corners = panel.worldCorners;
			Vector3 viewCenter = wrapTrans.InverseTransformPoint(Vector3.Lerp(corners[0], corners[2], 0.5f));
			float itemsCenter = (_itemCount - 1) * _wrapContent.itemSize * 0.5f;
			Vector3 pos = wrapTrans.localPosition;
			if (IsHorizontal)
			{
				pos.x += viewCenter.x - itemsCenter;
			}
			else
			{
				pos.y += viewCenter.y + itemsCenter;
			}
			wrapTrans.localPosition = pos;
			if (_scrollView != null)
			{
				_scrollView.InvalidateBounds();
			}
		}

		private void CreatePlates()
		{
			if (_plateList.Count > 0 || _plateOriginal == null)
			{
				return;
			}
			for (int i = 0; i < _scrollObjectNum; i++)
			{
				GameObject plate = NGUITools.AddChild(_wrapContent.gameObject, _plateOriginal);
				plate.name = _plateOriginal.name + i.ToString("00");
				_plateList.Add(plate);
			}
			_plateOriginal.SetActive(false);
		}

		private void OnInitializeItem(GameObject plate, int wrapIndex, int realIndex)
		{
			int index = IsHorizontal ? realIndex : -realIndex;
			if (index < 0 || index >= _itemCount)
			{
				plate.SetActive(false);
				return;
			}
			plate.SetActive(true);
			if (_onInitializePlate != null)
			{
				_onInitializePlate(index, plate);
			}
		}
	}
}
