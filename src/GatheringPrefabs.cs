using UnityEngine;
using Wizard;

/// <summary>
/// The gatherings built in code in their plainest working form: the rule dialog of my page's
/// convention panel, and the gathering screen with its entry view (the id input and the entry's
/// confirmation) and its joined view (its categories: chat, information with the settings,
/// members, invitations, ranking and a tournament's bracket).
/// </summary>
public static class GatheringPrefabs
{
	/// <summary>The names of the joined view's categories, one label each (GatheringJoiningCategorySelect.Category but the tournament).</summary>
	private const int CATEGORY_COUNT = 5;

	/// <summary>The entry view's tabs: the id input and the invitations.</summary>
	private const int ENTRY_TAB_COUNT = 2;

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Gathering, BuildGathering);
	}

	/// <summary>The arena page's gathering part: the rule dialog its create button opens.</summary>
	public static void AddArenaParts(MyPageItemArena arena)
	{
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(arena, "_gatheringCreateDialogPrefab"));
		PrefabBuilder.Set(arena, "_gatheringCreateDialogPrefab", Part<GatheringCreateDialog>("GatheringCreateDialog"));
	}

	/// <summary>The gathering screen: its entry view and its joined view, each with the parts it copies.</summary>
	private static GameObject BuildGathering()
	{
		GameObject root = new GameObject(UIManager.ViewScene.Gathering.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		Gathering gathering = root.AddComponent<Gathering>();
		PrefabBuilder.Set(gathering, "_entryRoot", BuildEntry(root));
		PrefabBuilder.Set(gathering, "_joiningRoot", BuildJoining(root));
		return root;
	}

	/// <summary>The entry view: its tabs, the id input (typed into, then searched) and the entry's confirmation of the gathering found.</summary>
	private static GatheringEntry BuildEntry(GameObject parent)
	{
		GatheringEntry entry = PrefabBuilder.Child<GatheringEntry>(parent, "Entry");
		GameObject input = Part<GatheringIDInput>("GatheringIDInput");
		UIInputWizard idInput = PrefabBuilder.Get<UIInputWizard>(input.GetComponent<GatheringIDInput>(), "_idInput");
		idInput.label = PrefabBuilder.Label(idInput.gameObject, "Label");
		idInput.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(entry, "_idInputPrefab", input);
		GameObject confirm = Part<GatheringEntryConfirm>("GatheringEntryConfirm", 2);
		PrefabBuilder.Set(entry, "_entryConfirmPrefab", confirm);
		PrefabBuilder.Set(entry, "_receiveInviteListPrefab", GatheringInvitePrefabs.BuildReceiveInviteList());
		PrefabBuilder.Fill(entry, 1, ENTRY_TAB_COUNT);
		return entry;
	}

	/// <summary>The joined view: the prefab of each category it copies.</summary>
	private static GatheringJoining BuildJoining(GameObject parent)
	{
		GatheringJoining joining = PrefabBuilder.Child<GatheringJoining>(parent, "Joining");
		PrefabBuilder.Set(joining, "_categorySelectPrefab", Part<GatheringJoiningCategorySelect>("GatheringJoiningCategorySelect", 1, CATEGORY_COUNT));
		PrefabBuilder.Set(joining, "_chatPrefab", BuildChat());
		GameObject info = Part<GatheringJoiningInfo>("GatheringJoiningInfo", 2);
		GatheringJoiningInfo joiningInfo = info.GetComponent<GatheringJoiningInfo>();
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(joiningInfo, "_gatheringSettingDialogPrefab"));
		PrefabBuilder.Set(joiningInfo, "_gatheringSettingDialogPrefab", Part<GatheringSettingDialog>("GatheringSettingDialog", 2));
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(joiningInfo, "_editBoardInputDialogPrefab"));
		PrefabBuilder.Set(joiningInfo, "_editBoardInputDialogPrefab", Part<GuildInputDescriptionDialog>("GuildInputDescriptionDialog", 2));
		PrefabBuilder.Set(joining, "_infoPrefab", info);
		PrefabBuilder.Set(joining, "_memberListPrefab", BuildMemberList());
		PrefabBuilder.Set(joining, "_rankingPrefab", BuildRanking());
		PrefabBuilder.Set(joining, "_invitePrefab", GatheringInvitePrefabs.BuildInvite());
		PrefabBuilder.Set(joining, "_tournamentPrefab", BuildTournament());
		return joining;
	}

	/// <summary>
	/// The chat category: the chat it copies once the gathering is known (as the guild's), its
	/// settings with the plate of a message (a text or a room offered), and the action buttons of each of the gathering's phases.
	/// </summary>
	private static GameObject BuildChat()
	{
		GameObject root = Part<GatheringChat>("GatheringChat", 2);
		GatheringChat gatheringChat = root.GetComponent<GatheringChat>();
		GameObject chatRoot = new GameObject("Chat");
		Chat chat = chatRoot.AddComponent<Chat>();
		PrefabBuilder.Fill(chat, 3);
		ScreenPrefabs.InScrollViews(chatRoot);
		PrefabBuilder.Set(gatheringChat, "_chatPrefab", chat);
		// the deck confirmation the chat's deck sending copies
		ChatSendDeckUI sendDeck = PrefabBuilder.Get<ChatSendDeckUI>(gatheringChat, "_sendDeckUI");
		Object.DestroyImmediate(PrefabBuilder.Get<DeckDecisionUI>(sendDeck, "_prefabDeckDecisionUI").gameObject);
		PrefabBuilder.Set(sendDeck, "_prefabDeckDecisionUI", PracticePrefabs.BuildDeckDecision().GetComponent<DeckDecisionUI>());
		// the deck list's detail dialog is a prefab the list copies: kept inactive, not woken with the chat
		PrefabBuilder.Get<NtDeckDetailDialog>(PrefabBuilder.Get<GatheringChatDeckList>(gatheringChat, "_gatheringDeckListUI"), "_deckDetailDialogPrefab").gameObject.SetActive(false);
		GatheringChatSettings settings = PrefabBuilder.Get<GatheringChatSettings>(gatheringChat, "_chatSettings");
		// the settings name the chat's own room match buttons
		foreach (string field in new[] { "_sendRoomMatchUI", "_autoJoinRoomMatchUI" })
		{
			Object.DestroyImmediate(PrefabBuilder.Get<MonoBehaviour>(settings, field).gameObject);
			PrefabBuilder.Set(settings, field, PrefabBuilder.Get<MonoBehaviour>(gatheringChat, field));
		}
		ChatLogPlate plate = PrefabBuilder.Get<ChatLogPlate>(settings, "_prefabChatLogPlate");
		ChatLogContentNormalMessage text = PrefabBuilder.Child(plate.gameObject, "NormalMessage").AddComponent<ChatLogContentNormalMessage>();
		PrefabBuilder.Fill(text, 1);
		// a room offered in the battles' phase, with its join button
		ChatLogContentRoom room = PrefabBuilder.Child(plate.gameObject, "RoomMessage").AddComponent<ChatLogContentRoom>();
		PrefabBuilder.Fill(room, 2);
		// a tournament's match room, shown to its two players, with its join button
		ChatLogContentInfoGatheringTournamentRoom tournamentRoom = PrefabBuilder.Child(plate.gameObject, "TournamentRoomMessage").AddComponent<ChatLogContentInfoGatheringTournamentRoom>();
		PrefabBuilder.Fill(tournamentRoom, 2);
		// its join button is on its room's panel, hidden with it once the match is over
		PrefabBuilder.Get<UIButton>(tournamentRoom, "_btnJoinRoomVisitor").transform.SetParent(PrefabBuilder.Get<GameObject>(tournamentRoom, "_rootRoomUI").transform, false);
		PrefabBuilder.Set(plate, "_contents", new ChatLogContentBase[] { text, room, tournamentRoom });
		return root;
	}

	/// <summary>The member list: its scroll view of plates (a member each, with the drop out, kick and friend buttons) and its count.</summary>
	private static GameObject BuildMemberList()
	{
		GameObject root = Part<GatheringMemberList>("GatheringMemberList", 2);
		SimpleScrollViewUI list = PrefabBuilder.Get<SimpleScrollViewUI>(root.GetComponent<GatheringMemberList>(), "_memberListScrollView");
		UIScrollView scrollView = PrefabBuilder.Get<UIScrollView>(list, "_scrollView");
		scrollView.gameObject.AddComponent<UIPanel>();
		UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(list, "_wrapContent");
		wrap.transform.parent = scrollView.transform;
		// the bar is sized by the list's wrap content, in place of the one it was filled with
		WrapContentsScrollBarSize size = PrefabBuilder.Get<WrapContentsScrollBarSize>(list, "_scrollBarSize");
		Object.DestroyImmediate(size.wrapContent.gameObject);
		size.wrapContent = wrap;
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(list, "_plateOriginal"));
		GameObject plate = PrefabBuilder.Child(wrap.gameObject, "GatheringMemberPlate");
		PrefabBuilder.Fill(plate.AddComponent<GatheringMemberPlate>(), 1);
		PrefabBuilder.Set(list, "_plateOriginal", plate);
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(root.GetComponent<GatheringMemberList>(), "_kickConfirmPrefab"));
		PrefabBuilder.Set(root.GetComponent<GatheringMemberList>(), "_kickConfirmPrefab", Part<GatheringKickConfirm>("GatheringKickConfirm", 2));
		return root;
	}

	/// <summary>The ranking: its grid of plates (a player each, with its rank and wins), the plate it copies kept in the grid.</summary>
	private static GameObject BuildRanking()
	{
		GameObject root = Part<GatheringRanking>("GatheringRanking", 2);
		GatheringRanking ranking = root.GetComponent<GatheringRanking>();
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(ranking, "_rankingPlateOriginal"));
		GameObject plate = PrefabBuilder.Child(PrefabBuilder.Get<UIGrid>(ranking, "_grid").gameObject, "GatheringRankingPlate");
		PrefabBuilder.Fill(plate.AddComponent<GatheringRankingPlate>(), 1);
		PrefabBuilder.Set(ranking, "_rankingPlateOriginal", plate);
		return root;
	}

	/// <summary>
	/// The tournament: the bracket it copies (a controller of rounds side by side, each round a
	/// scroll view of the cells it copies, with their plates and lines, and of the watch buttons of
	/// its rooms; a scroll bar and a marker each), its rule and its message.
	/// </summary>
	private static GameObject BuildTournament()
	{
		GameObject root = Part<GatheringTournament>("GatheringTournament", 2);
		GameObject original = PrefabBuilder.Get<GameObject>(root.GetComponent<GatheringTournament>(), "_originalTournament");
		TournamentController controller = original.AddComponent<TournamentController>();
		GameObject shown = PrefabBuilder.Child(original, "_tournamentRoot");
		PrefabBuilder.Set(controller, "_tournamentRoot", shown);
		PrefabBuilder.Set(controller, "_roundsRoot", PrefabBuilder.Child(shown, "_roundsRoot").transform);
		PrefabBuilder.Fill(controller, 1);
		GameObject round = PrefabBuilder.Get<GameObject>(controller, "_originalRound");
		TournamentRound roundScript = round.AddComponent<TournamentRound>();
		GameObject scrollView = PrefabBuilder.Child(round, "_scrollView");
		scrollView.AddComponent<UIPanel>();
		PrefabBuilder.Set(roundScript, "_scrollView", scrollView.AddComponent<UIScrollView>());
		PrefabBuilder.Fill(roundScript, 1);
		TournamentCell cell = PrefabBuilder.Get<GameObject>(roundScript, "_originalCell").AddComponent<TournamentCell>();
		PrefabBuilder.Fill(cell, 1);
		PrefabBuilder.Get<GameObject>(cell, "_youMark").AddComponent<UILabel>();
		PrefabBuilder.Fill(PrefabBuilder.Get<GameObject>(roundScript, "_originalWatch").AddComponent<TournamentWatch>(), 1);
		// the scroll bar a round is given: its own panel, and a background taking touches
		GameObject bar = PrefabBuilder.Get<GameObject>(controller, "_originalScrollBarObj");
		bar.AddComponent<UIPanel>();
		UISprite background = PrefabBuilder.Sprite(bar, "Background");
		background.gameObject.AddComponent<BoxCollider>();
		bar.AddComponent<UIScrollBar>().backgroundWidget = background;
		PrefabBuilder.Get<GameObject>(controller, "_originalRadioIconObj").AddComponent<UISprite>();
		return root;
	}

	/// <summary>A part the screen copies: its script with its fields filled (depth levels down, count in each array).</summary>
	private static GameObject Part<T>(string name, int depth = 1, int count = 1) where T : MonoBehaviour
	{
		GameObject root = new GameObject(name);
		PrefabBuilder.Fill(root.AddComponent<T>(), depth, count);
		return root;
	}
}
