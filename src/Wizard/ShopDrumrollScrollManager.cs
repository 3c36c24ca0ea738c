using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The shop's drumroll of series (or packs): one item a series image, marked new or
	/// prerelease, scrolled by the drumroll under it.
	/// </summary>
	public class ShopDrumrollScrollManager : MonoBehaviour
	{
		/// <summary>One series' image and its marks.</summary>
		public class DrumrollItem
		{
			public Texture Texture { get; private set; }
			public bool IsNew { get; private set; }
			public bool IsPrerelease { get; private set; }

			public DrumrollItem(Texture texture, bool isNew = false, bool isPrerelease = false)
			{
				Texture = texture;
				IsNew = isNew;
				IsPrerelease = isPrerelease;
			}
		}

		public DrumrollScrollManager _drumrollScrollManagaer;
		[SerializeField]
		private ShopDrumrollScrollItem _itemOriginal = null;

		public List<GameObject> ItemList
		{
			get { return _drumrollScrollManagaer.ItemList; }
		}

		/// <summary>Makes an item of each series and hands them to the drumroll.</summary>
		public IEnumerator CreateDrumrollScroll_Coroutine(List<DrumrollItem> items, int selectIndex, Action<int> onSelect, Action onFinish)
		{
			foreach (GameObject old in ItemList)
			{
				if (old != null)
				{
					Destroy(old);
				}
			}
			List<GameObject> objects = new List<GameObject>();
			foreach (DrumrollItem item in items)
			{
				ShopDrumrollScrollItem scrollItem = Instantiate(_itemOriginal);
				scrollItem.gameObject.SetActive(true);
				scrollItem.SetItem(item);
				objects.Add(scrollItem.gameObject);
			}
			yield return _drumrollScrollManagaer.CreateDrumrollScroll_Coroutine(objects, selectIndex, onSelect, onFinish);
		}
	}
}
