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
		PrefabBuilder.Provide("Prefab/UI/Tutorial/BtnSkipTutorial", BuildTutorialSkipButton);
		PrefabBuilder.Provide("Prefab/UI/Tutorial/DragAndDropText", BuildDragAndDropText);
		// the tutorial's praise when an action is done (its effect listed with the guides' effects)
		PrefabBuilder.Provide("effect2d/cmn_tutorial_nice_1", BuildTutorialNice);
		foreach (Wizard.TutorialData.POPUP_TYPE type in System.Enum.GetValues(typeof(Wizard.TutorialData.POPUP_TYPE)))
		{
			string name = type.ToString();
			PrefabBuilder.Provide("Prefab/UI/Tutorial/" + name, () => BuildTutorialPopup(name));
		}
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
	/// own UI root with its battery mark, its buttons' control and the menu button.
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

	/// <summary>A tutorial battle's skip button, anchored to the UI's camera.</summary>
	public static GameObject BuildTutorialSkipButton()
	{
		GameObject root = new GameObject("BtnSkipTutorial");
		root.AddComponent<UIButton>();
		root.AddComponent<BoxCollider>();
		root.AddComponent<UIAnchor>();
		PrefabBuilder.Label(root, "Label");
		return root;
	}

	/// <summary>A tutorial battle's drag and drop hint: its label, anchored to the UI's camera.</summary>
	public static GameObject BuildDragAndDropText()
	{
		GameObject root = new GameObject("DragAndDropText");
		root.AddComponent<UIAnchor>();
		PrefabBuilder.Label(root, "Label");
		return root;
	}

	/// <summary>
	/// A tutorial pop-up's body, put into its dialog: its picture (the first texture) and its
	/// texts (the labels, the first to the third), as NguiObjs hands them to the battle.
	/// </summary>
	public static GameObject BuildTutorialPopup(string name)
	{
		GameObject root = new GameObject(name);
		NguiObjs nguis = root.AddComponent<NguiObjs>();
		nguis.textures = new[] { PrefabBuilder.Texture(root, "Texture") };
		nguis.labels = new[] { PrefabBuilder.Label(root, "Text1"), PrefabBuilder.Label(root, "Text2"), PrefabBuilder.Label(root, "Text3") };
		return root;
	}

	/// <summary>A tutorial battle's praise: its label, which fades and grows in, shown for a second.</summary>
	public static GameObject BuildTutorialNice()
	{
		GameObject root = new GameObject("cmn_tutorial_nice_1");
		UILabel label = PrefabBuilder.Label(root, "Label");
		label.gameObject.AddComponent<TweenAlpha>();
		label.gameObject.AddComponent<TweenScale>();
		// its particle's second ends the effect
		ParticleSystem.MainModule main = root.AddComponent<ParticleSystem>().main;
		main.loop = false;
		main.duration = 1f;
		return root;
	}
}
