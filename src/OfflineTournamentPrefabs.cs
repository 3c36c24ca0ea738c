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
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionMatchTableItem", () => PrefabBuilder.Filled<OCFastCompetitionMatchTableItem>("OCFastCompetitionMatchTableItem"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastCompetitionMatchTableInfoPopup", () => PrefabBuilder.Filled<OCFastCompetitionMatchTableInfoPopup>("OCFastCompetitionMatchTableInfoPopup"));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastRoomReadyDeckUI", () => PrefabBuilder.Filled<Wizard.RoomMatch.OCFastRoomReadyDeckUI>("OCFastRoomReadyDeckUI", 2));
		PrefabBuilder.Provide(PREFAB_ROOT + "OCFastRoomReadyMultiDeckUI", () => PrefabBuilder.Filled<Wizard.RoomMatch.OCFastRoomReadyMultiDeckUI>("OCFastRoomReadyMultiDeckUI", 2));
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
