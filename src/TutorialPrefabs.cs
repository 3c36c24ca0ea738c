using UnityEngine;

/// <summary>
/// The tutorial battles' prefabs, built in code in their plainest working form: the skip button,
/// the drag and drop hint, the pop-ups' bodies, the praise effect and the player's status panel.
/// UIPrefabs registers them.
/// </summary>
public static class TutorialPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide("Prefab/UI/Tutorial/BtnSkipTutorial", BuildTutorialSkipButton);
		PrefabBuilder.Provide("Prefab/UI/Tutorial/DragAndDropText", BuildDragAndDropText);
		PrefabBuilder.Provide("Prefab/UI/StatusPanelP", BuildPlayerStatusPanel);
		// the tutorial's praise when an action is done (its effect listed with the guides' effects)
		PrefabBuilder.Provide("effect2d/cmn_tutorial_nice_1", BuildTutorialNice);
		// the eighth class's first section map changes its look at a later chapter (particles without art)
		PrefabBuilder.Provide("effect2d/scn_map_change_1", () => { GameObject effect = new GameObject("scn_map_change_1"); effect.AddComponent<ParticleSystem>(); return effect; });
		foreach (Wizard.TutorialData.POPUP_TYPE type in System.Enum.GetValues(typeof(Wizard.TutorialData.POPUP_TYPE)))
		{
			string name = type.ToString();
			PrefabBuilder.Provide("Prefab/UI/Tutorial/" + name, () => BuildTutorialPopup(name));
		}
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

	/// <summary>
	/// The player's status panel with its PP panel (its icon under it) alone, which the first tutorial
	/// raises above its pop-ups. Its script's start lays out the drawn parts, left out here: the
	/// panel stays hidden.
	/// </summary>
	public static GameObject BuildPlayerStatusPanel()
	{
		GameObject root = new GameObject("StatusPanelP");
		GameObject pp = PrefabBuilder.Child(root, "PPPanel");
		PrefabBuilder.Child(pp, "PPIcon");
		PrefabBuilder.Set(root.AddComponent<PlayerStatusPanelControl>(), "PPPanel", pp);
		root.SetActive(false);
		return root;
	}
}
