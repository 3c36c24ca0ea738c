using UnityEngine;
using Wizard;

/// <summary>
/// The UI prefabs the game loads from Resources, built in code in their plainest working form:
/// the objects their scripts look up or bind, with blank placeholders where art would be.
/// UIManager registers them when it wakes.
/// </summary>
public static class UIPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "DialogBase", BuildDialogBase);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + InputDialog.PREFAB_NAME, InputDialog.BuildPrefab);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + RewardBase.PREFAB_NAME, RewardBase.BuildPrefab);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "DrumrollDialog", BuildDrumrollDialog);
		NetworkBattlePrefabs.Register();
		ShopPrefabs.Register();
		UIViewPrefabs.Register();
		ScreenPrefabs.Register();
		SocialPrefabs.Register();
		BattlePrefabs.Register();
		BattlePanelPrefabs.Register();
		TutorialPrefabs.Register();
		PracticePrefabs.Register();
		ArenaPrefabs.Register();
		StoryPrefabs.Register();
		SettingsPrefabs.Register();
		GuidePrefabs.Register();
		BattlePassPrefabs.Register();
		QuestPrefabs.Register();
		SealedPrefabs.Register();
		RoomPrefabs.Register();
		ColosseumPrefabs.Register();
		ReplayPrefabs.Register();
		OfflineTournamentPrefabs.Register();
		OcWatchPrefabs.Register();
		OcSchedulePrefabs.Register();
		GatheringPrefabs.Register();
		ActivityPrefabs.Register();
		MyScreensPrefabs.Register();
		ShareEventPrefabs.Register();
		RankMatchPrefabs.Register();
		ScreenDialogPrefabs.Register();
		ClassInfomationPrefabs.Register();
		RecoveryPrefabs.Register();
	}

	/// <summary>
	/// The dialog: its window, title, text in a scroll view, up to four buttons with their
	/// labels, icons and selection marks, the close button, the contact and web view back
	/// buttons, and the dark backdrop it copies behind itself.
	/// </summary>
	public static GameObject BuildDialogBase()
	{
		GameObject root = new GameObject("DialogBase");
		root.AddComponent<UIPanel>();
		DialogBase dialog = root.AddComponent<DialogBase>();

		UISprite window = PrefabBuilder.Sprite(root, "WindowSprite", 624, 360);
		// a list shown in the dialog drags its scroll view from the window
		window.gameObject.AddComponent<UIDragScrollView>();
		PrefabBuilder.Set(dialog, "WindowSprite", window);

		GameObject titleObjs = PrefabBuilder.Child(root, "TitleObjs");
		PrefabBuilder.Set(dialog, "TitleObjs", titleObjs);
		PrefabBuilder.Set(dialog, "titleLabel", PrefabBuilder.Label(titleObjs, "TitleLabel"));
		PrefabBuilder.Set(dialog, "subTitleLeftLabel", PrefabBuilder.Label(titleObjs, "SubTitleLeftLabel"));
		PrefabBuilder.Set(dialog, "titleLine", PrefabBuilder.Sprite(root, "TitleLine", 600, 2));
		PrefabBuilder.Set(dialog, "buttonLine", PrefabBuilder.Sprite(root, "ButtonLine", 600, 2));

		UIButton close = PrefabBuilder.Button(root, "CloseButton");
		PrefabBuilder.Set(dialog, "CloseButton", close);
		GameObject closeSelect = PrefabBuilder.Child(close.gameObject, "Select");
		closeSelect.SetActive(false);
		PrefabBuilder.Set(dialog, "_closeButtonSelect", closeSelect);

		// 文言のスクロール
		GameObject scroll = PrefabBuilder.Child(root, "ScrollView");
		UIPanel scrollPanel = scroll.AddComponent<UIPanel>();
		UIScrollView scrollView = scroll.AddComponent<UIScrollView>();
		PrefabBuilder.Set(dialog, "scrollView", scrollView);
		PrefabBuilder.Set(dialog, "scrollRect", scrollPanel);
		UILabel detail = PrefabBuilder.Label(scroll, "DetailMsg");
		PrefabBuilder.Set(dialog, "DetailMsg", detail);
		UISlider scrollBar = PrefabBuilder.Child<UISlider>(root, "ScrollBar");
		UIWidget scrollBarRect = scrollBar.gameObject.AddComponent<UIWidget>();
		PrefabBuilder.Set(dialog, "vScrollBar", scrollBar);
		scrollView.verticalScrollBar = scrollBar;
		PrefabBuilder.Set(dialog, "scrollBarRect", scrollBarRect);

		GameObject buttonBase = PrefabBuilder.Child(root, "ButtonBase");
		PrefabBuilder.Set(dialog, "ButtonBase", buttonBase);
		UISprite[] icons = new UISprite[4];
		for (int i = 1; i <= 4; i++)
		{
			UIButton button = PrefabBuilder.Button(buttonBase, "Button" + i);
			PrefabBuilder.Set(dialog, "button" + i, button);
			PrefabBuilder.Set(dialog, "button" + i + "_Label", button.GetComponentInChildren<UILabel>());
			GameObject select = PrefabBuilder.Child(button.gameObject, "Select");
			select.SetActive(false);
			PrefabBuilder.Set(dialog, "_button" + i + "Select", select);
			icons[i - 1] = PrefabBuilder.Sprite(button.gameObject, "Icon", 40, 40);
			icons[i - 1].gameObject.SetActive(false);
		}
		PrefabBuilder.Set(dialog, "_buttonIcon", icons);

		UIButton contact = PrefabBuilder.Button(root, "ContactButton");
		contact.gameObject.SetActive(false);
		PrefabBuilder.Set(dialog, "contactButton", contact);
		PrefabBuilder.Set(dialog, "contactButton_Label", contact.GetComponentInChildren<UILabel>());
		UIButton webviewBack = PrefabBuilder.Button(root, "WebviewBackButton");
		webviewBack.gameObject.SetActive(false);
		PrefabBuilder.Set(dialog, "webviewBackButton", webviewBack);
		UIButton backWeb = PrefabBuilder.Button(root, "BackWebButton");
		backWeb.gameObject.SetActive(false);
		PrefabBuilder.Set(dialog, "_backWebButton", backWeb.gameObject);

		// 開く間の入力をふさぐ
		UISprite blocker = PrefabBuilder.Sprite(root, "Collider", 624, 360);
		blocker.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(dialog, "_collider", blocker.gameObject);

		PrefabBuilder.Set(dialog, "backViewOriginal", BuildBackView());
		return root;
	}

	/// <summary>
	/// The dark backdrop behind a dialog, over the whole screen; a tap on it closes the dialog.
	/// </summary>
	private static GameObject BuildBackView()
	{
		GameObject back = new GameObject("BackView");
		back.AddComponent<UIPanel>();
		NguiObjs objs = back.AddComponent<NguiObjs>();
		UISprite shade = PrefabBuilder.Sprite(back, "Shade", 1280, 720);
		shade.color = Color.black;
		shade.gameObject.AddComponent<BoxCollider>();
		objs.sprites = new UISprite[] { shade };
		return back;
	}

	/// <summary>
	/// The drum roll dialog's content: the picker.
	/// </summary>
	public static GameObject BuildDrumrollDialog()
	{
		GameObject root = new GameObject("DrumrollDialog");
		DrumrollDialog dialog = root.AddComponent<DrumrollDialog>();
		PrefabBuilder.Set(dialog, "_drumroll", UtilityDrumrollScroll.BuildPrefab(root));
		return root;
	}
}
