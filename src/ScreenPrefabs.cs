using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs of the screens my page opens (missions, presents, friends, profile, ranking,
/// story, arena and the rest), built in code in their plainest working form: the screen's
/// script with the objects its serialized fields name, and the rows its lists copy.
/// UIPrefabs registers them with the others.
/// </summary>
public static class ScreenPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Mission, BuildMission);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "OptionSetting", () => BuildSetting("OptionSetting"));
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "Setting", () => BuildSetting("Setting"));
		PrefabBuilder.Provide("UI/FilteringNtHonourSelection", () => Filled<FilteringNtHonourSelection>("FilteringNtHonourSelection").gameObject);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Mail, BuildMail);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Friend, BuildFriend);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Profile, BuildProfile);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Ranking, BuildRanking);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.StorySelectPage, BuildStorySelect);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.QuestSelectionPage, () => QuestPrefabs.CompleteQuestSelectionPage(View<QuestSelectionPage>(UIManager.ViewScene.QuestSelectionPage)).gameObject);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.TwoPick, BuildTwoPick);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Colosseum, () => ArenaPrefabs.CompleteColosseum(View<ColosseumUI>(UIManager.ViewScene.Colosseum, 7)).gameObject);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Guild, BuildGuild);
	}

	internal static GameObject BuildGuild()
	{
		return View<Guild>(UIManager.ViewScene.Guild).gameObject;
	}

	/// <summary>A screen: a panel with its script, the script's fields filled (count of each list).</summary>
	private static T View<T>(UIManager.ViewScene scene, int count = 1) where T : UIBase
	{
		// a screen stays inactive: UIManager shows the copy it makes
		T view = Filled<T>(scene.ToString(), count, false);
		view.gameObject.AddComponent<UIPanel>();
		return view;
	}

	/// <summary>
	/// A prefab of the script, its fields filled (count of each list): its parts as PrefabBuilder
	/// fills them, then what FillData gives the parts' scripts; active unless told otherwise.
	/// </summary>
	private static T Filled<T>(string name, int count = 1, bool active = true) where T : MonoBehaviour
	{
		// built inactive, its scripts waking once their fields are filled
		GameObject root = new GameObject(name);
		root.SetActive(false);
		T script = root.AddComponent<T>();
		PrefabBuilder.Fill(script, 1, count);
		// twice: the second time fills the scripts of the parts the first made
		for (int pass = 0; pass < 2; pass++)
		{
			foreach (MonoBehaviour part in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (part.GetType().Assembly == typeof(ScreenPrefabs).Assembly)
				{
					FillData(part, part.gameObject, script as UIBase);
				}
			}
		}
		InScrollViews(root);
		root.SetActive(active);
		return script;
	}

	/// <summary>Each wrapped list that has none scrolls in a scroll view of its own.</summary>
	internal static void InScrollViews(GameObject root)
	{
		foreach (UIWrapContent wrap in root.GetComponentsInChildren<UIWrapContent>(true))
		{
			if (wrap.GetComponentInParent<UIScrollView>() == null)
			{
				GameObject scrollView = PrefabBuilder.Child(wrap.transform.parent.gameObject, wrap.name + "ScrollView");
				scrollView.AddComponent<UIPanel>();
				scrollView.AddComponent<UIScrollView>();
				wrap.transform.parent = scrollView.transform;
			}
		}
	}

	/// <summary>
	/// Gives each serialized field still empty its value, as the prefab file would: the screen
	/// where the field names it, a screen inside the screen, an object or widget under the
	/// script's object, an object a slot of an array (one slot when the array is not sized), and
	/// for plain data an empty list or a new instance of the serializable class, its own fields
	/// filled in turn.
	/// </summary>
	private static void FillData(object target, GameObject owner, UIBase view, int level = 0)
	{
		for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true) || field.IsInitOnly || field.IsNotSerialized)
				{
					continue;
				}
				Type fieldType = field.FieldType;
				object value = field.GetValue(target);
				if (fieldType.IsArray)
				{
					Type element = fieldType.GetElementType();
					Array array = value as Array;
					if (array == null || array.Length == 0 && (IsPart(element) || IsData(element)))
					{
						array = Array.CreateInstance(element, IsPart(element) || IsData(element) ? 1 : 0);
						field.SetValue(target, array);
					}
					for (int i = 0; i < array.Length; i++)
					{
						object item = array.GetValue(i);
						if (IsPart(element) && item as UnityEngine.Object == null)
						{
							array.SetValue(MakePart(owner, field.Name + i, element), i);
						}
						else if (IsData(element) && level < 3)
						{
							if (item == null)
							{
								item = Activator.CreateInstance(element);
								array.SetValue(item, i);
							}
							FillData(item, owner, view, level + 1);
						}
					}
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
				{
					if (value as UnityEngine.Object != null)
					{
						continue;
					}
					if (fieldType.IsInstanceOfType(view))
					{
						// the screen a part of it names
						field.SetValue(target, view);
					}
					else if (typeof(UIBase).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && target == view)
					{
						// a screen inside the screen (a part shown over it)
						Component part = PrefabBuilder.Child(owner, field.Name).AddComponent(fieldType);
						PrefabBuilder.Fill(part, 0);
						field.SetValue(target, part);
					}
					else if (IsPart(fieldType) && !typeof(UIBase).IsAssignableFrom(fieldType))
					{
						field.SetValue(target, MakePart(owner, field.Name, fieldType));
					}
				}
				else if (value == null && fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
				{
					field.SetValue(target, Activator.CreateInstance(fieldType));
				}
				else if (IsData(fieldType) && level < 3)
				{
					if (value == null)
					{
						value = Activator.CreateInstance(fieldType);
						field.SetValue(target, value);
					}
					FillData(value, owner, view, level + 1);
				}
			}
		}
	}

	/// <summary>An object of the scene a prefab holds: an object, or a component that can be added.</summary>
	private static bool IsPart(Type type)
	{
		return type == typeof(GameObject) || type == typeof(Transform)
			|| typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
	}

	/// <summary>Plain serialized data: a class of the game marked serializable.</summary>
	private static bool IsData(Type type)
	{
		return type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(string)
			&& !type.IsArray && !type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null && type.Assembly == typeof(ScreenPrefabs).Assembly;
	}

	private static object MakePart(GameObject owner, string name, Type type)
	{
		if (type == typeof(GameObject))
		{
			return PrefabBuilder.Child(owner, name);
		}
		if (type == typeof(Transform))
		{
			return PrefabBuilder.Child(owner, name).transform;
		}
		if (type == typeof(UIButton))
		{
			UIButton button = PrefabBuilder.Button(owner, name);
			button.normalSprite = name;
			return button;
		}
		if (type == typeof(UILabel))
		{
			return PrefabBuilder.Label(owner, name);
		}
		if (type == typeof(UISprite))
		{
			return PrefabBuilder.Sprite(owner, name);
		}
		if (type == typeof(UITexture))
		{
			return PrefabBuilder.Texture(owner, name);
		}
		return PrefabBuilder.Child(owner, name).AddComponent(type);
	}

	/// <summary>A list's row: the labels, textures and buttons it shows, by index.</summary>
	internal static NguiObjs Row(NguiObjs row, int labels, int textures, int buttons)
	{
		row.labels = new UILabel[labels];
		for (int i = 0; i < labels; i++)
		{
			row.labels[i] = PrefabBuilder.Label(row.gameObject, "Label" + i);
		}
		row.textures = new UITexture[textures];
		for (int i = 0; i < textures; i++)
		{
			row.textures[i] = PrefabBuilder.Texture(row.gameObject, "Texture" + i);
		}
		row.buttons = new UIButton[buttons];
		for (int i = 0; i < buttons; i++)
		{
			row.buttons[i] = PrefabBuilder.Button(row.gameObject, "Button" + i);
		}
		return row;
	}

	/// <summary>
	/// The missions: a tab button and page a tab, the mission list with its row (retire and
	/// receive buttons) and the achievement list with its row (receive button), each on its tab's page.
	/// </summary>
	private static GameObject BuildMission()
	{
		Mission mission = View<Mission>(UIManager.ViewScene.Mission, 4);
		string[] lists = { "_missionList", "_achievementList" };
		for (int i = 0; i < lists.Length; i++)
		{
			string name = lists[i];
			MissionBase list = PrefabBuilder.Get<MissionBase>(mission, name);
			list.transform.parent = PrefabBuilder.Get<GameObject[]>(mission, "_tabPages")[i].transform;
			GameObject grid = PrefabBuilder.Child(list.gameObject, "Grid");
			grid.AddComponent<UIGrid>();
			list.ListItemObjs.transform.parent = grid.transform;
			Row(list.ListItemObjs, 3, 1, name == "_missionList" ? 2 : 1);
		}
		return mission.gameObject;
	}

	/// <summary>Adds the components to the object the field names.</summary>
	private static GameObject Add(Component component, string name, params Type[] components)
	{
		GameObject obj = PrefabBuilder.Get<GameObject>(component, name);
		foreach (Type type in components)
		{
			if (obj.GetComponent(type) == null)
			{
				obj.AddComponent(type);
			}
		}
		return obj;
	}

	/// <summary>The present box: the list with a present's row, and the received reward's row.</summary>
	private static GameObject BuildMail()
	{
		Mail mail = View<Mail>(UIManager.ViewScene.Mail);
		NguiObjs row = PrefabBuilder.Get<NguiObjs>(mail, "_presentRow");
		GameObject grid = PrefabBuilder.Child(mail.gameObject, "Grid");
		grid.AddComponent<UIGrid>();
		row.transform.parent = grid.transform;
		Row(row, 3, 1, 0).gameObject.AddComponent<TimeLeftUpdate>();
		Row(PrefabBuilder.Get<NguiObjs>(mail, "_receivedRow"), 1, 1, 0);
		return mail.gameObject;
	}

	/// <summary>
	/// The friends: the category menu, the list in its scroll view with its bar, the backdrop
	/// shown when the list is empty.
	/// </summary>
	internal static GameObject BuildFriend()
	{
		Wizard.UIFriend.Friend friend = View<Wizard.UIFriend.Friend>(UIManager.ViewScene.Friend);
		Add(friend, "NoneObject", typeof(UISprite));
		GameObject scrollView = Add(friend, "ScrollViewObject", typeof(UIPanel), typeof(UIScrollView));
		PrefabBuilder.Get<UIWrapContent>(friend, "WrapContents").transform.parent = scrollView.transform;
		Add(friend, "ScrollContentsObject", typeof(UISprite));
		GameObject bar = Add(friend, "ScrollBarObject", typeof(UIScrollBar), typeof(UIScrollBarWrapContent));
		PrefabBuilder.Sprite(bar, "Foreground");
		return friend.gameObject;
	}

	/// <summary>The object the field names made a part with the script, filled (a row a list copies).</summary>
	private static T Part<T>(Component owner, string name, UIBase view) where T : MonoBehaviour
	{
		T part = PrefabBuilder.Get<GameObject>(owner, name).AddComponent<T>();
		PrefabBuilder.Fill(part, 1);
		FillData(part, part.gameObject, view);
		return part;
	}

	/// <summary>The profile: its pages, and the row of a class's wins its list copies.</summary>
	internal static GameObject BuildProfile()
	{
		Wizard.UI.Profile.ProfileUI profile = View<Wizard.UI.Profile.ProfileUI>(UIManager.ViewScene.Profile);
		Part<Wizard.UI.Profile.ClassWinNumItem>(PrefabBuilder.Get<Component>(profile, "_classWinNumList"), "_partsWinNumItem", profile);
		Wizard.UI.Profile.NtProfileUI page = PrefabBuilder.Get<Wizard.UI.Profile.NtProfileUI>(profile, "_profileUI");
		Part<Wizard.UI.Profile.ClassWinNumItem>(page, "ItemClass", profile);
		page._skinSelectOriginal = ShopPrefabs.BuildSkinSelectList(page.gameObject);
		Add(page, "ItemTab", typeof(UISprite));
		Add(page, "ItemTabAll", typeof(UISprite));
		Add(page, "BtnMasterMenu", typeof(UISprite), typeof(UIButton));
		// a region of the region choice's pages: its name, image, check mark and button
		foreach (GameObject region in new[] { page.sexChooseObj.item1, page.sexChooseObj.item2, page.sexChooseObj.item3 })
		{
			PrefabBuilder.Label(region, "lable");
			PrefabBuilder.Child(region, "imgSelected");
			PrefabBuilder.Sprite(region, "img");
			PrefabBuilder.Button(region, "btn");
		}
		return profile.gameObject;
	}

	/// <summary>The rankings, normal and by class, each with its header, error message and row.</summary>
	private static GameObject BuildRanking()
	{
		Wizard.UI.Ranking.RankingUI ranking = View<Wizard.UI.Ranking.RankingUI>(UIManager.ViewScene.Ranking);
		foreach (string name in new[] { "_normalRankingCompo", "_classRankingCompo" })
		{
			Component list = PrefabBuilder.Get<Component>(ranking, name);
			// the term's backdrop, hidden where terms are not shown
			PrefabBuilder.Sprite(Part<Wizard.UI.Ranking.Header>(list, "_partsHeader", ranking).gameObject, "Sprite_Base");
			PrefabBuilder.Get<GameObject>(list, "_partsErrorMsg").AddComponent<UILabel>();
			Part<Wizard.UI.Ranking.RankingItem>(list, "_partsRankingItem", ranking);
		}
		return ranking.gameObject;
	}

	/// <summary>The story's sections: a table of section buttons a page, copied from the originals.</summary>
	private static GameObject BuildStorySelect()
	{
		StorySelectPage story = View<StorySelectPage>(UIManager.ViewScene.StorySelectPage);
		StorySectionBtn button = PrefabBuilder.Get<StorySectionBtn>(story, "_originalSectionBtn");
		button.gameObject.AddComponent<BoxCollider>();
		return story.gameObject;
	}

	/// <summary>
	/// Take two's class choice (of take two or of the colosseum) in its prefab: its title and three
	/// classes (name, leader, icon); the view it was filled from is left to the caller to destroy.
	/// </summary>
	internal static TwoPickClassSelectView TwoPickClassSelect(GameObject classSelectPrefab)
	{
		TwoPickClassSelectView classSelect = Filled<TwoPickClassSelectView>("ClassSelectView", Wizard.TwoPickClassSelectBase.CLASS_MAX);
		// the class choice is made from its prefab when the screen starts
		foreach (Transform part in classSelect.transform.Cast<Transform>().ToList())
		{
			part.parent = classSelectPrefab.transform;
		}
		TwoPickClassSelectView view = classSelectPrefab.AddComponent<TwoPickClassSelectView>();
		view.TitleObj = Row(classSelect.TitleObj, 2, 1, 0);
		view.ClassObjs = classSelect.ClassObjs.Select(c => Row(c, 2, 1, 0)).ToArray();
		foreach (NguiObjs classObj in view.ClassObjs)
		{
			// each class fades in by a panel of its own
			classObj.gameObject.AddComponent<UIPanel>();
			classObj.sprites = new[] { PrefabBuilder.Sprite(classObj.gameObject, "Icon") };
		}
		view.ChoiceBaseObject = classSelect.ChoiceBaseObject;
		view.ChoiceClassInfoLabel = classSelect.ChoiceClassInfoLabel;
		view.DecideButton = classSelect.DecideButton;
		view.ImageButton = classSelect.ImageButton;
		return classSelect;
	}

	/// <summary>Take two: the class choice's view with its title and three classes (name, leader, icon).</summary>
	private static GameObject BuildTwoPick()
	{
		TwoPickUI twoPick = View<TwoPickUI>(UIManager.ViewScene.TwoPick);
		TwoPickClassSelectView classSelect = TwoPickClassSelect(PrefabBuilder.Get<GameObject>(twoPick, "_classSelectPrefab"));
		UnityEngine.Object.DestroyImmediate(classSelect.gameObject);
		ArenaPrefabs.CompleteTwoPick(twoPick);
		TwoPickPrefabs.CompleteLobby(twoPick);
		return twoPick.gameObject;
	}

	/// <summary>The settings: the scroll view the items go in, and an item of each kind it copies.</summary>
	private static GameObject BuildSetting(string name)
	{
		Wizard.Dialog.Setting.SettingBase setting = Filled<Wizard.Dialog.Setting.SettingBase>(name);
		Part<Wizard.Dialog.Setting.ItemToggle>(setting, "m_itemToggle", null);
		Wizard.Dialog.Setting.ItemSlider slider = Part<Wizard.Dialog.Setting.ItemSlider>(setting, "m_itemSlider", null);
		// the slider's thumb drags the scroll view too
		PrefabBuilder.Child<UIDragScrollView>(PrefabBuilder.Get<UISlider>(slider, "m_slider").gameObject, "Thumb");
		Part<Wizard.Dialog.Setting.ItemGrid>(setting, "m_itemGrid", null);
		Part<Wizard.Dialog.Setting.ItemLabel>(setting, "m_itemLabel", null);
		Part<Wizard.Dialog.Setting.ItemButton>(setting, "m_itemButton", null);
		Part<Wizard.Dialog.Setting.ItemSelect>(setting, "_itemSelect", null);
		return setting.gameObject;
	}
}
