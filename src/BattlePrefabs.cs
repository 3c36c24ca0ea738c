using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.UI;

/// <summary>
/// The battle's prefabs, built in code in their plainest working form: the host of the battle's
/// coroutines, and the battle view with its loader, its control and the turn end button, the life
/// pool icon, the deck card, the cameras and UI root the loader hands out, a card's detail panel,
/// the battle's menu, and its log's window and entries. UIPrefabs registers them.
/// </summary>
public static class BattlePrefabs
{
	/// <summary>The prefab BattleCoroutine and EnemyAICoroutine make their host from.</summary>
	public const string BATTLE_COROUTINE_PATH = "Prefab/Game/_BattleCoroutine";
	/// <summary>The battle's start screen, which the battle view loads and the battle makes.</summary>
	public const string BATTLE_START_PATH = "Prefab/UI/BattleStart";
	/// <summary>The battle's menu, which its menu button opens.</summary>
	public const string BATTLE_MENU_PATH = "Prefab/UI/Menu/BattleMenu";
	/// <summary>The battle log's window, made for each battle as it takes its scene's objects.</summary>
	public const string BATTLE_LOG_WINDOW_PATH = "Prefab/UI/Battle/BattleLogWindow";

	public static void Register()
	{
		PrefabBuilder.Provide(BATTLE_COROUTINE_PATH, BuildBattleCoroutine);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Battle, BuildBattleView);
		PrefabBuilder.Provide(BATTLE_START_PATH, BuildBattleStart);
		PrefabBuilder.Provide(DetailPanelControl.PREFAB_PATH, BuildDetailPanel);
		PrefabBuilder.Provide(BATTLE_MENU_PATH, BuildBattleMenu);
		PrefabBuilder.Provide(BATTLE_LOG_WINDOW_PATH, BuildBattleLogWindow);
		PrefabBuilder.Provide(BattleLogManager.LOG_ITEM_PREFAB_PATH, () => PrefabBuilder.Filled<BattleLogItem>("BattleLogItem"));
	}

	public static GameObject BuildBattleCoroutine()
	{
		GameObject root = new GameObject("_BattleCoroutine");
		root.AddComponent<BattleCoroutineHost>();
		return root;
	}

	/// <summary>
	/// The battle view: BattleUI with the loader (SBattleLoad) and the control (BattleControl) it
	/// names, the turn end button (its button, label, countdown and pulse), the life pool icon, the
	/// deck card template, the battle's camera with the cut-in camera under it, and the battle's
	/// own UI root with its battery mark, its buttons' control, the menu button (which opens the
	/// battle's menu), the log button, the emote panel and the card detail panels (the main one and
	/// the sub panel, their keyword buttons' control the UI root's).
	/// </summary>
	public static GameObject BuildBattleView()
	{
		GameObject root = new GameObject(UIManager.ViewScene.Battle.ToString());
		root.AddComponent<UIPanel>();
		BattleUI battleUI = root.AddComponent<BattleUI>();
		SBattleLoad loader = root.AddComponent<SBattleLoad>();
		BattleControl control = root.AddComponent<BattleControl>();
		PrefabBuilder.Set(battleUI, "m_SBattleLoad", loader);
		PrefabBuilder.Set(battleUI, "m_BattleControl", control);

		GameObject turnEnd = PrefabBuilder.Child(root, "TurnEndButton");
		turnEnd.AddComponent<TurnEndButtonUI>();
		PrefabBuilder.Button(turnEnd, "Button");
		PrefabBuilder.Label(turnEnd, "Label");
		PrefabBuilder.Label(turnEnd, "TimerLabel");
		PrefabBuilder.Child(turnEnd, "PulseEffect").SetActive(false);
		loader.m_TurnEndBtnUI = turnEnd;
		loader.LifePoolIcon = PrefabBuilder.Child(root, "LifePoolIcon");
		loader.m_DeckCardTemplate = PrefabBuilder.Child(root, "DeckCard");
		loader.m_DeckCardTemplate.SetActive(false);
		// the field's camera sees the field's layer, the cut-in camera the cut-in cards' layer
		loader.m_BattleCamera = PrefabBuilder.Child<Camera>(root, "BattleCamera");
		loader.m_BattleCamera.cullingMask = 1 << (int)BattleManagerBase.GameObjectLayerType.Default;
		loader.m_CutInCamera = PrefabBuilder.Child<Camera>(loader.m_BattleCamera.gameObject, "CutInCamera");
		loader.m_CutInCamera.cullingMask = 1 << (int)BattleManagerBase.GameObjectLayerType.CutInCard;
		loader.m_BattleUIContainer = PrefabBuilder.Child<BattleUIContainer>(root, "BattleUIContainer");
		loader.m_BattleUIContainer.Battery = PrefabBuilder.Child(loader.m_BattleUIContainer.gameObject, "Battery");
		loader.m_BattleUIContainer.Battery.SetActive(false);
		loader.m_BattleUIContainer.ButtonControl = loader.m_BattleUIContainer.gameObject.AddComponent<Wizard.BattleButtonControl>();
		UIButton menuButton = PrefabBuilder.Button(loader.m_BattleUIContainer.gameObject, "MenuButton");
		EventDelegate.Add(menuButton.onClick, loader.m_BattleUIContainer.ButtonControl.OnPressMenuBtn);
		loader.m_MenuButton = menuButton.gameObject;
		PrefabBuilder.Fill(PrefabBuilder.Child<BattleLogButton>(loader.m_BattleUIContainer.gameObject, "BattleLogButton"));
		EmotePanel(loader.m_BattleUIContainer.gameObject);
		loader.m_DetailPanel = DetailPanel(loader.m_BattleUIContainer, "DetailPanel");
		loader.m_SubDetailPanel = DetailPanel(loader.m_BattleUIContainer, "SubDetailPanel");
		return root;
	}

	/// <summary>
	/// The battle's start screen (BattleStartControl): each side's user panel (degree, emblem,
	/// country and rank textures, name and point labels, the official user icon), the leaders,
	/// their classes and the first and second cards.
	/// </summary>
	public static GameObject BuildBattleStart()
	{
		GameObject root = new GameObject("BattleStart");
		root.AddComponent<UIPanel>();
		BattleStartControl control = root.AddComponent<BattleStartControl>();
		foreach (string panelName in new[] { "UserPanelP", "UserPanelE" })
		{
			NguiObjs panel = PrefabBuilder.Child<NguiObjs>(root, panelName);
			panel.textures = new UITexture[] { PrefabBuilder.Texture(panel.gameObject, "Degree"), PrefabBuilder.Texture(panel.gameObject, "Emblem"), PrefabBuilder.Texture(panel.gameObject, "Country"), PrefabBuilder.Texture(panel.gameObject, "Rank") };
			panel.labels = new UILabel[] { PrefabBuilder.Label(panel.gameObject, "Name"), PrefabBuilder.Label(panel.gameObject, "Point") };
			PrefabBuilder.Fill(panel.gameObject.AddComponent<Wizard.BattleStartUserPanel>());
			PrefabBuilder.Set(control, panelName, panel);
		}
		PrefabBuilder.Fill(control);
		return root;
	}

	/// <summary>
	/// The battle's emote panel (EmoteUI), where the leaders' lines show without the field: the
	/// player's emote buttons under "EmotionIcons", one a kind of emote from the greeting on (hidden
	/// until the player's leader opens them), and the player's and the opponent's texts (hidden
	/// until a line shows).
	/// </summary>
	private static void EmotePanel(GameObject parent)
	{
		Wizard.EmoteUI emote = PrefabBuilder.Child<Wizard.EmoteUI>(parent, "EmoteUI");
		GameObject icons = PrefabBuilder.Child(emote.gameObject, "EmotionIcons");
		List<NguiObjs> buttons = new List<NguiObjs>();
		for (ClassCharaPrm.EmotionType kind = ClassCharaPrm.EmotionType.GREET; kind <= ClassCharaPrm.EmotionType.PROVOCATION; kind++)
		{
			UIButton button = PrefabBuilder.Button(icons, kind.ToString());
			button.gameObject.SetActive(false);
			buttons.Add(button.gameObject.AddComponent<NguiObjs>());
			buttons[buttons.Count - 1].buttons = new UIButton[] { button };
		}
		emote.EmoteBtnList = buttons.ToArray();
		foreach (string textName in new[] { "EmoteTextP", "EmoteTextE", "ThinkTextE" })
		{
			NguiObjs text = PrefabBuilder.Child<NguiObjs>(emote.gameObject, textName);
			text.labels = new UILabel[] { PrefabBuilder.Label(text.gameObject, "Label") };
			text.gameObject.SetActive(false);
			PrefabBuilder.Set(emote, textName, text);
		}
	}

	/// <summary>
	/// The battle's menu (BattleMenuMgr): each side's user panel (its emblem, degree, rank and
	/// country textures, name and point labels, class plate and official user icon), the leaders'
	/// pictures, and the default and the quest menus' buttons with their labels.
	/// </summary>
	public static GameObject BuildBattleMenu()
	{
		GameObject root = new GameObject("BattleMenu");
		root.AddComponent<UIPanel>();
		BattleMenuMgr menu = root.AddComponent<BattleMenuMgr>();
		foreach (string panelName in new[] { "UserPanelP", "UserPanelE" })
		{
			NguiObjs panel = PrefabBuilder.Child<NguiObjs>(root, panelName);
			panel.textures = new UITexture[] { PrefabBuilder.Texture(panel.gameObject, "Emblem"), PrefabBuilder.Texture(panel.gameObject, "Degree"), PrefabBuilder.Texture(panel.gameObject, "Rank"), PrefabBuilder.Texture(panel.gameObject, "Country") };
			panel.labels = new UILabel[] { PrefabBuilder.Label(panel.gameObject, "Name"), PrefabBuilder.Label(panel.gameObject, "Point") };
			Wizard.ClassInfoParts classInfo = PrefabBuilder.Child<Wizard.ClassInfoParts>(panel.gameObject, "ClassInfo");
			PrefabBuilder.Fill(classInfo);
			panel.objs = new List<GameObject> { classInfo.gameObject };
			PrefabBuilder.Fill(panel.gameObject.AddComponent<Wizard.BattleMenuUserPanel>());
			PrefabBuilder.Set(menu, panelName, panel);
		}
		PrefabBuilder.Fill(menu);
		return root;
	}

	/// <summary>
	/// The battle log's window (BattleLogWindow): its panel and title, the close, arrow and backdrop
	/// buttons, the page marks, the battle tab, the information tab with its side buttons, and the
	/// play and the destruction tabs, each a side's card list for the player and for the opponent
	/// (the play list with its counts of followers, spells and amulets) and the buttons between them.
	/// </summary>
	public static GameObject BuildBattleLogWindow()
	{
		GameObject root = new GameObject("BattleLogWindow");
		BattleLogWindow window = root.AddComponent<BattleLogWindow>();
		window._mainPanel = PrefabBuilder.Child<UIPanel>(root, "_mainPanel");
		window._mainPanelTitle = PrefabBuilder.Label(window._mainPanel.gameObject, "_mainPanelTitle");
		window._battleTab = LogTab<BattleLogTabBattle>(window, "_battleTab").gameObject;
		window._informationTab = PrefabBuilder.Child<BattleLogTabInformation>(root, "_informationTab");
		PrefabBuilder.Fill(window._informationTab);
		window._playCardLogTab = CardLogTab<BattleLogTabPlayCardLog>(window, "_playCardLogTab", out window._pPlayCardLog, out window._ePlayCardLog);
		window._destructionTab = CardLogTab<BattleLogTabCardLog>(window, "_destructionTab", out window._pDestLog, out window._eDestLog);
		window.LogBattle = window._battleTab.GetComponent<BattleLogTabBattle>();
		window.LogDestruction = window._destructionTab.GetComponent<BattleLogTabCardLogManager>();
		window.PlayCardLog = window._playCardLogTab.GetComponent<BattleLogTabCardLogManager>();
		PrefabBuilder.Fill(window);
		// the page marks are lit by their sprite's name
		PrefabBuilder.Get<UISprite>(window, "_radioIconOriginal").spriteName = "page_off";
		return root;
	}

	/// <summary>A card log tab: the player's and the opponent's lists and the buttons between them.</summary>
	private static GameObject CardLogTab<T>(BattleLogWindow window, string name, out GameObject player, out GameObject enemy) where T : BattleLogTabCardLog
	{
		GameObject tab = PrefabBuilder.Child(window.gameObject, name);
		tab.AddComponent<UIPanel>();
		BattleLogTabCardLogManager sides = tab.AddComponent<BattleLogTabCardLogManager>();
		player = LogTab<T>(window, name + "Player").gameObject;
		enemy = LogTab<T>(window, name + "Enemy").gameObject;
		PrefabBuilder.Set(sides, "_playerPanel", player.GetComponent<UIPanel>());
		PrefabBuilder.Set(sides, "_enemyPanel", enemy.GetComponent<UIPanel>());
		PrefabBuilder.Fill(sides);
		return tab;
	}

	/// <summary>
	/// A tab of the log window: its panel, scroll view and grid, its lower line, and the window's
	/// panel and title it writes to; a play list's counts of the cards played (named to sort first
	/// in the grid it joins).
	/// </summary>
	private static T LogTab<T>(BattleLogWindow window, string name) where T : BattleLogTabBase
	{
		GameObject tab = PrefabBuilder.Child(window.gameObject, name);
		tab.AddComponent<UIPanel>();
		T log = tab.AddComponent<T>();
		log.BattleWindow = window.gameObject;
		log.MainPanel = window._mainPanel;
		log.MainPanelTitle = window._mainPanelTitle;
		log.ScrollView = tab.AddComponent<UIScrollView>();
		log.LogGrid = PrefabBuilder.Child<UIGrid>(tab, "LogGrid");
		PrefabBuilder.Fill(log);
		if (log is BattleLogTabPlayCardLog)
		{
			PrefabBuilder.Get<BattleLogTabPlayCardCounter>(log, "_cardCounter").name = "0";
		}
		return log;
	}

	private static DetailPanelControl DetailPanel(BattleUIContainer container, string name)
	{
		GameObject panel = BuildDetailPanel();
		panel.name = name;
		panel.transform.SetParent(container.transform, false);
		DetailPanelControl control = panel.GetComponent<DetailPanelControl>();
		PrefabBuilder.Set(control, "battleButtonControl", container.ButtonControl);
		return control;
	}

	/// <summary>
	/// A card's detail panel in battle: its screen anchor, its parts filled (the main panel and its
	/// window, the follower's and evolved side's panels with their lit frames, the evolve and fusion
	/// buttons, the evolve target's panel with its label and collider, the buffs' panel with its
	/// title and scroll view), and the pages of a follower, its evolved side and other cards (header,
	/// class background, name, class, cost and skill text in a scroll view, the other cards' page
	/// with its scroll bar).
	/// </summary>
	public static GameObject BuildDetailPanel()
	{
		GameObject root = new GameObject("DetailPanel");
		PrefabBuilder.Child<UIAnchor>(root, "AnchorL");
		DetailPanelControl control = root.AddComponent<DetailPanelControl>();
		PrefabBuilder.Fill(control, 0);
		PrefabBuilder.Child(PrefabBuilder.Get<GameObject>(control, "FollowerPanel"), "LightFrame");
		PrefabBuilder.Child(PrefabBuilder.Get<GameObject>(control, "EvoPanel"), "LightFrame");
		PrefabBuilder.Label(control.EvoTargetPanel, "Label");
		control.EvoTargetPanel.AddComponent<BoxCollider>();
		PrefabBuilder.Label(PrefabBuilder.Get<UISprite>(control, "_buffPanelSprite").gameObject, "TitleLabel");
		PrefabBuilder.Get<UIPanel>(control, "_buffContentsPanel").gameObject.AddComponent<UIScrollView>();
		foreach (string name in new[] { "_followerPanel", "_followerEvoPanel", "_nonFollowerPanel" })
		{
			GameObject page = PrefabBuilder.Child(root, name);
			UIScrollView scrollView = PrefabBuilder.Child<UIScrollView>(page, "ScrollView");
			PrefabBuilder.Child(page, "ScrollBar");
			PrefabBuilder.Set(control, name, new CardDetailBase.DetailPanelInfo
			{
				_root = page,
				_bg = PrefabBuilder.Child<UIWidget>(page, "Bg"),
				_logImage = PrefabBuilder.Texture(page, "LogImage"),
				_classBG = PrefabBuilder.Sprite(page, "ClassBG"),
				_nameLabel = PrefabBuilder.Label(page, "NameLabel"),
				_classLabel = PrefabBuilder.Label(page, "ClassLabel"),
				_costSprite = PrefabBuilder.Sprite(page, "CostSprite"),
				_costLabel = PrefabBuilder.Label(page, "CostLabel"),
				_scrollView = scrollView,
				_detailLabel = PrefabBuilder.Label(scrollView.gameObject, "DetailLabel"),
			});
		}
		return root;
	}
}
