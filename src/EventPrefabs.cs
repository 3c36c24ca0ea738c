using UnityEngine;
using Zenvalor;

/// <summary>
/// The views of my page's newer guide built in code in their plainest working form: the banner
/// list's banner, the guide its banner opens with its rows, and the mission guide's two dialog
/// contents (a list of steps; a picture and description over a list of steps).
/// </summary>
public static class EventPrefabs
{
	/// <summary>
	/// The banner list's parts: each banner a picture taking taps, copied into the list, and the
	/// newer guide the guide's banner opens.
	/// </summary>
	public static void AddBannerListParts(NtBannerList list)
	{
		GameObject banner = PrefabBuilder.Get<GameObject>(list, "_bannerImagePrefab");
		UITexture image = banner.AddComponent<UITexture>();
		image.width = 600;
		image.height = 200;
		banner.AddComponent<BoxCollider>();
		banner.SetActive(false);
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(list, "ntNewerGuidePrefab"));
		PrefabBuilder.Set(list, "ntNewerGuidePrefab", BuildNewerGuide());
	}

	/// <summary>
	/// The newer guide: its picture and notice, the quest, career and resources buttons, and its
	/// scroll view whose grid takes a copy of the row for each mission.
	/// </summary>
	public static GameObject BuildNewerGuide()
	{
		GameObject root = new GameObject("NtNewerGuide");
		root.AddComponent<UIPanel>();
		NtNewerGuide guide = root.AddComponent<NtNewerGuide>();
		GameObject scroll = PrefabBuilder.Child(root, "ScrollView");
		scroll.AddComponent<UIPanel>();
		PrefabBuilder.Set(guide, "scrollView", scroll.AddComponent<UIScrollView>());
		PrefabBuilder.Set(guide, "itemParent", PrefabBuilder.Child<UIGrid>(scroll, "Grid"));
		GameObject item = PrefabBuilder.Child(root, "Item");
		NtNewerGuideItem row = item.AddComponent<NtNewerGuideItem>();
		PrefabBuilder.Fill(row);
		PrefabBuilder.Get<UILabel>(row, "completeText").gameObject.SetActive(false);
		PrefabBuilder.Get<UISprite>(row, "starIcon").gameObject.SetActive(false);
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(row, "m_taskGuideObj1"));
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(row, "m_taskGuideObj2"));
		PrefabBuilder.Set(row, "m_taskGuideObj1", BuildTaskGuide<DialogTaskGuide1, DialogTaskItem1>());
		PrefabBuilder.Set(row, "m_taskGuideObj2", BuildTaskGuide<DialogTaskGuide2, DialogTaskItem2>());
		item.SetActive(false);
		PrefabBuilder.Set(guide, "item", item);
		PrefabBuilder.Fill(guide);
		return root;
	}

	/// <summary>
	/// A mission guide's dialog content: its steps in a scroll view whose wrapped rows are copies
	/// of the step (its name and the button that jumps), the scroll bar sized by the rows, the
	/// label shown while there are no steps, the tips, and (the picture guide) its picture and
	/// description.
	/// </summary>
	private static GameObject BuildTaskGuide<TGuide, TItem>() where TGuide : Component where TItem : Component
	{
		GameObject root = new GameObject(typeof(TGuide).Name);
		root.AddComponent<UIPanel>();
		TGuide guide = root.AddComponent<TGuide>();
		PrefabBuilder.WrappedScroll(guide, root);
		GameObject item = PrefabBuilder.Child(root, "Item");
		PrefabBuilder.Fill(item.AddComponent<TItem>());
		item.SetActive(false);
		PrefabBuilder.Set(guide, "Item", item);
		PrefabBuilder.Fill(guide);
		return root;
	}
}
