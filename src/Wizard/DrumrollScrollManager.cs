using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A row of items scrolled one at a time, the selected one in the middle; the previous and
	/// next buttons (and a tap on an item) select, wrapping round at either end.
	/// </summary>
	public class DrumrollScrollManager : MonoBehaviour
	{
		[SerializeField]
		private Transform _itemRoot = null;
		[SerializeField]
		private UIButton _prevButton = null;
		[SerializeField]
		private UIButton _nextButton = null;
		[SerializeField]
		private float _itemInterval = 240f;

		public List<GameObject> ItemList { get; private set; } = new List<GameObject>();
		public int SelectIndex { get; private set; }

		private Action<int> _onSelect;

		private void Awake()
		{
			if (_prevButton != null)
			{
				EventDelegate.Set(_prevButton.onClick, () => Select(SelectIndex - 1));
			}
			if (_nextButton != null)
			{
				EventDelegate.Set(_nextButton.onClick, () => Select(SelectIndex + 1));
			}
		}

		/// <summary>
		/// Lays the items out with the one at selectIndex in the middle (the first when out of
		/// range), then onFinish; onSelect is told every later selection.
		/// </summary>
		public IEnumerator CreateDrumrollScroll_Coroutine(List<GameObject> items, int selectIndex, Action<int> onSelect, Action onFinish)
		{
			ItemList = items ?? new List<GameObject>();
			_onSelect = onSelect;
			for (int i = 0; i < ItemList.Count; i++)
			{
				int index = i;
				GameObject item = ItemList[i];
				item.transform.parent = _itemRoot != null ? _itemRoot : transform;
				item.transform.localScale = Vector3.one;
				UIEventListener.Get(item).onClick = go => Select(index);
			}
			SelectIndex = selectIndex >= 0 && selectIndex < ItemList.Count ? selectIndex : 0;
			Layout();
			SetEnablePreNextBtn(ItemList.Count > 1);
			yield return null;
			onFinish.Call();
		}

		/// <summary>Selects the item at index, wrapping round; tells onSelect when it changed.</summary>
		public void Select(int index)
		{
			if (ItemList.Count == 0)
			{
				return;
			}
			index = (index % ItemList.Count + ItemList.Count) % ItemList.Count;
			if (index == SelectIndex)
			{
				return;
			}
			SelectIndex = index;
			Layout();
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			_onSelect.Call(index);
		}

		private void Layout()
		{
			for (int i = 0; i < ItemList.Count; i++)
			{
				ItemList[i].transform.localPosition = new Vector3((i - SelectIndex) * _itemInterval, 0f, 0f);
			}
		}

		public void SetEnablePreNextBtn(bool isEnable)
		{
			if (_prevButton != null)
			{
				_prevButton.gameObject.SetActive(isEnable);
			}
			if (_nextButton != null)
			{
				_nextButton.gameObject.SetActive(isEnable);
			}
		}
	}
}
