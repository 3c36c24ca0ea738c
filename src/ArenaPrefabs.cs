using UnityEngine;
using Wizard;

/// <summary>
/// The arena's parts built in code in their plainest working form: the arena page's card panels
/// and the buttons of its new mode menu (take two and sealed) with their entry dialogs, which ask
/// how the entry is paid and confirm it; take two's class choice and card pick; and the ways to
/// get what an entry lacks.
/// </summary>
public static class ArenaPrefabs
{
	/// <summary>The name the ways to get what the player lacks are loaded by (UIManager.NtJumpTipsObj).</summary>
	public const string JUMP_TIPS_PREFAB = UIManager.PARTS_PREFAB_ROOT + "NtJumpDialogTips";

	public static void Register()
	{
		PrefabBuilder.Provide(JUMP_TIPS_PREFAB, BuildJumpTips);
	}

	/// <summary>
	/// The ways to get what the player lacks (the sealed entry's crystals): its message, icon,
	/// the list of ways in a scroll view, and a row the list copies.
	/// </summary>
	private static GameObject BuildJumpTips()
	{
		Zenvalor.NtJumpDialogTips tips = Part<Zenvalor.NtJumpDialogTips>("NtJumpDialogTips");
		tips.gameObject.AddComponent<UIPanel>();
		UIScrollView scrollView = PrefabBuilder.Get<UIScrollView>(tips, "ScrollView");
		scrollView.gameObject.AddComponent<UIPanel>();
		PrefabBuilder.Get<UIGrid>(tips, "m_Grid").transform.parent = scrollView.transform;
		// the list is a grid: its scroll bar moves no wrapped content
		UIScrollBarWrapContent bar = PrefabBuilder.Get<UIScrollBarWrapContent>(tips, "ScrollBar");
		UnityEngine.Object.DestroyImmediate(bar.m_WrapContents.gameObject);
		bar.m_WrapContents = null;
		GameObject item = PrefabBuilder.Get<GameObject>(tips, "Item");
		item.SetActive(false);
		PrefabBuilder.Fill(item.AddComponent<Zenvalor.NtJumpItem>());
		return tips.gameObject;
	}

	/// <summary>
	/// Take two's parts beyond its class choice: the class panels taking taps, the chosen class's
	/// fading description, the card detail it copies, and the card pick: the class's chair, the two pairs' places and select buttons, the
	/// deck button, the deck's counts and cost curve.
	/// </summary>
	public static void CompleteTwoPick(TwoPickUI twoPick)
	{
		// the screen makes its card detail of the prefab, in place of the one the fields were filled with
		UnityEngine.Object.DestroyImmediate(twoPick.CardDetailPrefab.gameObject);
		twoPick.CardDetailPrefab = ShopPrefabs.BuildPart<CardDetailUI>();
		UnityEngine.Object.DestroyImmediate(twoPick.CardDetail.gameObject);
		twoPick.CardDetail = null;
		TwoPickSelects(PrefabBuilder.Get<GameObject>(twoPick, "_classSelectPrefab"), PrefabBuilder.Get<GameObject>(twoPick, "_cardSelectPrefab"));
	}

