using System;
using System.Reflection;
using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs of the story, its chapters and scenarios, the quests and the lottery, built in
/// code in their plainest working form. UIPrefabs registers them.
/// </summary>
public static class StoryPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "FirstTips", BuildFirstTips);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.AreaSelect, BuildAreaSelect);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Prologue, BuildPrologue);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Scenario, BuildScenario);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.LotteryPage, BuildLottery);
		PrefabBuilder.Provide("UI/layoutParts/RankWinnerRewardResultPanel", BuildRewardResultPanel);
		// a lottery box's opening (particles without art)
		PrefabBuilder.Provide("effect2d/cmn_arena_treasure_6", () => new GameObject("cmn_arena_treasure_6"));
		for (int id = 1; id <= 3; id++)
		{
			// a section map's effect (particles without art)
			string effectName = "scn_map_world_" + id;
			PrefabBuilder.Provide("effect2d/" + effectName, () => { GameObject effect = new GameObject(effectName); effect.AddComponent<ParticleSystem>(); return effect; });
		}
	}

	/// <summary>A screen: inactive (UIManager shows the copy it makes), a panel with its script, the script's parts filled.</summary>
	private static T View<T>(UIManager.ViewScene scene, int depth = 1) where T : UIBase
	{
		GameObject root = new GameObject(scene.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		T view = root.AddComponent<T>();
		PrefabBuilder.Fill(view, depth);
		return view;
	}

	/// <summary>A section's chapters: the chapter list with its original button, the map and the chapter's summary.</summary>
	public static GameObject BuildAreaSelect()
	{
		AreaSelectUI area = View<AreaSelectUI>(UIManager.ViewScene.AreaSelect);
		// the map and its icons are parts of plain classes the screen holds
		FillPlain(area.gameObject, PrefabBuilder.Get<AreaSelectBG>(area, "_BG"));
		FillPlain(area.gameObject, PrefabBuilder.Get<AreaSelectMapIcon>(area, "_mapIcon"));
		// a chapter's button: its name scrolls in a panel of its own
		ChapterSelectButton chapter = PrefabBuilder.Get<ChapterSelectButton>(area, "_chapterSelectButtonOriginal");
		PrefabBuilder.Fill(PrefabBuilder.Get<UIMarquee>(chapter, "_chapterNameMarquee"));
		// the chapter's rewards: the frame behind them
		PrefabBuilder.Child(PrefabBuilder.Get<AreaSelInfo>(area, "ClearPresentInfo").gameObject, "WakuBack");
		return area.gameObject;
	}

	/// <summary>
	/// The prologue of a class's first chapter: the background and its tap area, its effect (set
	/// up by its own script), the text typed out, the class's character and information, and the
	/// tap mark.
	/// </summary>
	public static GameObject BuildPrologue()
	{
		Prologue prologue = View<Prologue>(UIManager.ViewScene.Prologue);
		PrefabBuilder.Get<ParticleSystem>(prologue, "BgEffect").gameObject.AddComponent<EffectSetUp>();
		PrefabBuilder.Get<TypewriterEffect>(prologue, "m_PrologueTypeWriter").gameObject.AddComponent<UILabel>();
		return prologue.gameObject;
	}

	/// <summary>
	/// A chapter's scenario: its cameras, the background whose tap moves the scenario on, the
	/// roots of characters, effects and the ending, the fades, the message window (its text typed
	/// out), the buttons and the log and choice managers.
	/// </summary>
	public static GameObject BuildScenario()
	{
		ScenarioUI scenario = View<ScenarioUI>(UIManager.ViewScene.Scenario);
		ScenarioMessageWindow window = PrefabBuilder.Get<ScenarioMessageWindow>(scenario, "_messageWindow");
		UILabel message = PrefabBuilder.Get<UILabel>(window, "_messageLabel");
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<TypewriterEffect>(window, "_messageTypewriterEffect").gameObject);
		PrefabBuilder.Set(window, "_messageTypewriterEffect", message.gameObject.AddComponent<TypewriterEffect>());
		return scenario.gameObject;
	}

	/// <summary>
	/// The lottery: its campaign's texts and images, the grid of boxes copied from the original
	/// boxes (each with its texts, reward image and box image), the double chance's box and the
	/// mission boxes' list.
	/// </summary>
	public static GameObject BuildLottery()
	{
		Wizard.Lottery.LotteryPage lottery = View<Wizard.Lottery.LotteryPage>(UIManager.ViewScene.LotteryPage);
		foreach (string original in new[] { "_originalTreasureBox", "_originalTreasureBox2" })
		{
			PrefabBuilder.Fill(PrefabBuilder.Get<GameObject>(lottery, original).AddComponent<Wizard.Lottery.LotteryTreasureBox>());
		}
		PrefabBuilder.Fill(PrefabBuilder.Get<GameObject>(lottery, "_missionListTreasureBoxOriginal").AddComponent<Wizard.Lottery.LotteryMissionTreasureBox>());
		return lottery.gameObject;
	}

	/// <summary>A box's opening: its backdrop, window and box sprites and its message, on a panel of its own.</summary>
	public static GameObject BuildRewardResultPanel()
	{
		GameObject root = new GameObject("RankWinnerRewardResultPanel");
		root.AddComponent<UIPanel>();
		NguiObjs parts = root.AddComponent<NguiObjs>();
		parts.sprites = new[] { PrefabBuilder.Sprite(root, "Bg"), PrefabBuilder.Sprite(root, "Window"), PrefabBuilder.Sprite(root, "Box") };
		parts.labels = new[] { PrefabBuilder.Label(root, "Message") };
		return root;
	}

	/// <summary>
	/// Fills the serialized fields of a plain class a screen holds, as PrefabBuilder.Fill does a
	/// script's: an object, a part or a list of one part, each under a child of the screen.
	/// </summary>
	private static void FillPlain(GameObject parent, object holder)
	{
		foreach (FieldInfo field in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true) || field.GetValue(holder) != null && !(field.GetValue(holder) is UnityEngine.Object))
			{
				continue;
			}
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			object part;
			if (type == typeof(GameObject))
			{
				part = PrefabBuilder.Child(parent, field.Name);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				GameObject holderObj = new GameObject(field.Name);
				Component component = PrefabBuilder.Child(parent, field.Name).AddComponent(type);
				UnityEngine.Object.DestroyImmediate(holderObj);
				if (component is MonoBehaviour)
				{
					PrefabBuilder.Fill(component);
				}
				part = component;
			}
			else
			{
				continue;
			}
			if (field.FieldType.IsArray)
			{
				Array array = Array.CreateInstance(type, 1);
				array.SetValue(part, 0);
				part = array;
			}
			field.SetValue(holder, part);
		}
	}

	/// <summary>
	/// A first guide: its panel faded in by its tween, the image and text of a page, the mark of a
	/// next page, the mask, and the area whose tap turns the page.
	/// </summary>
	public static GameObject BuildFirstTips()
	{
		GameObject root = new GameObject("FirstTips");
		UIPanel panel = root.AddComponent<UIPanel>();
		TweenAlpha tween = root.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = FirstTips.TWEEN_ALPHA_TIME;
		FirstTips tips = root.AddComponent<FirstTips>();
		PrefabBuilder.Set(tips, "_panel", panel);
		PrefabBuilder.Set(tips, "m_TweenAlpha", tween);
		PrefabBuilder.Fill(tips);
		UIButton tapArea = PrefabBuilder.Button(root, "TapArea");
		EventDelegate.Add(tapArea.onClick, new EventDelegate(tips, "TipsClickCallBack"));
		return root;
	}
}
