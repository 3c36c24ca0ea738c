using UnityEngine;
using Wizard;

/// <summary>
/// The battle pass's prefabs in their plainest working form: the screen (header with its gauge,
/// the free and premium reward rows with the item each level copies, the page buttons, the card
/// pool), the premium pass's purchase dialog with the product view it copies, and the crystal
/// shop's list with the row it copies. UIPrefabs registers them with the others.
/// </summary>
public static class BattlePassPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.BattlePass, BuildBattlePass);
		PrefabBuilder.Provide("UI/layoutParts/BattlePass/DialogBattlePassPurchase", BuildPurchaseDialog);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "NtShopCrystalBuy", BuildCrystalShop);
		// the card detail the card pool opens for a reward card
		PrefabBuilder.Provide(DialogCreator.CARD_DETAIL_PREFAB_PATH, () => ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
	}

	/// <summary>The screen: its script's parts filled, each track's reward item with its script, the page with its slide tweens.</summary>
	private static GameObject BuildBattlePass()
	{
		// a screen stays inactive: UIManager shows the copy it makes
		GameObject root = new GameObject(UIManager.ViewScene.BattlePass.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		BattlePass pass = root.AddComponent<BattlePass>();
		PrefabBuilder.Fill(pass, 3);
		BattlePassContents contents = PrefabBuilder.Get<BattlePassContents>(pass, "_battlePassContents");
		Transform page = PrefabBuilder.Get<Transform>(contents, "_pageObject");
		page.gameObject.AddComponent<TweenPosition>();
		page.gameObject.AddComponent<TweenAlpha>();
		foreach (string track in new[] { "_normalBattlePassUnitData", "_premumBattlePassUnitData" })
		{
			BattlePassUnitData unit = PrefabBuilder.Get<BattlePassUnitData>(contents, track);
			unit.transform.parent = page;
			Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(unit, "_rewardItemObject"));
			GameObject item = PrefabBuilder.Child(unit.gameObject, "RewardItem");
			PrefabBuilder.Fill(item.AddComponent<BattlePassRewardItem>());
			PrefabBuilder.Set(unit, "_rewardItemObject", item);
		}
		// the gauge's bar
		foreach (UIGauge gauge in root.GetComponentsInChildren<UIGauge>(true))
		{
			PrefabBuilder.Sprite(gauge.gameObject, "Bar", 400, 20);
		}
		return root;
	}

	/// <summary>
	/// The crystal shop: its products' grid in a scroll view with the row it copies, the reward
	/// grid in its panel, the tabs (sprites), the banner and background textures it loads, and
	/// its other parts as PrefabBuilder fills them.
	/// </summary>
	private static GameObject BuildCrystalShop()
	{
		GameObject root = new GameObject("NtShopCrystalBuy");
		root.SetActive(false);
		NtShopCrystalBuy shop = root.AddComponent<NtShopCrystalBuy>();
		GameObject scroll = PrefabBuilder.Child(root, "ScrollView");
		scroll.AddComponent<UIPanel>();
		shop.scrollView = scroll.AddComponent<UIScrollView>();
		shop.grid = PrefabBuilder.Child<UIGrid>(scroll, "Grid");
		shop.PanelReward = PrefabBuilder.Child<UIPanel>(root, "PanelReward");
		shop.GridReward = PrefabBuilder.Child<UIGrid>(shop.PanelReward.gameObject, "GridReward");
		GameObject row = PrefabBuilder.Child(root, "Unit");
		NtShopCrystalBuyItem item = row.AddComponent<NtShopCrystalBuyItem>();
		PrefabBuilder.Fill(item, 2);
		item.btnGoWebView.AddComponent<BoxCollider>();
		row.SetActive(false);
		shop.unit = row;
		shop.BtnTabItem = PrefabBuilder.Sprite(root, "BtnTabItem").gameObject;
		shop.BtnTabReward = PrefabBuilder.Sprite(root, "BtnTabReward").gameObject;
		shop.BtnConsume = PrefabBuilder.Sprite(root, "BtnConsume").gameObject;
		foreach (string name in new[] { "crystal_shop_banner", "crystal_shop_bg" })
		{
			UITexture texture = PrefabBuilder.Texture(root, name);
			UIBase_Textuer named = texture.gameObject.AddComponent<UIBase_Textuer>();
			named.texObj = texture;
			named.TextuerName = name;
		}
		PrefabBuilder.Fill(shop, 2);
		// the dialog a product opens is set when it opens, not part of the shop
		Object.DestroyImmediate(shop.nsDialog.gameObject);
		shop.nsDialog = null;
		root.SetActive(true);
		return root;
	}

	/// <summary>The premium pass's purchase: description, crystals held, the product view it copies into its grid, the confirmation it copies.</summary>
	private static GameObject BuildPurchaseDialog()
	{
		GameObject root = new GameObject("DialogBattlePassPurchase");
		root.SetActive(false);
		BattlePassPurchaseDialog dialog = root.AddComponent<BattlePassPurchaseDialog>();
		PrefabBuilder.Fill(dialog, 2);
		root.SetActive(true);
		return root;
	}
}