	/// <summary>
	/// Take two's class choice and card pick (of take two or of the colosseum): the class panels
	/// taking taps, the chosen class's fading description, and the card pick's parts.
	/// </summary>
	internal static void TwoPickSelects(GameObject classSelectPrefab, GameObject cardSelect)
	{
		TwoPickClassSelectView classSelect = classSelectPrefab.GetComponent<TwoPickClassSelectView>();
		foreach (NguiObjs classObj in classSelect.ClassObjs)
		{
			classObj.gameObject.AddComponent<BoxCollider>();
			classObj.gameObject.AddComponent<UIButton>();
			// a chaos leader's panel: its leader, class, deck name and source classes
			PrefabBuilder.Fill(classObj.gameObject.AddComponent<Wizard.TwoPickClassSelectCharaPanel>());
		}
		// the chosen class's description fades in by a panel of its own
		classSelect.ChoiceBaseObject.AddComponent<UIPanel>();
		TwoPickCardSelectView view = cardSelect.AddComponent<TwoPickCardSelectView>();
		view.BaseObj = PrefabBuilder.Child(cardSelect, "Base");
		view.BaseObj.AddComponent<UIPanel>();
		view.ClassObj = Row(view.BaseObj, "ClassChair", 0, 0, 1, 0);
		view.DeckBtnObj = Row(view.BaseObj, "DeckButton", 0, 1, 0, 1);
		view.SelectBtnObjs = new NguiObjs[2];
		view.CardContainer = new GameObject[2];
		view.CardTweenTarget = new GameObject[4];
		for (int i = 0; i < 2; i++)
		{
			view.SelectBtnObjs[i] = Row(view.BaseObj, "SelectBtnObj" + i, 0, 1, 0, 1);
			// the pick's side is told by the button's name
			view.SelectBtnObjs[i].buttons[0].name = "SelectBtn" + i;
			view.CardContainer[i] = PrefabBuilder.Child(view.BaseObj, "CardContainer" + i);
		}
		for (int i = 0; i < view.CardTweenTarget.Length; i++)
		{
			view.CardTweenTarget[i] = PrefabBuilder.Child(view.BaseObj, "CardTweenTarget" + i);
		}
		GameObject title = PrefabBuilder.Child(view.BaseObj, "Title");
		view.TitlePanel = PrefabBuilder.Child<UIPanel>(title, "TitlePanel");
		view.DeckInfoObjs = Row(view.BaseObj, "DeckInfo", 1, 6, 0, 0);
		view.DeckInfoObjs.gameObject.AddComponent<UIPanel>();
		view.CostCurveClass = PrefabBuilder.Child<CostCurveUI>(view.DeckInfoObjs.gameObject, "CostCurve");
		view.DeckTypeNameLabel = PrefabBuilder.Label(view.BaseObj, "DeckTypeName");
	}

