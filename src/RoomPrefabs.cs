using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

/// <summary>
/// The room (private match) built in code in its plainest working form: the room view, whose root
/// holds the room of one deck (Bo1) and the room of several decks (Bo3, Bo5), each with the owner's
/// and the opponent's displays, and the rule select window of the room's creation.
/// </summary>
public static class RoomPrefabs
{
	/// <summary>The room's backdrop (RoomBase's), its picture's size and its effect.</summary>
	private const string BG_IMAGE = "bg_mausoleum_1_1";
	private const int BG_WIDTH = 2048;
	private const int BG_HEIGHT = 1024;
	private const string BG_EFFECT = "scn_bg_mausoleum_1";

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Room, BuildRoom);
		PrefabBuilder.Provide(RoomRuleSelectDialog.ROOM_PREFAB_PATH_BASE_RULE, () => PrefabBuilder.Filled<RoomRuleSelectDialog>("RoomRuleSelectWindow"));
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "IdInput", BuildIdInput);
	}

	/// <summary>The battle page's offline room buttons, each a button of its own (its sprite and label).</summary>
	public static void AddBattlePageParts(MyPageItemBattle page)
	{
		foreach (string name in new[] { "_offlineCreateButton", "_offlineJoinButton", "_offlineWatchButton" })
		{
			Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(page, name));
			PrefabBuilder.Set(page, name, PrefabBuilder.Button(page.gameObject, name).gameObject);
		}
		OfflineTournamentPrefabs.AddBattlePageParts(page);
	}

	/// <summary>The digits a room's id has (the battle page's id input's).</summary>
	private const int ROOM_ID_DIGITS = 5;

	/// <summary>
	/// The id input of a dialog: a button of each digit (named by its digit, which a tap types),
	/// the clear and paste buttons, and the id's digits, a label each, as one layout.
	/// </summary>
	private static GameObject BuildIdInput()
	{
		GameObject root = new GameObject("IdInput");
		root.AddComponent<UIPanel>();
		IDInput input = root.AddComponent<IDInput>();
		GameObject pad = PrefabBuilder.Child(root, "Pad");
		UIButton[] digits = new UIButton[10];
		for (int i = 0; i < digits.Length; i++)
		{
			digits[i] = PrefabBuilder.Button(pad, i.ToString(), i.ToString());
		}
		PrefabBuilder.Set(input, "m_InputBtns", digits);
		// a layout for the room's id and one for a replay's code (ReplayDialog's input of 6)
		IDInput.LayoutSet[] layouts = new IDInput.LayoutSet[2];
		int[] counts = { ROOM_ID_DIGITS, 6 };
		for (int l = 0; l < layouts.Length; l++)
		{
			IDInput.LayoutSet layout = new IDInput.LayoutSet();
			layout._root = PrefabBuilder.Child(root, l == 0 ? "Digits" : "Digits" + counts[l]);
			layout._label = new UILabel[counts[l]];
			for (int i = 0; i < layout._label.Length; i++)
			{
				layout._label[i] = PrefabBuilder.Label(layout._root, "Digit" + i, "_");
			}
			layouts[l] = layout;
		}
		PrefabBuilder.Set(input, "_layoutSet", layouts);
		PrefabBuilder.Fill(input);
		// the dialog it is put in is set by who makes it, not part of the input
		Object.DestroyImmediate(input._CurrentDialogBase.gameObject);
		input._CurrentDialogBase = null;
		return root;
	}

	/// <summary>The room view: its root and the room of one deck it puts under itself.</summary>
	private static GameObject BuildRoom()
	{
		GameObject root = new GameObject(UIManager.ViewScene.Room.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		RoomRoot room = root.AddComponent<RoomRoot>();
		PrefabBuilder.Set(room, "_roomSingleDeckPrefab", BuildBo1());
		PrefabBuilder.Set(room, "_roomMultiDeckPrefab", BuildMultiDeck());
		PrefabBuilder.Set(room, "_roomMutliDeckBanPrefab", BuildMultiDeckBan());
		PrefabBuilder.Set(room, "_roomTwoPickPrefab", RoomTwoPickPrefabs.BuildRoom());
		ProvideBackdrop();
		return root;
	}

	/// <summary>The room's backdrop: its picture, blank, and its effect, an object without art.</summary>
	public static void ProvideBackdrop()
	{
		Cute.ResourcesManager resources = Cute.Toolbox.ResourcesManager;
		Resources.Provide(resources.GetAssetTypePath(BG_IMAGE, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, false), () => new Texture2D(BG_WIDTH, BG_HEIGHT));
		PrefabBuilder.Provide(resources.GetAssetTypePath(BG_EFFECT, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false), () => new GameObject(BG_EFFECT));
	}

	/// <summary>The room of one deck: its ready buttons, room id, deck button and the players' displays.</summary>
	private static GameObject BuildBo1()
	{
		GameObject root = new GameObject("RoomBo1");
		RoomBo1UI room = root.AddComponent<RoomBo1UI>();
		PrefabBuilder.Set(room, "_playerDisplayPrefab", PrefabBuilder.Filled<RoomSingleDeckPlayerDisplay>("PlayerDisplay"));
		// the opponent's display is marked as the enemy's (its name, friend mark and label are the opponent's)
		GameObject enemy = PrefabBuilder.Filled<RoomSingleDeckPlayerDisplay>("EnemyDisplay");
		PrefabBuilder.Set(enemy.GetComponent<RoomSingleDeckPlayerDisplay>(), "_isEnemy", true);
		PrefabBuilder.Set(room, "_enemyDisplayPrefab", enemy);
		// a convention's or gathering's room shows the opponent on a display of its own, built alike
		GameObject conventionEnemy = PrefabBuilder.Filled<RoomSingleDeckPlayerDisplay>("ConventionEnemyDisplay");
		PrefabBuilder.Set(conventionEnemy.GetComponent<RoomSingleDeckPlayerDisplay>(), "_isEnemy", true);
		PrefabBuilder.Set(room, "_conventionEnemyDisplayPrefab", conventionEnemy);
		// a watcher sees the owner and the guest on displays of their own, the guest's as the opponent's
		PrefabBuilder.Set(room, "_watchPlayerDisplayPrefab", PrefabBuilder.Filled<RoomSingleDeckPlayerDisplay>("WatchOwnerDisplay"));
		GameObject watchGuest = PrefabBuilder.Filled<RoomSingleDeckPlayerDisplay>("WatchGuestDisplay");
		PrefabBuilder.Set(watchGuest.GetComponent<RoomSingleDeckPlayerDisplay>(), "_isEnemy", true);
		PrefabBuilder.Set(room, "_watchEnemyDisplayPrefab", watchGuest);
		PrefabBuilder.Set(room, "_CardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
		PrefabBuilder.Set(room, "_DeckViewPrefab", ShopPrefabs.BuildPart<UICardList>().gameObject);
		// the ready and cancel buttons, and the deck button, are buttons with their labels
		GameObject readyRoot = PrefabBuilder.Child(root, "ReadyButtons");
		PrefabBuilder.Set(room, "m_btnReady", PrefabBuilder.Button(readyRoot, "m_btnReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "m_btnCancelReady", PrefabBuilder.Button(readyRoot, "m_btnCancelReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "_deckButton", PrefabBuilder.Button(root, "_deckButton").gameObject);
		PrefabBuilder.Fill(room);
		return root;
	}

	/// <summary>
	/// The room of several decks: the players' displays (a deck slot a deck the rule asks for), the
	/// deck set, rematch, ready and cancel buttons, and the panel shown once the room is set up.
	/// </summary>
	private static GameObject BuildMultiDeck()
	{
		GameObject root = new GameObject("RoomMultiDeck");
		RoomMultiDeckUI room = root.AddComponent<RoomMultiDeckUI>();
		PrefabBuilder.Set(room, "_roomMultiDeckPlayeryPrefab", BuildMultiDeckDisplay("PlayerDisplay", false));
		PrefabBuilder.Set(room, "_roomMultiDeckEnemyPrefab", BuildMultiDeckDisplay("EnemyDisplay", true));
		PrefabBuilder.Set(room, "_roomMultiDeckWatchOwnerPrefab", BuildMultiDeckDisplay("WatchOwnerDisplay", false));
		PrefabBuilder.Set(room, "_roomMultiDeckWatchGuestPrefab", BuildMultiDeckDisplay("WatchGuestDisplay", true));
		PrefabBuilder.Set(room, "_CardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
		PrefabBuilder.Set(room, "_DeckViewPrefab", ShopPrefabs.BuildPart<UICardList>().gameObject);
		GameObject readyRoot = PrefabBuilder.Child(root, "ReadyButtons");
		PrefabBuilder.Set(room, "m_btnReady", PrefabBuilder.Button(readyRoot, "m_btnReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "m_btnCancelReady", PrefabBuilder.Button(readyRoot, "m_btnCancelReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "_deckSetButton", PrefabBuilder.Button(root, "_deckSetButton"));
		PrefabBuilder.Set(room, "_rematchButton", PrefabBuilder.Button(root, "_rematchButton").gameObject);
		PrefabBuilder.Set(room, "_panel", PrefabBuilder.Child<UIPanel>(root, "_panel"));
		PrefabBuilder.Fill(room);
		return root;
	}

	/// <summary>
	/// The room of several decks with a ban: the players' displays (a deck slot a deck the rule asks
	/// for, the banned one marked), the deck set, ban, rematch, ready and cancel buttons, and the
	/// ban's confirmation (the banned deck's slot).
	/// </summary>
	private static GameObject BuildMultiDeckBan()
	{
		GameObject root = new GameObject("RoomMultiDeckBan");
		RoomMultiDeckBanUI room = root.AddComponent<RoomMultiDeckBanUI>();
		PrefabBuilder.Set(room, "_roomMultiDeckPlayerPrefab", BuildBanDisplay("PlayerDisplay", false));
		PrefabBuilder.Set(room, "_roomMultiDeckEnemyPrefab", BuildBanDisplay("EnemyDisplay", true));
		PrefabBuilder.Set(room, "_roomMultiDeckPlayerWatchPrefab", BuildBanDisplay("WatchPlayerDisplay", false));
		PrefabBuilder.Set(room, "_roomMultiDeckEnemyWatchPrefab", BuildBanDisplay("WatchEnemyDisplay", true));
		PrefabBuilder.Set(room, "_CardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
		PrefabBuilder.Set(room, "_DeckViewPrefab", ShopPrefabs.BuildPart<UICardList>().gameObject);
		GameObject readyRoot = PrefabBuilder.Child(root, "ReadyButtons");
		PrefabBuilder.Set(room, "m_btnReady", PrefabBuilder.Button(readyRoot, "m_btnReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "m_btnCancelReady", PrefabBuilder.Button(readyRoot, "m_btnCancelReady").GetComponent<UISprite>());
		foreach (string name in new[] { "_deckSetButton", "_banButton", "_reMatchButton" })
		{
			PrefabBuilder.Set(room, name, PrefabBuilder.Button(root, name));
		}
		GameObject confirm = new GameObject("BanConfirm");
		RoomMultiDeckBanConfirmDialog dialog = confirm.AddComponent<RoomMultiDeckBanConfirmDialog>();
		PrefabBuilder.Set(dialog, "_deckDisplay", BuildDeckSlot(confirm));
		PrefabBuilder.Set(room, "_confirmDialogPrefab", confirm);
		PrefabBuilder.Fill(room);
		return root;
	}

	/// <summary>A player's display in the room of several decks with a ban: its deck slot (copied once a deck the rule asks for) whose mark shows the banned deck.</summary>
	private static GameObject BuildBanDisplay(string name, bool isEnemy)
	{
		GameObject root = new GameObject(name);
		RoomMultiDeckBanPlayerDisplay display = root.AddComponent<RoomMultiDeckBanPlayerDisplay>();
		PrefabBuilder.Set(display, "_deckDisplayOriginal", BuildDeckSlot(PrefabBuilder.Child(root, "Decks")));
		PrefabBuilder.Set(display, "_isEnemy", isEnemy);
		PrefabBuilder.Fill(display);
		// no picture of the room's code (the display makes one only where it has its texture)
		Object.DestroyImmediate(PrefabBuilder.Get<UITexture>(display, "TextureQRCode").gameObject);
		PrefabBuilder.Set(display, "TextureQRCode", null);
		return root;
	}

	/// <summary>A deck slot of a room of several decks: its buttons, labels and collider.</summary>
	private static RoomDeckDisplay BuildDeckSlot(GameObject parent)
	{
		RoomDeckDisplay deck = PrefabBuilder.Child<RoomDeckDisplay>(parent, "Deck");
		deck.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(deck, "_collider", deck.GetComponent<BoxCollider>());
		PrefabBuilder.Fill(deck);
		return deck;
	}

	/// <summary>
	/// A player's display in the room of several decks: its deck slot (copied once a deck the rule
	/// asks for), whose buttons open the decks' selection and pick the deck of the next battle.
	/// </summary>
	private static GameObject BuildMultiDeckDisplay(string name, bool isEnemy)
	{
		GameObject root = new GameObject(name);
		RoomMultiDeckPlayerDisplay display = root.AddComponent<RoomMultiDeckPlayerDisplay>();
		PrefabBuilder.Set(display, "_deckDisplayOriginal", BuildDeckSlot(PrefabBuilder.Child(root, "Decks")));
		PrefabBuilder.Set(display, "_isEnemy", isEnemy);
		PrefabBuilder.Fill(display);
		return root;
	}
}
