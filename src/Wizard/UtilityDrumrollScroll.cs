using System;
using Cute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A drum roll picker: one row for each text, in a grid; tapping a row picks it.
	/// </summary>
	public class UtilityDrumrollScroll : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private UILabel _itemPrefab;

		private readonly List<UILabel> _items = new List<UILabel>();
		private Action<int> _selectCallback;

		public int CurrentIndex { get; private set; }

		/// <summary>
		/// Builds the rows, picks defaultIndex, and after a frame runs createCallback;
		/// selectCallback runs with each pick after that.
		/// </summary>
		public IEnumerator CreateDrumrollScroll_Coroutine(List<string> textList, int defaultIndex, Action<int> selectCallback, Action createCallback)
		{
			foreach (UILabel item in _items)
			{
				Destroy(item.gameObject);
			}
			_items.Clear();
			_selectCallback = selectCallback;
			_itemPrefab.gameObject.SetActive(false);
			for (int i = 0; i < textList.Count; i++)
			{
				UILabel item = NGUITools.AddChild(_grid.gameObject, _itemPrefab.gameObject).GetComponent<UILabel>();
				item.gameObject.SetActive(true);
				item.text = textList[i];
				int index = i;
				UIEventListener.Get(item.gameObject).onClick = _ => Select(index);
				_items.Add(item);
			}
			_grid.Reposition();
			CurrentIndex = Mathf.Clamp(defaultIndex, 0, Mathf.Max(0, textList.Count - 1));
			yield return null;
			createCallback.Call();
		}

		private void Select(int index)
		{
			CurrentIndex = index;
			_selectCallback.Call(index);
		}

		/// <summary>
		/// The plainest prefab: a grid and the row to copy.
		/// </summary>
		public static UtilityDrumrollScroll BuildPrefab(GameObject parent)
		{
			UtilityDrumrollScroll scroll = PrefabBuilder.Child<UtilityDrumrollScroll>(parent, "Drumroll");
			UIGrid grid = PrefabBuilder.Child<UIGrid>(scroll.gameObject, "Grid");
			UILabel item = PrefabBuilder.Label(scroll.gameObject, "Item");
			item.gameObject.AddComponent<BoxCollider>();
			item.gameObject.SetActive(false);
			PrefabBuilder.Set(scroll, "_grid", grid);
			PrefabBuilder.Set(scroll, "_itemPrefab", item);
			return scroll;
		}
	}
}
