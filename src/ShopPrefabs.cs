using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Wizard;
using Wizard.CardDestruct;
using Wizard.DeckCardEdit;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;
using Zenvalor;

/// <summary>
/// The prefabs of the deck, card list, card pack and shop screens and of their parts, built in
/// code in their plainest working form. A screen's prefab holds its script with each widget and
/// object its serialized fields name, and the prefabs it instantiates built the same way.
/// </summary>
public static class ShopPrefabs
{
	/// <summary>How deep the prefabs a screen instantiates are built inside it.</summary>
	private const int NESTED_PREFAB_DEPTH = 4;

	public static void Register()
	{
		PrefabBuilder.Provide(CardCreator.CARD_TEMPLATE_PATH, CardListTemplate.BuildPrefab);
		PrefabBuilder.Provide("UI/Zenvalor_NoticeWidget", ZenvalorNoticeWidget.BuildPrefab);
		PrefabBuilder.Provide(SelectRandomSkinDialog.PREFAB_PATH, SelectRandomSkinDialog.BuildPrefab);
		PrefabBuilder.Provide("UI/NtLabelToggleDialogPart", BuildLabelToggleDialogPart);
		PrefabBuilder.Provide("Gacha/GachaObj", BuildGachaObj);
		PrefabBuilder.Provide("UI/layoutParts/Dialog/SelectSkinCardDialog", BuildSelectSkinCardDialog);
		PrefabBuilder.Provide("UI/layoutParts/Dialog/DialogSubText", () => Build(typeof(DialogSubText), "DialogSubText", 1));
		PrefabBuilder.Provide(DialogCreator.CARD_DETAIL_PREFAB_PATH, () => BuildPart<CardDetailUI>().gameObject);
		// the container of the effects shown outside battle (the pack opening's)
		PrefabBuilder.Provide("Prefab/Container/_EffectContainer", () => new GameObject("_EffectContainer"));
		ProvideResidentEffects();

		ProvideView<CardAllListUI>(UIManager.ViewScene.CardAllList);
		ProvideView<DeckCardEditUI>(UIManager.ViewScene.DeckCardEdit);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Gacha, BuildGacha);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtDeckPage, BuildDeckPage);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtDeckCreatePage, BuildDeckCreatePage);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.BuildDeckPurchasePage, () => WithPlate<BuildDeckPlate, BuildDeckSelectBuyMeansDialog>(Build(typeof(BuildDeckPurchasePage), UIManager.ViewScene.BuildDeckPurchasePage.ToString(), 0), "_prefabDialogSelectBuyMeans"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.CardSleevePurchasePage, () => WithPlate<CardSleevePlate, CardSleeveSelectBuyMeansDialog>(Build(typeof(CardSleevePurchasePage), UIManager.ViewScene.CardSleevePurchasePage.ToString(), 0), "SleevePurchaseDialog"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.TradePage, () => WithPart<TradeScrollItem>(Build(typeof(TradePage), UIManager.ViewScene.TradePage.ToString(), 0), "_productPlateOriginal"));
	}

	private static void ProvideView<T>(UIManager.ViewScene scene) where T : UIBase
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + scene, () => Build(typeof(T), scene.ToString(), 0));
	}

	/// <summary>
	/// The card pack screen; its automatic opening's toggle shows its check as a sprite (which the
	/// tutorial hides); its pack opening's touch prompt is a label, hidden until the box waits for a touch.
	/// </summary>
	private static GameObject BuildGacha()
	{
		GameObject view = Build(typeof(GachaUI), UIManager.ViewScene.Gacha.ToString(), 0);
		UIToggle autoOpen = PrefabBuilder.Get<UIToggle>(view.GetComponent<GachaUI>(), "_skipToggleBtn");
		autoOpen.activeSprite = PrefabBuilder.Child<UISprite>(autoOpen.gameObject, "Checkmark");
		NguiObjs touch = PrefabBuilder.Get<NguiObjs>(PrefabBuilder.Get<CardPackManager>(view.GetComponent<GachaUI>(), "_cardPackManager"), "TouchObj");
		touch.labels = new[] { PrefabBuilder.Label(touch.gameObject, "Label0") };
		touch.gameObject.SetActive(false);
		BuildPointExchange(view.GetComponent<GachaUI>());
		return view;
	}

	/// <summary>The card pack screen's pack point exchange: its list's plate, its class tabs and its two confirmations' contents.</summary>
	private static void BuildPointExchange(GachaUI gacha)
	{
		GachaPointExchange exchange = PrefabBuilder.Get<GachaPointExchange>(PrefabBuilder.Get<GachaPointExchangeDialog>(gacha, "_gachaPointExchangeDialog"), "_gachaPointExchangeOriginal");
		BuildExchangeParts(exchange, "_gachaPointScrollView", typeof(GachaPointExchangePlate));
		SetPart(exchange, "_prefabRewardConfirmDialog", Build(typeof(RewardConfirmDialog), "RewardConfirmDialog", 1));
		SetPart(exchange, "_prefabExchangeConfirmDialog", Build(typeof(ExchangeConfirmDialog), "ExchangeConfirmDialog", 1));
	}

	/// <summary>
	/// The select-skin pack's choice of cards: its list's plate (whose toggle shows its check as
	/// a sprite), its class tabs and its exclude button.
	/// </summary>
	private static GameObject BuildSelectSkinCardDialog()
	{
		GameObject root = Build(typeof(SelectSkinCardDialog), "SelectSkinCardDialog", 1);
		SelectSkinCardDialog dialog = root.GetComponent<SelectSkinCardDialog>();
		BuildExchangeParts(dialog, "_cardListScrollView", typeof(SelectSkinCardPlate));
		UIToggle toggle = PrefabBuilder.Get<UIToggle>(PrefabBuilder.Get<SimpleScrollViewUI>(dialog, "_cardListScrollView").GetComponentInChildren<SelectSkinCardPlate>(true), "_toggleSelect");
		toggle.activeSprite = PrefabBuilder.Child<UISprite>(toggle.gameObject, "Checkmark");
		toggle.gameObject.AddComponent<BoxCollider>();
		// the exclude button is a button with its picture and collider, greyed by the game
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<UIButton>(dialog, "_btnExclude").gameObject);
		PrefabBuilder.Set(dialog, "_btnExclude", PrefabBuilder.Button(root, "_btnExclude"));
		return root;
	}

	/// <summary>The shop page's spot card exchange: the exchange the dialog opens, its list's plate, its class tabs and its confirmation's content.</summary>
	public static void BuildSpotCardExchange(SpotCardExchangeDialog dialog)
	{
		SpotCardExchange exchange = PrefabBuilder.Get<SpotCardExchange>(dialog, "_spotCardExchangeOriginal");
		if (exchange == null)
		{
			exchange = Build(typeof(SpotCardExchange), "SpotCardExchange", 1).GetComponent<SpotCardExchange>();
			exchange.transform.SetParent(dialog.transform, false);
			PrefabBuilder.Set(dialog, "_spotCardExchangeOriginal", exchange);
		}
		Fill(exchange, 1);
		BuildExchangeParts(exchange, "_spotCardScrollView", typeof(SpotCardExchangePlate));
	}

	/// <summary>
	/// The leader skin choice (and purchase) of a class, under parent: its pages of skins in panels
	/// of their own, the skin's animation in a panel of its own, and its parts filled.
	/// </summary>
	public static NtSkinSelectList BuildSkinSelectList(GameObject parent)
	{
		GameObject root = PrefabBuilder.Child(parent, "NtSkinSelectList");
		NtSkinSelectList list = root.AddComponent<NtSkinSelectList>();
		GameObject pages = PrefabBuilder.Child(root, "Pages");
		pages.AddComponent<UIPanel>();
		list.pageParent = pages;
		list.gridPage1 = PrefabBuilder.Child<UIGrid>(pages, "gridPage1");
		list.gridPage2 = PrefabBuilder.Child<UIGrid>(pages, "gridPage2");
		list.gridPage3 = PrefabBuilder.Child<UIGrid>(pages, "gridPage3");
		GameObject animate = PrefabBuilder.Child(root, "Animate");
		animate.AddComponent<UIPanel>();
		list.BtnCloseAnimate = PrefabBuilder.Child(animate, "BtnCloseAnimate");
		list.AnimateObj = PrefabBuilder.Child(animate, "AnimateObj");
		Fill(list, 1);
		SetPart(list, "_PrefabDialogSelectBuyMeans", Build(typeof(ClassSkinSelectBuyMeansDialog), "ClassSkinSelectBuyMeansDialog", 1));
		return list;
	}

	/// <summary>An exchange's list (its plate, one a card) and its class tabs (the tab each class's copies).</summary>
	private static void BuildExchangeParts(Component exchange, string list, Type plate)
	{
		SetPart(PrefabBuilder.Get<SimpleScrollViewUI>(exchange, list), "_plateOriginal", Build(plate, plate.Name, 1));
		Wizard.UI.Common.TabList tabs = PrefabBuilder.Get<Wizard.UI.Common.TabList>(exchange, "_tabListClass");
		if (PrefabBuilder.Get<Wizard.UI.Common.Tab>(tabs, "_partsTab") == null)
		{
			Wizard.UI.Common.Tab tab = PrefabBuilder.Child<Wizard.UI.Common.Tab>(tabs.gameObject, "_partsTab");
			PrefabBuilder.Fill(tab);
			PrefabBuilder.Set(tabs, "_partsTab", tab);
		}
	}

	/// <summary>
	/// The pack opening's objects (its camera, light, the box's place, the rarity textures), and
	/// what the opening loads as it starts: each pack on sale's box, whose animation opens it, with
	/// the box's idle, tap and shine effects, and the effects the cards take.
	/// </summary>
	private static GameObject BuildGachaObj()
	{
		foreach (PackConfig pack in Data.PackInfo.dataList)
		{
			ProvidePackBox(pack.GetGachaIdForEffectResource());
		}
		foreach (string effect in new[] { "cmn_gacha_stay_2", "cmn_gacha_stay_3", "cmn_gacha_stay_4", "cmn_gacha_move_1", "cmn_gacha_special_1" })
		{
			string name = effect;
			PrefabBuilder.Provide(PackAssetPath(name, Cute.ResourcesManager.AssetLoadPathType.Effect2D), () => new GameObject(name));
		}
		return PrefabBuilder.Filled<GachaObj>("GachaObj");
	}

	/// <summary>The box of the pack of the effects' id, with its idle, tap and shine effects.</summary>
	internal static void ProvidePackBox(int id)
	{
		PrefabBuilder.Provide(PackAssetPath("md_gachabox_" + id, Cute.ResourcesManager.AssetLoadPathType.PackBox), () => BuildPackBox("md_gachabox_" + id));
		foreach (string effect in new[] { "gch_box_idle_1_", "gch_box_tap_1_", "gch_box_shine_1_" })
		{
			string name = effect + id;
			PrefabBuilder.Provide(PackAssetPath(name, Cute.ResourcesManager.AssetLoadPathType.Effect2D), () => new GameObject(name));
		}
	}

	/// <summary>
	/// The effects kept ready from the start (the touch effects' data): the card detail's crafting
	/// and destructing, a track for each particle of a card of the highest rarity, and the chapter
	/// map's marks.
	/// </summary>
	private static void ProvideResidentEffects()
	{
		PrefabBuilder.ProvideEffects("Json/TouchEffectData", "Effect/", "",
			new[] { "CMN_CRAFT_CARD_1", "1" }, new[] { "CMN_CRAFT_CARD_2", "1" }, new[] { "CMN_CRAFT_TRACK_1", "4" },
			new[] { "CMN_CRAFT_ICON_1", "1" }, new[] { "CMN_CRAFT_SPLASH_1", "1" }, new[] { "CMN_CRAFT_SPLASH_2", "1" },
			new[] { "CMN_CRAFT_SPLASH_3", "1" }, new[] { "CMN_CRAFT_SPLASH_4", "1" },
			// the chapter map's mark on the chapter the player stands at
			new[] { "CMN_MAP_MAPICON_CLEARED", "1" }, new[] { "CMN_MAP_MAPICON_NOTCLEARED", "1" });
	}

	private static string PackAssetPath(string name, Cute.ResourcesManager.AssetLoadPathType type)
	{
		return Cute.Toolbox.ResourcesManager.GetAssetTypePath(name, type, false);
	}

	/// <summary>A pack's box: its animation opens the box, played backwards it shuts it.</summary>
	private static GameObject BuildPackBox(string name)
	{
		GameObject box = new GameObject(name);
		AnimationClip open = new AnimationClip();
		open.name = name + "_open";
		box.AddComponent<Animation>().clip = open;
		return box;
	}

	/// <summary>The deck page with its deck list: a frame (a button with the deck's name) a deck.</summary>
	private static GameObject BuildDeckPage()
	{
		GameObject page = Build(typeof(NtDeckPage), UIManager.ViewScene.NtDeckPage.ToString(), 0);
		DeckListMenuUI menu = PracticePrefabs.BuildDeckListMenu().GetComponent<DeckListMenuUI>();
		menu.transform.parent = page.transform;
		DeckListUI deckList = page.AddComponent<DeckListUI>();
		PrefabBuilder.Set(deckList, "_deckListMenu", menu);
		PrefabBuilder.Set(deckList, "_deckDetailDialogPrefab", DeckPrefabs.BuildDeckDetailDialog(page));
		return page;
	}

	/// <summary>The class selection of a new deck: each class's button shows the class's info too, the selection mark fades.</summary>
	private static GameObject BuildDeckCreatePage()
	{
		GameObject page = WithPart<ClassInfoParts>(Build(typeof(NtDeckCreatePage), UIManager.ViewScene.NtDeckCreatePage.ToString(), 0), "_classButtonParts");
		return WithPart<TweenAlpha>(page, "_selectMarkSprite");
	}

	/// <summary>A dialog's part of two labels and a toggle (the deck from a code's foil choice).</summary>
	private static GameObject BuildLabelToggleDialogPart()
	{
		GameObject root = new GameObject("NtLabelToggleDialogPart");
		NguiObjs parts = root.AddComponent<NguiObjs>();
		parts.labels = new[] { PrefabBuilder.Label(root, "Label0"), PrefabBuilder.Label(root, "Label1") };
		parts.toggles = new[] { PrefabBuilder.Child<UIToggle>(root, "Toggle0") };
		return root;
	}

	/// <summary>The view with the part's script on its child of that name, as the prefab has it there.</summary>
	private static GameObject WithPart<T>(GameObject view, string child) where T : Component
	{
		Fill(view.transform.Find(child).gameObject.AddComponent<T>(), 1);
		return view;
	}

	/// <summary>
	/// A shop page whose product list (its wrap content) holds one product plate, and whose
	/// dialog of the ways to pay (the prefab field named) holds its script.
	/// </summary>
	private static GameObject WithPlate<TPlate, TMeans>(GameObject view, string means) where TPlate : Component where TMeans : Component
	{
		UIBase page = view.GetComponent<UIBase>();
		Transform list = PrefabBuilder.Get<UIWrapContent>(page, "_wrapContent").transform;
		Build(typeof(TPlate), "Plate0", 1).transform.SetParent(list, false);
		GameObject dialog = Build(typeof(TMeans), typeof(TMeans).Name, 1);
		dialog.transform.SetParent(view.transform, false);
		PrefabBuilder.Set(page, means, dialog);
		return view;
	}

	/// <summary>A part that another screen's prefab holds (the card detail of my page's battle page).</summary>
	public static T BuildPart<T>() where T : Component
	{
		return Build(typeof(T), typeof(T).Name, 1).GetComponent<T>();
	}

	/// <summary>The object of the script, its widgets and objects made for its serialized fields.</summary>
	internal static GameObject Build(Type type, string name, int depth)
	{
		GameObject root = new GameObject(name);
		if (typeof(UIBase).IsAssignableFrom(type) || typeof(DialogBase).IsAssignableFrom(type))
		{
			root.AddComponent<UIPanel>();
		}
		Fill(root.AddComponent(type), depth);
		return root;
	}

	/// <summary>
	/// Gives each empty serialized field of the script what it names: a child object, a child
	/// with the component (the game's own scripts filled in turn), or the card detail's parts.
	/// </summary>
	private static void Fill(Component component, int depth)
	{
		GameObject root = component.gameObject;
		for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool isSerialized = field.IsPublic ? !field.IsNotSerialized : field.GetCustomAttribute<SerializeField>() != null;
				if (!isSerialized || field.IsInitOnly || (field.GetValue(component) as UnityEngine.Object) != null)
				{
					continue;
				}
				Type fieldType = field.FieldType;
				if (fieldType == typeof(GameObject))
				{
					field.SetValue(component, PrefabBuilder.Child(root, field.Name));
				}
				else if (fieldType == typeof(Transform))
				{
					field.SetValue(component, PrefabBuilder.Child(root, field.Name).transform);
				}
				else if ((fieldType.IsArray || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) && field.GetValue(component) == null)
				{
					// a serialized array or list is never null, as the prefab file gives it
					field.SetValue(component, fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0) : Activator.CreateInstance(fieldType));
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && fieldType != typeof(Component) && fieldType != typeof(MonoBehaviour))
				{
					if (IsGameScript(fieldType) && depth >= NESTED_PREFAB_DEPTH)
					{
						continue;
					}
					if (fieldType == typeof(DialogBase))
					{
						GameObject dialog = UIPrefabs.BuildDialogBase();
						dialog.transform.parent = root.transform;
						field.SetValue(component, dialog.GetComponent<DialogBase>());
						continue;
					}
					GameObject parent = root;
					if (typeof(UIWrapContent).IsAssignableFrom(fieldType))
					{
						// a wrap content lays out the items of a scroll view
						parent = PrefabBuilder.Child(root, field.Name + "ScrollView");
						parent.AddComponent<UIPanel>();
						parent.AddComponent<UIScrollView>();
					}
					GameObject child = PrefabBuilder.Child(parent, field.Name);
					Component value = child.AddComponent(fieldType);
					if (IsGameScript(fieldType))
					{
						Fill(value, depth + 1);
					}
					field.SetValue(component, value);
				}
			}
		}
		Wizard.GachaLayoutPurchaseButton purchaseButton = component as Wizard.GachaLayoutPurchaseButton;
		if (purchaseButton != null)
		{
			// the purchased mark is a label
			purchaseButton._purchasedRoot.AddComponent<UILabel>();
		}
		if (component is SelectDestructModeView)
		{
			MyScreensPrefabs.FillSelectDestructMode((SelectDestructModeView)component);
		}
		Wizard.FilterController filter = component as Wizard.FilterController;
		if (filter != null)
		{
			// the menu's rows: class (all, neutral and the eight classes), cost (all, 0 to 8), rarity (all, 1 to 4)
			List<Wizard.FilterController.ButtonArray> rows = new List<Wizard.FilterController.ButtonArray>();
			foreach (KeyValuePair<string, int> row in new[] { new KeyValuePair<string, int>("Class", 10), new KeyValuePair<string, int>("Cost", 10), new KeyValuePair<string, int>("Rarity", 5) })
			{
				UIButton[] buttons = new UIButton[row.Value];
				for (int i = 0; i < buttons.Length; i++)
				{
					buttons[i] = PrefabBuilder.Button(filter.gameObject, row.Key + i);
				}
				rows.Add(new Wizard.FilterController.ButtonArray { array = buttons });
			}
			PrefabBuilder.Set(filter, "_buttonArrays", rows.ToArray());
		}
		CardDetailUI cardDetail = component as CardDetailUI;
		if (cardDetail != null)
		{
			SetPart(cardDetail, "cvObj", ZenvalorCVandIllustrator.BuildPrefab());
			SetPart(cardDetail, "noticeObj", ZenvalorNoticeWidget.BuildPrefab());
			SetPart(cardDetail, "illustrateObj", ZenvalorDetailIllustrate.BuildPrefab());
			// the red ether held that the detail counts on a craft or destruct is the craft panel's
			UILabel etherHeld = PrefabBuilder.Get<UILabel>(cardDetail, "_redEtherHaveValueLabel");
			if (etherHeld != null)
			{
				UnityEngine.Object.DestroyImmediate(etherHeld.gameObject);
			}
			PrefabBuilder.Set(cardDetail, "_redEtherHaveValueLabel", PrefabBuilder.Get<UILabel>(PrefabBuilder.Get<CardCraftPanel>(cardDetail, "_craftPanel"), "_haveRedEtherLabel"));
			// crafting and destructing the card shown
			if (cardDetail.GetComponent<CardMake>() == null)
			{
				cardDetail.gameObject.AddComponent<CardMake>();
			}
		}
	}

	private static void SetPart(Component component, string fieldName, GameObject part)
	{
		GameObject old = (GameObject)component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(component);
		if (old != null)
		{
			UnityEngine.Object.DestroyImmediate(old);
		}
		part.transform.parent = component.transform;
		PrefabBuilder.Set(component, fieldName, part);
	}

	/// <summary>The game's own scripts (not the engine's, the UI kit's or a plug-in's), whose fields are filled too.</summary>
	private static bool IsGameScript(Type type)
	{
		if (!typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(UIRect).IsAssignableFrom(type) || typeof(UIWidgetContainer).IsAssignableFrom(type) || typeof(UITweener).IsAssignableFrom(type))
		{
			return false;
		}
		string ns = type.Namespace ?? string.Empty;
		if (ns.Length > 0)
		{
			return ns.StartsWith("Wizard", StringComparison.Ordinal) || ns.StartsWith("Zenvalor", StringComparison.Ordinal) || ns.StartsWith("Tutorial", StringComparison.Ordinal);
		}
		return Array.IndexOf(KIT_SCRIPTS, type.Name) < 0 && !type.Name.StartsWith("Cri", StringComparison.Ordinal);
	}

	/// <summary>The UI kit's and plug-ins' scripts of the global namespace outside the widget families.</summary>
	private static readonly string[] KIT_SCRIPTS =
	{
		"SpringPanel", "TypewriterEffect", "UIAnchor", "UIAtlas", "UICamera", "UICenterOnChild", "UIDragScrollView",
		"UIDrawCall", "UIEventListener", "UIFont", "UIInput", "UIRoot", "UIScrollView", "UIStretch", "UIWrapContent", "iTween",
	};
}
