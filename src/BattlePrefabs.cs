using UnityEngine;

/// <summary>
/// The battle's prefabs, built in code in their plainest working form: the host of the battle's
/// coroutines, and the battle view with its loader, its control and the turn end button, the life
/// pool icon, the deck card, the cameras and UI root the loader hands out, and a card's detail panel.
/// UIPrefabs registers them.
/// </summary>
public static class BattlePrefabs
{
	/// <summary>The prefab BattleCoroutine and EnemyAICoroutine make their host from.</summary>
	public const string BATTLE_COROUTINE_PATH = "Prefab/Game/_BattleCoroutine";
	/// <summary>The battle's start screen, which the battle view loads and the battle makes.</summary>
	public const string BATTLE_START_PATH = "Prefab/UI/BattleStart";

	public static void Register()
	{
		PrefabBuilder.Provide(BATTLE_COROUTINE_PATH, BuildBattleCoroutine);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Battle, BuildBattleView);
		PrefabBuilder.Provide(BATTLE_START_PATH, BuildBattleStart);
		PrefabBuilder.Provide(DetailPanelControl.PREFAB_PATH, BuildDetailPanel);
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
	/// own UI root with its battery mark, its buttons' control, the menu button and the card detail
	/// panels (the main one and the sub panel, their keyword buttons' control the UI root's).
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
		loader.m_MenuButton = PrefabBuilder.Button(loader.m_BattleUIContainer.gameObject, "MenuButton").gameObject;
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
