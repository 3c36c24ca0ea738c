using UnityEngine;
using Wizard;
using Wizard.CardDestruct;

/// <summary>
/// The prefabs of the screens my page opens for the player's own things (the card destruct, the
/// leader skins, my page's background change), built in code in their plainest working form.
/// </summary>
public static class MyScreensPrefabs
{
	/// <summary>The classes, each with its own skins.</summary>
	private const int CLASS_NUM = 8;

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.CardDestruct, BuildCardDestruct);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.BGModify, BuildBgModify);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.ClassSkinPurchasePage, BuildClassSkinPurchasePage);
	}

	/// <summary>The shop's leader skin page: a button for each class, and the skin list it copies for the class chosen.</summary>
	public static GameObject BuildClassSkinPurchasePage()
	{
		GameObject view = ShopPrefabs.Build(typeof(ClassSkinPurchasePage), UIManager.ViewScene.ClassSkinPurchasePage.ToString(), 0);
		ClassSkinPurchasePage page = view.GetComponent<ClassSkinPurchasePage>();
		Replace(page, "_skinSelectOriginal", ShopPrefabs.BuildSkinSelectList(view).gameObject);
		UIButton[] classes = new UIButton[CLASS_NUM];
		for (int i = 0; i < classes.Length; i++)
		{
			classes[i] = PrefabBuilder.Button(view, "Class" + (i + 1));
		}
		PrefabBuilder.Set(page, "_classButtons", classes);
		return view;
	}

	/// <summary>
	/// The card destruct: its page's cards made from the card list's card, its destruct button
	/// opening the confirmation, whose list pages the cards picked.
	/// </summary>
	public static GameObject BuildCardDestruct()
	{
		GameObject view = ShopPrefabs.Build(typeof(CardDestructUI), UIManager.ViewScene.CardDestruct.ToString(), 0);
		CardDestructUI ui = view.GetComponent<CardDestructUI>();
		Replace(ui, "m_cardInfoOriginal", CardListTemplate.BuildPrefab());
		PrefabBuilder.Get<GameObject>(ui, "m_cardInfoOriginal").SetActive(false);
		EventDelegate.Add(PrefabBuilder.Get<UIButton>(ui, "_destructButton").onClick, ui.OnBtnPushDestruct);
		DestructCardConfirmView confirm = PrefabBuilder.Get<DestructCardConfirmView>(ui, "_prefabDestructCardConfirm");
		Replace(confirm, "_cardListView", CardSelectListConfirmPagerView.BuildPrefab());
		return view;
	}

	/// <summary>The card list's choice of the destruct's mode: a button for each mode.</summary>
	public static void FillSelectDestructMode(SelectDestructModeView view)
	{
		EventDelegate.Add(PrefabBuilder.Get<UIButton>(view, "_btnAutoDestructMode").onClick, view.OnBtnClickAutoDestructMode);
		EventDelegate.Add(PrefabBuilder.Button(view.gameObject, "_btnCardSelectMode").onClick, view.OnBtnClickCardSelectMode);
	}

	/// <summary>
	/// My page's background change: the slot its grid copies for each of the player's options
	/// (its buttons take taps), and the background and music choices, each an item a player taps
	/// (the one the choice copies for its page).
	/// </summary>
	public static GameObject BuildBgModify()
	{
		GameObject view = ShopPrefabs.Build(typeof(BgModifyUI), UIManager.ViewScene.BGModify.ToString(), 0);
		BgModifyUI ui = view.GetComponent<BgModifyUI>();
		GameObject slot = PrefabBuilder.Filled<NtBgChangeItem>("NtBgChangeItem");
		NtBgChangeItem item = slot.GetComponent<NtBgChangeItem>();
		foreach (GameObject button in new[] { item.addButton, item.changeBgBtn, item.releaseBgBtn, item.changeBgmBtn })
		{
			button.AddComponent<BoxCollider>();
		}
		item.changeBgBtn.transform.parent = item.root.transform;
		item.releaseBgBtn.transform.parent = item.root.transform;
		item.changeBgmBtn.transform.parent = item.root.transform;
		slot.SetActive(false);
		Replace(ui, "ntBgChangeItem", slot);
		foreach (string name in new[] { "bgSelection", "bgmSelection" })
		{
			FilteringImageSelection selection = PrefabBuilder.Get<FilteringImageSelection>(ui, name);
			FilteringImageSelectionItem template = PrefabBuilder.Get<FilteringImageSelectionItem>(selection, "_itemTemplate");
			PrefabBuilder.Fill(template);
			template.gameObject.AddComponent<BoxCollider>();
			template.gameObject.AddComponent<UIButton>();
		}
		foreach (string name in new[] { "deleteAllBtn", "doneBtn", "descriptionBtn" })
		{
			PrefabBuilder.Get<GameObject>(ui, name).AddComponent<BoxCollider>();
		}
		return view;
	}

	/// <summary>
	/// My page's own background, shown in place of the home's card: its texture; and each
	/// background of the master, its picture and effect.
	/// </summary>
	public static void BuildHomeBackground(MyPageItemHome home)
	{
		PrefabBuilder.Texture(PrefabBuilder.Get<GameObject>(home, "_ntModifyBg"), "Texture", 1136, 640);
		foreach (ZenvalorCGData cg in Data.Master.ntCGDatas ?? new System.Collections.Generic.List<ZenvalorCGData>())
		{
			string texture = Cute.Toolbox.ResourcesManager.GetAssetTypePath(cg.nt_bg, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true);
			string small = Cute.Toolbox.ResourcesManager.GetAssetTypePath(cg.path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true);
			string effect = Cute.Toolbox.ResourcesManager.GetAssetTypePath(cg.nt_effect, Cute.ResourcesManager.AssetLoadPathType.Effect2D, true);
			string name = cg.nt_effect;
			Resources.Provide(texture, () => new Texture2D(1136, 640) { name = cg.nt_bg });
			Resources.Provide(small, () => new Texture2D(284, 160) { name = cg.path });
			PrefabBuilder.Provide(effect, () => new GameObject(name));
		}
	}

	/// <summary>The part in place of the one the field holds, under the same owner.</summary>
	private static void Replace(Component owner, string field, GameObject part)
	{
		Component old = PrefabBuilder.Get<Object>(owner, field) as Component;
		GameObject oldObject = old != null ? old.gameObject : PrefabBuilder.Get<Object>(owner, field) as GameObject;
		if (oldObject != null)
		{
			Object.DestroyImmediate(oldObject);
		}
		part.transform.SetParent(owner.transform, false);
		System.Reflection.FieldInfo info = null;
		for (System.Type type = owner.GetType(); type != null && info == null; type = type.BaseType)
		{
			info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
		}
		PrefabBuilder.Set(owner, field, info.FieldType == typeof(GameObject) ? (object)part : part.GetComponent(info.FieldType));
	}
}
