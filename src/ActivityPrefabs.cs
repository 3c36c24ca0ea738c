using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs of the activity pages, built in code in their plainest working form: the cheer
/// activity's screen with its exchange, the beginner missions' screen with its list's row, and
/// the returning player's page with its day's row.
/// </summary>
public static class ActivityPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtActivityPanel, BuildActivityPanel);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.BeginnerMission, BuildBeginnerMission);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtBackFlowActivity, BuildBackFlowActivity);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtFriendRecruitActivity, BuildFriendRecruitActivity);
	}

	/// <summary>
	/// The friend recruit page: its textures and labels, the close button, the recruit content
	/// (its tabs, the scrolling grid of the friends to recruit and the row it copies) and the
	/// missions' and the new player's contents, each knowing the page.
	/// </summary>
	private static GameObject BuildFriendRecruitActivity()
	{
		GameObject root = new GameObject(UIManager.ViewScene.NtFriendRecruitActivity.ToString());
		root.AddComponent<UIPanel>();
		NtFriendRecruitActivity page = root.AddComponent<NtFriendRecruitActivity>();
		UIButton close = PrefabBuilder.Button(root, "_closeBt");
		EventDelegate.Add(close.onClick, new EventDelegate(page, "OnCloseBtnClick"));
		PrefabBuilder.Set(page, "_closeBt", close.gameObject);
		NtFriendRecruitActivityContentUI content = PrefabBuilder.Child<NtFriendRecruitActivityContentUI>(root, "_activityContent");
		GameObject grid = PrefabBuilder.Child(content.gameObject, "_inviteGrid");
		grid.AddComponent<UIPanel>();
		grid.AddComponent<UIScrollView>();
		PrefabBuilder.Set(content, "_inviteGrid", grid.AddComponent<UIGrid>());
		GameObject originals = PrefabBuilder.Child(content.gameObject, "Originals");
		originals.SetActive(false);
		NtFriendRecruitItem recruitItem = PrefabBuilder.Child<NtFriendRecruitItem>(originals, "_recruitItem");
		PrefabBuilder.Fill(recruitItem);
		PrefabBuilder.Set(content, "_recruitItem", recruitItem.gameObject);
		PrefabBuilder.Set(content, "_surePlayerOri", RecruitPlayerItem(originals, "_surePlayerOri"));
		PrefabBuilder.Set(content, "_surePlayerItem", RecruitPlayerItem(content.gameObject, "_surePlayerItem"));
		PrefabBuilder.Set(content, "_parent", page);
		PrefabBuilder.Fill(content, 2);
		// the gift's dialog: a reward's row it copies, its name and number and its image
		GameObject giftItem = PrefabBuilder.Get<GameObject>(PrefabBuilder.Get<DialogSelectBuyRecruitGift>(content, "_diaGift"), "_giftItem");
		NguiObjs giftObjs = giftItem.AddComponent<NguiObjs>();
		giftObjs.labels = new[] { PrefabBuilder.Label(giftItem, "Name"), PrefabBuilder.Label(giftItem, "Number") };
		giftObjs.textures = new[] { PrefabBuilder.Texture(giftItem, "Icon") };
		PrefabBuilder.Set(page, "_activityContent", content);
		NtFriendRecruitMissionContentUI missions = PrefabBuilder.Child<NtFriendRecruitMissionContentUI>(root, "_missionContent");
		PrefabBuilder.Set(missions, "_parent", page);
		// the mission's row it copies (a UIBase, which Fill leaves), out of sight
		GameObject missionOriginals = PrefabBuilder.Child(missions.gameObject, "Originals");
		missionOriginals.SetActive(false);
		NtFriendRecruitMissionItem missionItem = PrefabBuilder.Child<NtFriendRecruitMissionItem>(missionOriginals, "_missionItemOri");
		missionItem.goButtonReward = PrefabBuilder.Button(missionItem.gameObject, "goButtonReward").gameObject;
		PrefabBuilder.Fill(missionItem);
		PrefabBuilder.Set(missions, "_missionItemOri", missionItem);
		PrefabBuilder.Fill(missions, 2);
		PrefabBuilder.Set(page, "_missionContent", missions);
		// the new player's half: the recruiter's id entered, or the recruiter once bound
		NtFriendRecruitNewContentUI newContent = PrefabBuilder.Child<NtFriendRecruitNewContentUI>(root, "_newContent");
		PrefabBuilder.Set(newContent, "_parent", page);
		PrefabBuilder.Set(newContent, "_surePlayerItem", RecruitPlayerItem(newContent.gameObject, "_surePlayerItem"));
		PrefabBuilder.Fill(newContent, 2);
		PrefabBuilder.Set(page, "_newContent", newContent);
		PrefabBuilder.Fill(page);
		return root;
	}

	/// <summary>A player's row of the recruit page (a UIBase, which Fill leaves): its labels, textures and buttons.</summary>
	private static NtFriendRecruitPlayerItem RecruitPlayerItem(GameObject parent, string name)
	{
		NtFriendRecruitPlayerItem item = PrefabBuilder.Child<NtFriendRecruitPlayerItem>(parent, name);
		PrefabBuilder.Fill(item);
		return item;
	}

	/// <summary>The home's back-flow button: a button that opens the returning player's page.</summary>
	public static void BuildBackFlowButton(MyPageItemHome home)
	{
		GameObject holder = PrefabBuilder.Get<GameObject>(home, "_backFlowButton");
		holder.AddComponent<UISprite>();
		holder.AddComponent<BoxCollider>();
		EventDelegate.Add(holder.AddComponent<UIButton>().onClick, new EventDelegate(home, "OnClickBackFlowBtn"));
	}

	/// <summary>
	/// The returning player's page: its textures, the days label, the close button, the days'
	/// grid and the day's row it copies, kept inactive.
	/// </summary>
	private static GameObject BuildBackFlowActivity()
	{
		GameObject root = new GameObject(UIManager.ViewScene.NtBackFlowActivity.ToString());
		root.AddComponent<UIPanel>();
		NtBackFlowActivity page = root.AddComponent<NtBackFlowActivity>();
		PrefabBuilder.Set(page, "_closeBt", PrefabBuilder.Button(root, "_closeBt").gameObject);
		GameObject prefabs = PrefabBuilder.Child(root, "Prefabs");
		prefabs.SetActive(false);
		NtBackFlowDayItem day = PrefabBuilder.Child<NtBackFlowDayItem>(prefabs, "NtBackFlowDayItem");
		// the mission's label and the reward the day copies, out of sight
		GameObject originals = PrefabBuilder.Child(day.gameObject, "Originals");
		originals.SetActive(false);
		PrefabBuilder.Set(day, "_missionLabel", PrefabBuilder.Label(originals, "_missionLabel"));
		NtBackFlowRewardItem reward = PrefabBuilder.Child<NtBackFlowRewardItem>(originals, "_rewardItem");
		PrefabBuilder.Fill(reward);
		PrefabBuilder.Set(day, "_rewardItem", reward);
		PrefabBuilder.Fill(day);
		PrefabBuilder.Set(page, "_dayItemPrefab", day);
		PrefabBuilder.Fill(page);
		return root;
	}

	/// <summary>The cheer activity's screen: its labels, each camp's mark and exchange button, and the exchange it opens, kept inactive.</summary>
	private static GameObject BuildActivityPanel()
	{
		GameObject root = new GameObject(UIManager.ViewScene.NtActivityPanel.ToString());
		root.AddComponent<UIPanel>();
		NtActivityPanel panel = root.AddComponent<NtActivityPanel>();
		GameObject prefabs = PrefabBuilder.Child(root, "Prefabs");
		prefabs.SetActive(false);
		PrefabBuilder.Set(panel, "_exchangePrefab", BuildExchange(prefabs));
		PrefabBuilder.Fill(panel);
		return root;
	}

	/// <summary>
	/// A camp's exchange, under parent: the three pages' grids in a panel of their own, the prize
	/// each copies, the page buttons, the currency held and the exchange button, and the row of
	/// the rewards received.
	/// </summary>
	private static NtActivityExchange BuildExchange(GameObject parent)
	{
		GameObject root = PrefabBuilder.Child(parent, "NtActivityExchange");
		NtActivityExchange exchange = root.AddComponent<NtActivityExchange>();
		GameObject pages = PrefabBuilder.Child(root, "Pages");
		pages.AddComponent<UIPanel>();
		exchange.pageParent = PrefabBuilder.Child(pages, "PageParent");
		exchange.gridPage1 = PrefabBuilder.Child<UIGrid>(exchange.pageParent, "GridPage1");
		exchange.gridPage2 = PrefabBuilder.Child<UIGrid>(exchange.pageParent, "GridPage2");
		exchange.gridPage3 = PrefabBuilder.Child<UIGrid>(exchange.pageParent, "GridPage3");
		GameObject items = PrefabBuilder.Child(root, "Items");
		items.SetActive(false);
		NtActivityExchangeItem item = NtActivityExchangeItem.BuildPrefab().GetComponent<NtActivityExchangeItem>();
		item.transform.parent = items.transform;
		exchange.itemPage1 = item;
		exchange.itemPage2 = item;
		exchange.itemPage3 = item;
		exchange.CurPage = PrefabBuilder.Label(root, "CurPage");
		exchange.BtnPrePage = PrefabBuilder.Button(root, "BtnPrePage").gameObject;
		exchange.BtnNextPage = PrefabBuilder.Button(root, "BtnNextPage").gameObject;
		exchange.BtnDragPage = PrefabBuilder.Child(pages, "BtnDragPage");
		exchange.BtnDragPage.AddComponent<BoxCollider>();
		exchange.TxtCurrency = PrefabBuilder.Label(root, "TxtCurrency");
		exchange.TxtCurrencyType = PrefabBuilder.Label(root, "TxtCurrencyType");
		exchange.TexCurrency = PrefabBuilder.Texture(root, "TexCurrency");
		exchange.BtnExchange = PrefabBuilder.Button(root, "BtnExchange").gameObject;
		exchange.ContainerBuy = PrefabBuilder.Child(root, "ContainerBuy");
		exchange.ContainerAlreadyBuy = PrefabBuilder.Child(root, "ContainerAlreadyBuy");
		GameObject received = PrefabBuilder.Child(items, "ReceiveObject");
		NguiObjs row = received.AddComponent<NguiObjs>();
		row.textures = new[] { PrefabBuilder.Texture(received, "Texture") };
		row.labels = new[] { PrefabBuilder.Label(received, "Label") };
		exchange.ReceiveObject = received;
		return exchange;
	}

	/// <summary>
	/// The beginner missions' screen: the list's background and head, the period, description
	/// and cleared labels, the two tabs, the list's scroll view (its bar's two widgets), the rows'
	/// wrap content and the row it copies, and the friend's card of the friend request.
	/// </summary>
	private static GameObject BuildBeginnerMission()
	{
		GameObject root = new GameObject(UIManager.ViewScene.BeginnerMission.ToString());
		root.AddComponent<UIPanel>();
		BeginnerMission screen = root.AddComponent<BeginnerMission>();
		GameObject view = PrefabBuilder.Child(root, "ScrollView");
		view.AddComponent<UIPanel>();
		UIScrollView scrollView = view.AddComponent<UIScrollView>();
		scrollView.movement = UIScrollView.Movement.Vertical;
		GameObject bar = PrefabBuilder.Child(root, "ScrollBar");
		UIScrollBar scrollBar = bar.AddComponent<UIScrollBar>();
		scrollBar.backgroundWidget = PrefabBuilder.Sprite(bar, "Background");
		scrollBar.foregroundWidget = PrefabBuilder.Sprite(bar, "Foreground");
		scrollView.verticalScrollBar = scrollBar;
		PrefabBuilder.Set(screen, "_scrollView", scrollView);
		UIWrapMuchContent wrap = PrefabBuilder.Child<UIWrapMuchContent>(view, "WrapContent");
		PrefabBuilder.Set(screen, "_wrapContent", wrap);
		WrapContentsScrollBarSize size = PrefabBuilder.Child<WrapContentsScrollBarSize>(view, "Contents");
		size.wrapContent = wrap;
		PrefabBuilder.Set(screen, "_wrapContentScrollBarSize", size);
		// the row the list copies, and the friend's card, kept out of sight
		GameObject prefabs = PrefabBuilder.Child(root, "Prefabs");
		prefabs.SetActive(false);
		PrefabBuilder.Set(screen, "_missionObjOriginal", BuildMissionPlate(prefabs));
		PrefabBuilder.Set(screen, "_dialogFriendData", PrefabBuilder.Child<Wizard.UIFriend.FriendDataDialog>(prefabs, "FriendDataDialog"));
		PrefabBuilder.Fill(PrefabBuilder.Get<Wizard.UIFriend.FriendDataDialog>(screen, "_dialogFriendData"));
		PrefabBuilder.Set(screen, "_resourceHandler", root.AddComponent<ResourceHandler>());
		PrefabBuilder.Fill(screen);
		return root;
	}

	/// <summary>A row of the beginner missions: the mission's window it copies, the friend button, its label and the friend's name, and the cleared mark.</summary>
	private static BeginnerMissionItemPlate BuildMissionPlate(GameObject parent)
	{
		GameObject root = PrefabBuilder.Child(parent, "BeginnerMissionItemPlate");
		BeginnerMissionItemPlate plate = root.AddComponent<BeginnerMissionItemPlate>();
		GameObject window = PrefabBuilder.Child(root, "MissionWindow");
		window.SetActive(false);
		window.AddComponent<UISprite>();
		PrefabBuilder.Fill(window.AddComponent<AchievementWindowBase>());
		PrefabBuilder.Set(plate, "_missionObjOriginal", window.GetComponent<AchievementWindowBase>());
		PrefabBuilder.Fill(plate);
		return plate;
	}
}
