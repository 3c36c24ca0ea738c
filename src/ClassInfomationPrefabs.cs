using UnityEngine;

/// <summary>
/// The battle's class information panels, built in code in their plainest working form: each
/// class's panel (ClassInfomationUIBase's kinds), a badge that takes presses with the labels and
/// marks its script sets, the hand count each side's first panel makes, and the alert,
/// spellboost count and royal icon they load. UIPrefabs registers them.
/// </summary>
public static class ClassInfomationPrefabs
{
	/// <summary>A class's panel: the path ends in its class id.</summary>
	public const string PANEL_PATH = "UI/Battle/ClassInfomation_";
	public const string HAND_COUNT_PATH = "UI/Battle/HandCount";
	public const string ALERT_PATH = "UI/Battle/ClassInfomationAlert";
	public const string SPELL_BOOST_COUNT_PATH = "UI/Battle/SpellBoostCount";
	public const string ROYAL_ICON_PATH = "UI/Battle/RoyalIcon";

	public static void Register()
	{
		// elf: the cards played this turn; royal, witch, bishop: the class's word; necromancer: the cemetery's count
		PrefabBuilder.Provide(PANEL_PATH + 1, () => BuildPanel(1, "Label"));
		PrefabBuilder.Provide(PANEL_PATH + 2, () => BuildPanel(2, "Label"));
		PrefabBuilder.Provide(PANEL_PATH + 3, () => BuildPanel(3, "Label"));
		PrefabBuilder.Provide(PANEL_PATH + 5, () => BuildPanel(5, "Label_1"));
		PrefabBuilder.Provide(PANEL_PATH + 7, () => BuildPanel(7, "Label"));
		// dragon and vampire: the word, the count left until it opens, the chain and the gauge's mark
		PrefabBuilder.Provide(PANEL_PATH + 4, () => BuildPanel(4, "Label_1", "Label_2", "ChainSprite", "PPSprite"));
		PrefabBuilder.Provide(PANEL_PATH + 6, () => BuildPanel(6, "Label_1", "Label_2", "ChainSprite", "HealthSprite"));
		// nemesis: the word on its panel on (resonance) and on its panel off
		PrefabBuilder.Provide(PANEL_PATH + 8, () =>
		{
			GameObject root = BuildPanel(8);
			PrefabBuilder.Label(PrefabBuilder.Child(root, "On"), "Label_1");
			PrefabBuilder.Label(PrefabBuilder.Child(root, "Off"), "Label_1");
			return root;
		});
		PrefabBuilder.Provide(HAND_COUNT_PATH, BuildHandCount);
		// loaded with the panels: the alert a press shows (its sprite, collider and text), the witch's count
		// and the royal's tribe icon on a card
		PrefabBuilder.Provide(ALERT_PATH, () =>
		{
			GameObject root = new GameObject("ClassInfomationAlert");
			root.AddComponent<UISprite>();
			root.AddComponent<BoxCollider>();
			PrefabBuilder.Label(root, "Label");
			return root;
		});
		PrefabBuilder.Provide(SPELL_BOOST_COUNT_PATH, () =>
		{
			GameObject root = new GameObject("SpellBoostCount");
			PrefabBuilder.Label(root, "Label");
			return root;
		});
		PrefabBuilder.Provide(ROYAL_ICON_PATH, () =>
		{
			GameObject root = new GameObject("RoyalIcon");
			PrefabBuilder.Sprite(root, "Icon");
			return root;
		});
	}

	/// <summary>A class's panel: the badge's sprite, collider and button, with the parts named (a sprite for a name ending in Sprite, else a label).</summary>
	public static GameObject BuildPanel(int classId, params string[] parts)
	{
		GameObject root = new GameObject("ClassInfomation_" + classId);
		UISprite badge = root.AddComponent<UISprite>();
		badge.width = 140;
		badge.height = 60;
		root.AddComponent<BoxCollider>();
		root.AddComponent<WizardUIButton>();
		foreach (string part in parts)
		{
			if (part.EndsWith("Sprite"))
			{
				PrefabBuilder.Sprite(root, part);
			}
			else
			{
				PrefabBuilder.Label(root, part);
			}
		}
		return root;
	}

	/// <summary>The hand count: its number, the icon behind it, and the ranked battle's activity picture.</summary>
	public static GameObject BuildHandCount()
	{
		GameObject root = new GameObject("HandCount");
		PrefabBuilder.Label(root, "Label");
		PrefabBuilder.Sprite(root, "Icon");
		PrefabBuilder.Texture(root, "TextureActivity");
		return root;
	}
}
