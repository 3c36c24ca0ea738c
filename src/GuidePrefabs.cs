using UnityEngine;
using Wizard.UI.Common;

/// <summary>
/// The game guide's deck introduction, in its plainest working form: the class tabs, the class's
/// name, picture and background, the format buttons, and the deck list with the row it copies.
/// </summary>
public static class GuidePrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide("UI/layoutParts/MyPage/DeckIntroduction", BuildDeckIntroduction);
		// the profile's atlas, whose class icons the introduction's tabs show
		// the drum roll (the series' list) drawn by a panel of its own, which the introduction
		// raises above its own
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "DrumrollDialog", () =>
		{
			GameObject drumroll = UIPrefabs.BuildDrumrollDialog();
			drumroll.AddComponent<UIPanel>();
			return drumroll;
		});
		PrefabBuilder.Provide("Ui/TextureAtlas/Profile/" + Wizard.UIAtlasManager.AssetBundleNames.Profile, () => PrefabBuilder.Filled<UIAtlas>("Profile"));
	}

	/// <summary>
	/// The introduction: its content (moved into the dialog) holding the tabs, whose tab it copies
	/// hides itself when the list wakes, the deck grid in its scroll view, and the row of a deck.
	/// </summary>
	private static GameObject BuildDeckIntroduction()
	{
		GameObject root = new GameObject("DeckIntroduction");
		root.SetActive(false);
		DeckIntroduction intro = root.AddComponent<DeckIntroduction>();
		GameObject content = PrefabBuilder.Child(root, "_dialogAttachRoot");
		PrefabBuilder.Set(intro, "_dialogAttachRoot", content);
		PrefabBuilder.Set(intro, "_tabList", BuildTabList(content));
		GameObject scroll = PrefabBuilder.Child(content, "ScrollView");
		scroll.AddComponent<UIPanel>();
		PrefabBuilder.Set(intro, "_scrollView", scroll.AddComponent<UIScrollView>());
		PrefabBuilder.Set(intro, "_deckListGrid", PrefabBuilder.Child<UIGrid>(scroll, "Grid"));
		GameObject item = PrefabBuilder.Filled<DeckIntroductionItem>("DeckIntroductionItem", 2);
		// a prefab of its own the rows are copied from, not a row of the introduction
		PrefabBuilder.Set(intro, "_introductionItemPrefab", item);
		PrefabBuilder.Fill(intro);
		// the format buttons' sprites, switched between their _on and _off names
		PrefabBuilder.Get<UIButton>(intro, "_btnRotation").normalSprite = "btn_rotation_off";
		PrefabBuilder.Get<UIButton>(intro, "_btnUnlimited").normalSprite = "btn_unlimited_off";
		root.SetActive(true);
		return root;
	}

	private static TabList BuildTabList(GameObject parent)
	{
		TabList tabs = PrefabBuilder.Child<TabList>(parent, "TabList");
		PrefabBuilder.Fill(tabs, 2);
		return tabs;
	}
}
