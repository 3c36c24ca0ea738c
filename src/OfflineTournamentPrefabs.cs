using UnityEngine;
using Wizard;

/// <summary>
/// The offline fast tournament built in code in its plainest working form: its creation screen
/// (the numbers of players, the rules and the friends to invite), its room (the owner's, and the
/// hall a player who entered sees), the join list of its invitations, and its socket's agent.
/// </summary>
public static class OfflineTournamentPrefabs
{
	private const string PREFAB_ROOT = "UI/OCFast/";
	public const string JOIN_PREFAB_PATH = PREFAB_ROOT + "OCFastCompetitionJoin";
	/// <summary>Where the tournament's own parts are loaded from (its net status mark, bracket, result).</summary>
	private const string OC_PREFAB_ROOT = "UI/OfflineCompetition/";
	private const string SOCKET_MANAGER_PATH = "TurnBase/_OCServerZenvalorSocketManager";

	/// <summary>The room's seats shown a page (the room's MAX_ITEM_PAGE).</summary>
	private const int SEATS_A_PAGE = 4;
	/// <summary>The numbers of players the creation offers (its numGroup's length), each button a row lower.</summary>
	private const int PLAYER_NUMBERS = 5;
	private const float PLAYER_NUMBER_STEP = 60f;

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.OCFastCompetitionCreate, BuildCreate);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.OCFastCompetitionRoom, () => BuildRoom("OCFastCompetitionRoom"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.OCFastCompetitionRoomHall, () => BuildRoom("OCFastCompetitionRoomHall"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, BuildDraw);
		PrefabBuilder.Provide(JOIN_PREFAB_PATH, BuildJoin);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionMatchTableItem", BuildTableItem);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionMatchCenterPart", () => PrefabBuilder.Filled<OCFastCompetitionMatchCenterPart>("OCFastCompetitionMatchCenterPart"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionMatchTableInfoPopup", () => PrefabBuilder.Filled<OCFastCompetitionMatchTableInfoPopup>("OCFastCompetitionMatchTableInfoPopup"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastRoomReadyDeckUI", BuildReadyDeck);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastRoomReadyMultiDeckUI", () => PrefabBuilder.Filled<Wizard.RoomMatch.OCFastRoomReadyMultiDeckUI>("OCFastRoomReadyMultiDeckUI", 2));
		PrefabBuilder.Provide(OC_PREFAB_ROOT + "OCFastTreeUI", BuildTree);
		PrefabBuilder.Provide(OC_PREFAB_ROOT + "OCFastCompetitionMatchTableInfoPopup", () => PrefabBuilder.Filled<OCFastCompetitionMatchTableInfoPopup>("OCFastCompetitionMatchTableInfoPopup"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.OCFastCompetitionWatch, BuildWatch);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionWatchItem", () =>
		{
			GameObject row = new GameObject("OCFastCompetitionWatchItem");
			OCFastCompetitionWatchItem item = row.AddComponent<OCFastCompetitionWatchItem>();
			item.Btn = PrefabBuilder.Button(row, "Btn").gameObject;
			PrefabBuilder.Fill(item);
			return row;
		});
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionWatchPopup", () => PrefabBuilder.Filled<OCFastCompetitionWatchPopup>("OCFastCompetitionWatchPopup"));
		PrefabBuilder.Provide(OC_PREFAB_ROOT + "OCFastCompetitionResult", BuildResult);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionResultItem", () => PrefabBuilder.Filled<OCFastCompetitionResultItem>("OCFastCompetitionResultItem"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionResultWinners", BuildResultWinners);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionResultOthers", () => new GameObject("OCFastCompetitionResultOthers"));
		// the result's two effects
		PrefabBuilder.Provide("effect2d/nt_oc_cmn_arena_arcane_1", () => new GameObject("nt_oc_cmn_arena_arcane_1"));
		PrefabBuilder.Provide("effect2d/nt_oc_cmn_arena_arcane_2", () => new GameObject("nt_oc_cmn_arena_arcane_2"));
		PrefabBuilder.Provide(OC_PREFAB_ROOT + "OCFastLogo", () => new GameObject("OCFastLogo"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionFriendItem", BuildFriendItem);
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionRoomItem", () => PrefabBuilder.Filled<OCFastCompetitionRoomItem>("OCFastCompetitionRoomItem"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionBottomDataUI", () => PrefabBuilder.Filled<OCFastCompetitionBottomDataUI>("OCFastCompetitionBottomDataUI"));
		PrefabBuilder.Provide(OC_PREFAB_ROOT + "OCFastNetStatus", () => PrefabBuilder.Filled<OCFastNetStatus>("OCFastNetStatus"));
		PrefabBuilder.Provide(OCFastCompetitionDanmakuUI.UIPath, () => PrefabBuilder.Filled<OCFastCompetitionDanmakuUI>("OCFastCompetitionDanmaku"));
		// a player's arrival at its seat (the room's row plays it)
		PrefabBuilder.Provide("effect2d/nt_btl_other_up", () => new GameObject("nt_btl_other_up"));
		PrefabBuilder.Provide(SOCKET_MANAGER_PATH, () =>
		{
			GameObject root = new GameObject("_OCServerZenvalorSocketManager");
			root.AddComponent<OCServerZenvalorNetworkAgent>();
			return root;
		});
	}

	/// <summary>The battle page's join dialog content: the invitations' list (set into the page's OCFastCompetitionJoin).</summary>
	public static void AddBattlePageParts(MyPageItemBattle page)
	{
		PrefabBuilder.Set(page, "OCFastCompetitionJoin", Resources.Load<GameObject>(JOIN_PREFAB_PATH));
	}

	private static T Load<T>(string name) where T : Component
	{
		return Resources.Load<T>(PREFAB_ROOT + name);
	}

	/// <summary>
	/// The creation: a button for each number of players (its selection mark "sp") with its
	/// picture, one under the other, the drag handle, the rule, watch and talk buttons, the
	/// code's button, the formats' buttons, the steps' buttons, the friends' tabs, search and
	/// list (its rows' prefab).
	/// </summary>
	private static GameObject BuildCreate()
	{
		GameObject root = new GameObject("OCFastCompetitionCreate");
		root.AddComponent<UIPanel>();
		OCFastCompetitionCreate create = root.AddComponent<OCFastCompetitionCreate>();
		GameObject[] numbers = new GameObject[PLAYER_NUMBERS];
		GameObject[] pictures = new GameObject[PLAYER_NUMBERS];
		for (int i = 0; i < PLAYER_NUMBERS; i++)
		{
			numbers[i] = PrefabBuilder.Button(root, "Num" + i).gameObject;
			numbers[i].transform.localPosition = new Vector3(0f, -PLAYER_NUMBER_STEP * i, 0f);
			PrefabBuilder.Sprite(numbers[i], "sp");
			pictures[i] = PrefabBuilder.Texture(root, "NumPic" + i).gameObject;
		}
		create.btnNumGroup = numbers;
		create.imgNumGroup = pictures;
		create.DragItem = PrefabBuilder.Sprite(root, "DragItem").gameObject;
		create.btnPasswordSet = PrefabBuilder.Button(root, "btnPasswordSet").gameObject;
		create.btnTabFriendGroup = new[] { PrefabBuilder.Button(root, "TabFriend").gameObject, PrefabBuilder.Button(root, "TabOther").gameObject };
		create.Item = Load<OCFastCompetitionFriendItem>("OCFastCompetitionFriendItem");
		foreach (string format in new[] { "ButtonRotation", "ButtonUnlimited" })
		{
			NguiObjs objs = PrefabBuilder.Child<NguiObjs>(root, format);
			UIButton button = PrefabBuilder.Button(objs.gameObject, "Button");
			objs.buttons = new[] { button };
			objs.labels = new[] { button.GetComponentInChildren<UILabel>() };
			PrefabBuilder.Set(create, format, objs);
		}
		PrefabBuilder.Fill(create);
		return root;
	}

	/// <summary>A friend's row of the creation's list: its invite button and its check (a button with its sprite).</summary>
	private static GameObject BuildFriendItem()
	{
		GameObject root = new GameObject("OCFastCompetitionFriendItem");
		OCFastCompetitionFriendItem item = root.AddComponent<OCFastCompetitionFriendItem>();
		item.BtnInviteTick = PrefabBuilder.Button(root, "BtnInviteTick").gameObject;
		PrefabBuilder.Fill(item);
		return root;
	}

	/// <summary>
	/// The room (and the hall): its three pages of seats (a table's row a prefab), the page
	/// buttons, the start and random buttons, the seat's popup, the bottom's data (a prefab)
	/// and the warnings.
	/// </summary>
	private static GameObject BuildRoom(string name)
	{
		GameObject root = new GameObject(name);
		root.AddComponent<UIPanel>();
		OCFastCompetitionRoomUI room = root.AddComponent<OCFastCompetitionRoomUI>();
		OCFastCompetitionRoomItem row = Load<OCFastCompetitionRoomItem>("OCFastCompetitionRoomItem");
		room.itemPage1 = row;
		room.itemPage2 = row;
		room.itemPage3 = row;
		PrefabBuilder.Set(room, "m_BottomUIPrefab", Load<OCFastCompetitionBottomDataUI>("OCFastCompetitionBottomDataUI"));
		room.BtnStart = PrefabBuilder.Button(root, "BtnStart").gameObject;
		room.BtnRandom = PrefabBuilder.Button(root, "BtnRandom").gameObject;
		room.BtnBack = PrefabBuilder.Button(root, "BtnBack").gameObject;
		OCFastCompetitionRoomPopUp popUp = PrefabBuilder.Child<OCFastCompetitionRoomPopUp>(root, "PopUpPanel");
		popUp.BtnNearBy = PrefabBuilder.Button(popUp.gameObject, "BtnNearBy").gameObject;
		popUp.BtnFriend = PrefabBuilder.Button(popUp.gameObject, "BtnFriend").gameObject;
		PrefabBuilder.Fill(popUp);
		room.PopUpPanel = popUp;
		PrefabBuilder.Fill(room, 2);
		return root;
	}

	/// <summary>
	/// The draw (the bracket's tables): its three pages of tables (a table a prefab), its back
	/// and battle room buttons, the bottom's data, the ready views of one deck and of several
	/// (prefabs), its message, result, tree and table panels.
	/// </summary>
	private static GameObject BuildDraw()
	{
		GameObject root = new GameObject("OCFastCompetitionMatchDraw16Plus");
		root.AddComponent<UIPanel>();
		OCFastCompetitionMatchDraw16PlusUI draw = root.AddComponent<OCFastCompetitionMatchDraw16PlusUI>();
		PrefabBuilder.Set(draw, "mTableItemPrefab", Load<OCFastCompetitionMatchTableItem>("OCFastCompetitionMatchTableItem"));
		PrefabBuilder.Set(draw, "mTableInfoPrefab", Load<OCFastCompetitionMatchTableInfoPopup>("OCFastCompetitionMatchTableInfoPopup"));
		PrefabBuilder.Set(draw, "m_BottomUIPrefab", Load<OCFastCompetitionBottomDataUI>("OCFastCompetitionBottomDataUI"));
		PrefabBuilder.Set(draw, "_readySingleDeckPrefab", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastRoomReadyDeckUI"));
		PrefabBuilder.Set(draw, "_readyMultiDeckPrefab", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastRoomReadyMultiDeckUI"));
		draw.BtnBack = PrefabBuilder.Button(root, "BtnBack").gameObject;
		draw.BtnRoom = PrefabBuilder.Button(root, "BtnRoom").gameObject;
		PrefabBuilder.Fill(draw, 2);
		return root;
	}

	/// <summary>
	/// A table of the draw: each seat's parts (its objects, textures, sprites and labels in the
	/// order the row reads them) and its centre's prefab.
	/// </summary>
	private static GameObject BuildTableItem()
	{
		GameObject root = new GameObject("OCFastCompetitionMatchTableItem");
		OCFastCompetitionMatchTableItem item = root.AddComponent<OCFastCompetitionMatchTableItem>();
		foreach (string seat in new[] { "LeftSeatObjs", "RightSeatObjs" })
		{
			NguiObjs objs = PrefabBuilder.Child<NguiObjs>(root, seat);
			objs.objs = new System.Collections.Generic.List<GameObject>();
			for (int i = 0; i < 4; i++)
			{
				objs.objs.Add(PrefabBuilder.Child(objs.gameObject, "Obj" + i));
			}
			objs.textures = new UITexture[3];
			objs.sprites = new UISprite[3];
			for (int i = 0; i < 3; i++)
			{
				objs.textures[i] = PrefabBuilder.Texture(objs.gameObject, "Texture" + i);
				objs.sprites[i] = PrefabBuilder.Sprite(objs.gameObject, "Sprite" + i);
			}
			objs.labels = new UILabel[4];
			for (int i = 0; i < 4; i++)
			{
				objs.labels[i] = PrefabBuilder.Label(objs.gameObject, "Label" + i);
			}
			PrefabBuilder.Set(item, seat, objs);
		}
		PrefabBuilder.Set(item, "centerPartPrefab", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastCompetitionMatchCenterPart"));
		PrefabBuilder.Fill(item);
		return root;
	}

	/// <summary>
	/// A table's battle room of one deck over the draw: its ready and cancel buttons, its deck
	/// button, the players' displays (the opponent's marked as the enemy's), the card detail and
	/// deck view, and the room's backdrop.
	/// </summary>
	private static GameObject BuildReadyDeck()
	{
		GameObject root = new GameObject("OCFastRoomReadyDeckUI");
		Wizard.RoomMatch.OCFastRoomReadyDeckUI room = root.AddComponent<Wizard.RoomMatch.OCFastRoomReadyDeckUI>();
		PrefabBuilder.Set(room, "_playerDisplayPrefab", PrefabBuilder.Filled<Wizard.RoomMatch.RoomSingleDeckPlayerDisplay>("PlayerDisplay"));
		foreach (string enemyField in new[] { "_enemyDisplayPrefab", "_conventionEnemyDisplayPrefab" })
		{
			GameObject enemy = PrefabBuilder.Filled<Wizard.RoomMatch.RoomSingleDeckPlayerDisplay>("EnemyDisplay");
			PrefabBuilder.Set(enemy.GetComponent<Wizard.RoomMatch.RoomSingleDeckPlayerDisplay>(), "_isEnemy", true);
			PrefabBuilder.Set(room, enemyField, enemy);
		}
		PrefabBuilder.Set(room, "_CardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
		PrefabBuilder.Set(room, "_DeckViewPrefab", ShopPrefabs.BuildPart<UICardList>().gameObject);
		GameObject readyRoot = PrefabBuilder.Child(root, "ReadyButtons");
		PrefabBuilder.Set(room, "m_btnReady", PrefabBuilder.Button(readyRoot, "m_btnReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "m_btnCancelReady", PrefabBuilder.Button(readyRoot, "m_btnCancelReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "_deckButton", PrefabBuilder.Button(root, "_deckButton").gameObject);
		PrefabBuilder.Fill(room);
		// the battle room's backdrop is the room's
		RoomPrefabs.ProvideBackdrop();
		return root;
	}

	/// <summary>
	/// The tournament's result: its rows (a prefab), the panel of the winner and the runner-up
	/// (a prefab with their two places) or of the others, and its labels.
	/// </summary>
	private static GameObject BuildResult()
	{
		GameObject root = new GameObject("OCFastCompetitionResult");
		OCFastCompetitionResult result = root.AddComponent<OCFastCompetitionResult>();
		PrefabBuilder.Set(result, "Item", Load<OCFastCompetitionResultItem>("OCFastCompetitionResultItem"));
		PrefabBuilder.Set(result, "leftObjType1", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastCompetitionResultWinners"));
		PrefabBuilder.Set(result, "leftObjType2", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastCompetitionResultOthers"));
		PrefabBuilder.Set(result, "m_itemLabelList", new[] { BuildResultLabel(root, "LabelType1"), BuildResultLabel(root, "LabelType2") });
		PrefabBuilder.Fill(result);
		return root;
	}

	/// <summary>A title row of the result's table: its label and its separator line.</summary>
	private static GameObject BuildResultLabel(GameObject parent, string name)
	{
		GameObject row = PrefabBuilder.Child(parent, name);
		Wizard.Dialog.Setting.ItemLabel label = row.AddComponent<Wizard.Dialog.Setting.ItemLabel>();
		PrefabBuilder.Set(label, "_label", PrefabBuilder.Label(row, "Label"));
		PrefabBuilder.Set(label, "_separatorLineObj", PrefabBuilder.Child(row, "SeparatorLine"));
		row.SetActive(false);
		return row;
	}

	/// <summary>The result's panel of the winner and the runner-up: their places itemleft and itemright.</summary>
	private static GameObject BuildResultWinners()
	{
		GameObject root = new GameObject("OCFastCompetitionResultWinners");
		foreach (string place in new[] { "itemleft", "itemright" })
		{
			PrefabBuilder.Fill(PrefabBuilder.Child<OCFastCompetitionResultItem>(root, place));
		}
		return root;
	}

	/// <summary>
	/// The draw's bracket: a slot for each table of the rounds of eight, four and two places
	/// (the round of eight's slots and its lines shown only when the tournament has one), each
	/// slot its two players' parts, its versus label and what is tapped for the table's info.
	/// </summary>
	private static GameObject BuildTree()
	{
		GameObject root = new GameObject("OCFastTreeUI");
		OCFastTreeUI tree = root.AddComponent<OCFastTreeUI>();
		foreach (OCFastTreeItem.RoundType round in new[] { OCFastTreeItem.RoundType.ROUND_8, OCFastTreeItem.RoundType.ROUND_4, OCFastTreeItem.RoundType.ROUND_2 })
		{
			for (int table = 1; table <= (int)round / 2; table++)
			{
				GameObject slot = PrefabBuilder.Child(root, "Round" + (int)round + "_" + table);
				OCFastTreeItem item = slot.AddComponent<OCFastTreeItem>();
				item.roundType = round;
				item.tableId = table;
				item.player1 = BuildTreePlayer(slot, "Player1");
				item.player2 = BuildTreePlayer(slot, "Player2");
				PrefabBuilder.Set(item, "vsLable", PrefabBuilder.Label(slot, "vsLable"));
				item.ClickObj = PrefabBuilder.Button(slot, "ClickObj").gameObject;
				tree.itemList.Add(item);
			}
		}
		tree.lineObjList.Add(PrefabBuilder.Child(root, "Round8Lines"));
		return root;
	}

	private static OCFastTreeItem.OCFastTreePlayerItem BuildTreePlayer(GameObject slot, string name)
	{
		GameObject root = PrefabBuilder.Child(slot, name);
		OCFastTreeItem.OCFastTreePlayerItem player = new OCFastTreeItem.OCFastTreePlayerItem();
		player.TexHead = PrefabBuilder.Texture(root, "TexHead");
		player.TxtName = PrefabBuilder.Label(root, "TxtName");
		player.SpOCRank = PrefabBuilder.Sprite(root, "SpOCRank");
		player.MyselfObj = PrefabBuilder.Child(root, "MyselfObj");
		player.OfflineIcon = PrefabBuilder.Sprite(root, "OfflineIcon");
		player.TxtLose = PrefabBuilder.Label(root, "TxtLose");
		return player;
	}

	/// <summary>
	/// The watch page: its list of the tournaments (a row a prefab: the owner, the state's marks
	/// and its button), the detail popup a row opens (a prefab), the tabs, the sort, join and
	/// next buttons, the view buttons of the list and of the schedule (a button with its
	/// sprite), the schedule's parts, and the no-data notice.
	/// </summary>
	private static GameObject BuildWatch()
	{
		GameObject root = new GameObject("OCFastCompetitionWatch");
		root.AddComponent<UIPanel>();
		OCFastCompetitionWatchUI watch = root.AddComponent<OCFastCompetitionWatchUI>();
		watch.TabGroup = new[] { PrefabBuilder.Button(root, "TabWatch").gameObject, PrefabBuilder.Button(root, "TabOther").gameObject };
		watch.BtnWatch = PrefabBuilder.Button(root, "BtnWatch").gameObject;
		watch.BtnSchedule = PrefabBuilder.Button(root, "BtnSchedule").gameObject;
		watch.Item = Load<OCFastCompetitionWatchItem>("OCFastCompetitionWatchItem");
		watch.PrefabDetail = Load<OCFastCompetitionWatchPopup>("OCFastCompetitionWatchPopup");
		OcSchedulePrefabs.FillSchedule(watch);
		PrefabBuilder.Fill(watch, 2);
		return root;
	}

	/// <summary>The join dialog's content: the invitations' grid (a row a prefab) and its no-data notice.</summary>
	private static GameObject BuildJoin()
	{
		GameObject root = new GameObject("OCFastCompetitionJoin");
		OCFastCompetitionJoin join = root.AddComponent<OCFastCompetitionJoin>();
		join.Item = PrefabBuilder.Filled<OCFastCompetitionJoinItem>("OCFastCompetitionJoinItem").GetComponent<OCFastCompetitionJoinItem>();
		join.Item.transform.parent = root.transform;
		join.Item.gameObject.SetActive(false);
		PrefabBuilder.Fill(join);
		return root;
	}
}