	/// <summary>
	/// The colosseum's page beyond its filled fields: the card detail it copies, its results' window
	/// and battles' orbs, and the effects it
	/// loads as it opens (its background's, the decide button's and the battles' orbs').
	/// </summary>
	public static ColosseumUI CompleteColosseum(ColosseumUI colosseum)
	{
		// the page makes its card detail of the prefab, in place of the one the fields were filled with
		UnityEngine.Object.DestroyImmediate(colosseum.CardDetailPrefab.gameObject);
		colosseum.CardDetailPrefab = ShopPrefabs.BuildPart<CardDetailUI>();
		UnityEngine.Object.DestroyImmediate(colosseum.CardDetail.gameObject);
		colosseum.CardDetail = null;
		// a take-two colosseum's class choice and card pick
		UnityEngine.Object.DestroyImmediate(ScreenPrefabs.TwoPickClassSelect(PrefabBuilder.Get<GameObject>(colosseum, "_classSelectPrefab")).gameObject);
		TwoPickSelects(PrefabBuilder.Get<GameObject>(colosseum, "_classSelectPrefab"), PrefabBuilder.Get<GameObject>(colosseum, "_cardSelectPrefab"));
		// the results' window is a sprite, which its panel shows as it moves in
		NGUITools.AddMissingComponent<UISprite>(PrefabBuilder.Get<GameObject>(colosseum, "WindowObj"));
		// each battle's orb: its sprite, and its title, win and lose labels
		foreach (NguiObjs orb in PrefabBuilder.Get<NguiObjs[]>(colosseum, "BattleOrbs"))
		{
			foreach (UILabel label in orb.labels)
			{
				UnityEngine.Object.DestroyImmediate(label.gameObject);
			}
			ScreenPrefabs.Row(orb, 3, 0, 0);
		}
		foreach (string effect in new[] { "cmn_bg_colosseum_1", "cmn_bg_colosseum_2", "cmn_bg_gp_special_01", "cmn_bg_gp_special_02", "cmn_ui_btn_1",
			"cmn_ui_orb_1", "cmn_ui_orb_2", "cmn_ui_orb_gp_1", "cmn_ui_orb_gp_2" })
		{
			string name = effect;
			PrefabBuilder.Provide(Cute.Toolbox.ResourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false), () => new GameObject(name));
		}
		// the reward boxes' effects, a grade a win of the seven battles a run has at most
		for (int grade = 1; grade <= 8; grade++)
		{
			foreach (string box in new[] { "cmn_arena_treasure_" + grade, "cmn_arena_treasure_gp_" + grade })
			{
				string name = box;
				PrefabBuilder.Provide(Cute.Toolbox.ResourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false), () => new GameObject(name));
			}
		}
		return colosseum;
	}

	/// <summary>A part of a few sprites, labels, textures and buttons, in their order.</summary>
	private static NguiObjs Row(GameObject parent, string name, int sprites, int labels, int textures, int buttons)
	{
		NguiObjs row = PrefabBuilder.Child<NguiObjs>(parent, name);
		row.sprites = new UISprite[sprites];
		for (int i = 0; i < sprites; i++)
		{
			row.sprites[i] = PrefabBuilder.Sprite(row.gameObject, "Sprite" + i);
		}
		return ScreenPrefabs.Row(row, labels, textures, buttons);
	}

	/// <summary>
	/// The arena page's parts: its card panels taking taps and fading, the colosseum's details,
	/// and the new mode menu's buttons, take two and sealed, each opening its entry dialog, its
	/// confirmation after it.
	/// </summary>
	public static void AddArenaParts(MyPageItemArena arena)
	{
		foreach (string panel in new[] { "_colosseumCardPanel", "_conventionCardPanel", "_offlineRaceCardPanel" })
		{
			GameObject obj = PrefabBuilder.Get<MyPageCardPanel>(arena, panel).gameObject;
			obj.AddComponent<BoxCollider>();
			obj.AddComponent<UIButton>();
		}
		// take two's panel takes the first place of the page's card panels in place of the new
		// mode's when the sealed arena is not released, fading by a panel of its own as the
		// panels of the list do
		NGUITools.AddMissingComponent<UIPanel>(PrefabBuilder.Get<MyPageCardPanel>(arena, "_2PickCardPanel").gameObject);
		// the page's card panels in the order of its card panel indexes (new mode or take two,
		// colosseum, convention, offline race)
		PrefabBuilder.Set(arena, "_cardPanelList", System.Array.ConvertAll(new[] { "_newModeCardPanel", "_colosseumCardPanel", "_conventionCardPanel", "_offlineRaceCardPanel" },
			panel => PrefabBuilder.Get<MyPageCardPanel>(arena, panel)));
		GameObject menu = PrefabBuilder.Get<GameObject>(arena, "_newModeMenuRoot");
		// the colosseum's entry: its button of the colosseum's details, and the details it opens
		ColosseumEntry colosseum = PrefabBuilder.Get<GameObject>(arena, "_colosseumEntryRoot").GetComponent<ColosseumEntry>();
		UIButton detailButton = PrefabBuilder.Button(colosseum.gameObject, "DetailButton");
		EventDelegate.Add(detailButton.onClick, new EventDelegate(colosseum, "OnClickDetailButton"));
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(colosseum, "_detailPrefab"));
		PrefabBuilder.Set(colosseum, "_detailPrefab", ColosseumDetail());
		PrefabBuilder.Set(colosseum, "_myPageItemArena", arena);
		// its entry button is the one the entry's state greys, its head line shows what the player
		// holds, and its entry dialog asks how the entry is paid
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<UIButton>(colosseum, "ButtonEntry").gameObject);
		PrefabBuilder.Set(colosseum, "ButtonEntry", PrefabBuilder.Get<UIButton>(colosseum, "_entryButton"));
		// the head line is a part of the costs, which show once the entry's state is known
		GameObject costs = PrefabBuilder.Get<GameObject>(colosseum, "_costRoot");
		GameObject headLine = PrefabBuilder.Get<GameObject>(colosseum, "HeadLineObject");
		headLine.transform.parent = costs.transform;
		PrefabBuilder.Fill(headLine.AddComponent<ColosseumHeadLine>());
		costs.SetActive(false);
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(colosseum, "ArenaEntryDialog"));
		PrefabBuilder.Set(colosseum, "ArenaEntryDialog", ColosseumEntryDialog());
		MyPageTransitionButton2Pick twoPick = TransitionButton<MyPageTransitionButton2Pick>(menu, "TwoPickButton");
		PrefabBuilder.Set(twoPick, "_entryDialogPrefab", EntryDialog());
		PrefabBuilder.Set(twoPick, "_entryConfirmDialogPrefab", Part<ArenaBuyDialog>("ArenaBuyDialog"));
		twoPick.gameObject.SetActive(true);
		MyPageTransitionButtonSealed sealedButton = TransitionButton<MyPageTransitionButtonSealed>(menu, "SealedButton");
		PrefabBuilder.Set(sealedButton, "_entryDialogPrefab", EntryDialog());
		PrefabBuilder.Set(sealedButton, "_entryConfirmDialogPrefab", Part<SealedEntryConfirmDialog>("SealedEntryConfirmDialog"));
		sealedButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// The colosseum's details: its format, period and the player's place, each stage's title and
	/// period, and each group's labels (name, battles, wins to go through, entries).
	/// </summary>
	private static GameObject ColosseumDetail()
	{
		GameObject root = new GameObject("ColosseumDetail");
		root.SetActive(false);
		PrefabBuilder.Fill(root.AddComponent<ColosseumDetail>(), 1, 4);
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// The colosseum's entry dialog: the ticket, rupy and crystal buttons (greyed by a colour tween
	/// when the player holds too little), what the player holds and what the entry takes, and the
	/// confirmation it opens.
	/// </summary>
	private static GameObject ColosseumEntryDialog()
	{
		ArenaEntryDialogData data = Part<ArenaEntryDialogData>("ColosseumEntryDialog");
		foreach (UIButton button in new[] { data._ticketButton, data._rupyButton, data._crystalButton })
		{
			button.gameObject.AddComponent<TweenColor>();
		}
		UnityEngine.Object.DestroyImmediate(data.BuyDialogObject);
		data.BuyDialogObject = Part<ArenaBuyDialog>("ArenaBuyDialog").gameObject;
		return data.gameObject;
	}

	/// <summary>A button of the menu: its button, and no maintenance that closes it.</summary>
	private static T TransitionButton<T>(GameObject menu, string name) where T : MyPageTransitionButton
	{
		// built inactive: the button binds its tap when it wakes, once its fields are filled
		GameObject obj = PrefabBuilder.Child(menu, name);
		obj.SetActive(false);
		T button = obj.AddComponent<T>();
		PrefabBuilder.Set(button, "_button", PrefabBuilder.Button(obj, "Button"));
		PrefabBuilder.Set(button, "_maintenanceTypeList", new NetworkDefine.MAINTENANCE_TYPE[0]);
		return button;
	}

	/// <summary>
	/// The entry dialog's content: the ticket, rupy and crystal buttons with what the player holds
	/// and what the entry takes, and the button of the rates' page.
	/// </summary>
	private static ArenaCommonEntryDialog EntryDialog()
	{
		return Part<ArenaCommonEntryDialog>("ArenaCommonEntryDialog");
	}

	/// <summary>A part a dialog copies: its script with its fields filled before its parts wake.</summary>
	private static T Part<T>(string name) where T : MonoBehaviour
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		T part = root.AddComponent<T>();
		PrefabBuilder.Fill(part);
		root.SetActive(true);
		return part;
	}
}
