using UnityEngine;

/// <summary>
/// The battle's prefabs, built in code in their plainest working form: the host of the battle's
/// coroutines, and the battle view with its loader, its control and the turn end button, the life
/// pool icon, the deck card, the cameras and UI root the loader hands out. UIPrefabs registers them.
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
	/// own UI root with its battery mark.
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
}
