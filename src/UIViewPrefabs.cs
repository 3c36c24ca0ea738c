using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Wizard;

/// <summary>
/// The screens' prefabs the boot and the title steps load, in their plainest working form: the
/// splash, the title, the header and the footer, and the loading overlays. Each holds the objects
/// its script binds or finds by path, with blank placeholders where art would be. UIPrefabs
/// registers them with the dialogs'.
/// </summary>
public static class UIViewPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Splash, BuildSplash);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Title, BuildTitle);
		PrefabBuilder.Provide("Title/NormalTitle/NormalTitle", () => BuildChangeableTitle("NormalTitle"));
		PrefabBuilder.Provide("Title/SpecialTitle/SpecialTitle", () => BuildChangeableTitle("SpecialTitle"));
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage, BuildMyPage);
		// the guides' tap and drag effects (my page's first guides, the tutorial battles)
		PrefabBuilder.ProvideEffects("Json/EffectTutorialData", "", "effect2d/", new[] { "CMN_TUTORIAL_TAP_1", "1" }, new[] { "CMN_TUTORIAL_TAP_2", "1" },
			new[] { "CMN_TUTORIAL_DRAG_1", "1" }, new[] { "CMN_TUTORIAL_DRAG_2", "1" }, new[] { "CMN_TUTORIAL_NICE_1", "12" });
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.LoginBonus, BuildLoginBonus);
		for (int i = 1; i <= 3; i++)
		{
			// ログインボーナスのスタンプのエフェクト (particles without art)
			string effectName = "cmn_login_icon_" + i;
			PrefabBuilder.Provide("effect2d/" + effectName, () => new GameObject(effectName));
		}
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.CommonBackGround, CommonBackGround.BuildPrefab);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.ClassSelectionPage, ClassSelectionPage.BuildPrefab);
		PrefabBuilder.Provide("UI/CreateNameView", BuildCreateNameView);
		PrefabBuilder.Provide("UI/ZenvaLor_CardViewModeBG", BuildCardViewModeBG);
		foreach (string kind in new[] { "Unit", "Spell", "Field" })
		{
			// カードの枠の光沢 (the my page card's frame materials)
			string material = kind + "CardFrameSpecularMat";
			Resources.Provide("card_frame_material_plus/" + material, () => new Material(Shader.Find("CardFrameSpecular")) { name = material });
		}
		foreach (string kind in new[] { "Unit", "Spell", "Field" })
		{
			// 手札のカード (the hand card the card detail shows: its frame and low frame meshes)
			string cardName = kind;
			PrefabBuilder.Provide("hand_card/" + cardName, () => BuildHandCard(cardName));
		}
		foreach (string deco in new[] { "Cost", "Atk", "Life", "Name" })
		{
			// カードの装飾 (a card's label part)
			string decoName = deco;
			PrefabBuilder.Provide("Prefab/CardDeco/" + decoName, () => BuildCardDeco(decoName));
		}
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.RankMatch, BuildRankMatch);
		PrefabBuilder.Provide("Prefab/UI/Menu/CardPanelMaintenancePlate", () => PrefabBuilder.Filled<CardPanelMaintenancePlate>("CardPanelMaintenancePlate"));
		PrefabBuilder.Provide(UIManager.PARTS_PREFAB_ROOT + "TopBar", BuildTopBar);
		PrefabBuilder.Provide(UIManager.PARTS_PREFAB_ROOT + "Footer", BuildFooter);
		PrefabBuilder.Provide(UIManager.PARTS_PREFAB_ROOT + "NtRealNameRegister", () => PrefabBuilder.Filled<NtRealNameRegister>("NtRealNameRegister"));
		foreach (string name in new[] { "LoadingInScene", "LoadingInSceneCenter", "LoadingForNetworkOffline" })
		{
			string loadingName = name;
			PrefabBuilder.Provide(UIManager.LOADING_PREFAB_ROOT + loadingName, () => BuildLoadingInScene(loadingName, false, false));
		}
		PrefabBuilder.Provide(UIManager.LOADING_PREFAB_ROOT + "LoadingInSceneMatching", () => BuildLoadingInScene("LoadingInSceneMatching", true, false));
		PrefabBuilder.Provide(UIManager.LOADING_PREFAB_ROOT + "LoadingInSceneBattle", () => BuildLoadingInScene("LoadingInSceneBattle", false, true));
		PrefabBuilder.Provide(UIManager.LOADING_PREFAB_ROOT + "LoadingInDownLoad", BuildLoadingInDownLoad);
	}

	/// <summary>
	/// The splash: the two publishers' logos over a black backdrop that takes the tap to skip,
	/// and the two notice labels.
	/// </summary>
	public static GameObject BuildSplash()
	{
		GameObject root = new GameObject("Splash");
		root.AddComponent<UIPanel>();
		SplashUI splash = root.AddComponent<SplashUI>();
		UISprite bg = PrefabBuilder.Sprite(root, "BG", 1280, 720);
		bg.color = Color.black;
		bg.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(splash, "BG", bg);
		PrefabBuilder.Set(splash, "DortedorLogo", PrefabBuilder.Texture(root, "DortedorLogo", 512, 256));
		PrefabBuilder.Set(splash, "ZenvalorLogo", PrefabBuilder.Texture(root, "ZenvalorLogo", 512, 256));
		PrefabBuilder.Set(splash, "HappyLabel", PrefabBuilder.Label(root, "HappyLabel").gameObject);
		PrefabBuilder.Set(splash, "HappyLabel2", PrefabBuilder.Label(root, "HappyLabel2").gameObject);
		return root;
	}

	/// <summary>
	/// The title: the tap-to-start area, the version and player id, the menu and data transfer
	/// buttons, the top panel with the server list button and list, the account input and the
	/// anchors the screen moves, the backdrop with its atlas, the views the special titles
	/// show, and the login queue's and the overseas appeal's contents for their dialogs.
	/// </summary>
	public static GameObject BuildTitle()
	{
		GameObject root = new GameObject("Title");
		root.AddComponent<UIPanel>();
		TitleUI title = root.AddComponent<TitleUI>();

		UISprite bg = PrefabBuilder.Sprite(root, "BG", 1280, 720);
		bg.atlas = PrefabBuilder.Child<UIAtlas>(root, "TitleAtlas");
		PrefabBuilder.Set(title, "_bg", bg);
		GameObject parentTitleView = PrefabBuilder.Child(root, "TitleView");
		PrefabBuilder.Set(title, "_parentTitleView", parentTitleView);
		GameObject ntBgRoot = PrefabBuilder.Child(root, "NtBgRoot");
		ntBgRoot.SetActive(false);
		title._ntBgRoot = ntBgRoot;
		GameObject ntBgRoot2 = PrefabBuilder.Child(root, "NtBgRoot2");
		ntBgRoot2.SetActive(false);
		title._ntBgRoot2 = ntBgRoot2;

		UISprite touchStart = PrefabBuilder.Sprite(root, "BtnTouchStart", 1280, 720);
		touchStart.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(title, "BtnTouchStart", touchStart.gameObject);

		GameObject anchorC = PrefabBuilder.Child(root, "AnchorC");
		PrefabBuilder.Child(anchorC, "Effect");

		GameObject top = PrefabBuilder.Child(root, "TopPanelContent");
		top.AddComponent<UIPanel>();
		UIButton serverListButton = PrefabBuilder.Button(top, "TitleBtnServerList");
		serverListButton.gameObject.SetActive(false);
		GameObject serverList = PrefabBuilder.Child(top, "TitleServerList");
		serverList.AddComponent<DebugServerListView>();
		serverList.SetActive(false);
		GameObject accountInput = PrefabBuilder.Child(top, "TitleAccountInput");
		accountInput.SetActive(false);
		GameObject anchorTL = PrefabBuilder.Child(top, "AnchorTL");
		anchorTL.AddComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
		GameObject anchorB = PrefabBuilder.Child(top, "AnchorB");
		anchorB.AddComponent<UIAnchor>().side = UIAnchor.Side.Bottom;
		GameObject anchorBR = PrefabBuilder.Child(top, "AnchorBR");
		anchorBR.AddComponent<UIAnchor>().side = UIAnchor.Side.BottomRight;
		GameObject anchorBL = PrefabBuilder.Child(top, "AnchorBL");
		anchorBL.AddComponent<UIAnchor>().side = UIAnchor.Side.BottomLeft;

		PrefabBuilder.Set(title, "VersionIDLabel", PrefabBuilder.Label(anchorBR, "VersionIDLabel"));
		PrefabBuilder.Set(title, "UserIDLabel", PrefabBuilder.Label(anchorBL, "UserIDLabel"));
		GameObject menuObject = PrefabBuilder.Child(anchorTL, "ButtonMenuObject");
		UIButton menu = PrefabBuilder.Button(menuObject, "ButtonMenu");
		PrefabBuilder.Set(title, "ButtonMenuObject", menuObject);
		PrefabBuilder.Set(title, "ButtonMenu", menu);
		PrefabBuilder.Set(title, "ButtonMenuLabel", menu.GetComponentInChildren<UILabel>());
		UIButton transfer = PrefabBuilder.Button(anchorTL, "ButtonTransfer");
		PrefabBuilder.Set(title, "ButtonTransfer", transfer);
		PrefabBuilder.Set(title, "ButtonTransferLabel", transfer.GetComponentInChildren<UILabel>());
		PrefabBuilder.Set(title, "LoginInput", PrefabBuilder.Child<NguiObjs>(top, "LoginInput"));
		GameObject rating = PrefabBuilder.Child(anchorB, "Rating");
		PrefabBuilder.Set(title, "_ratingRoot", rating);
		PrefabBuilder.Set(title, "_ratingDisplayRootPanel", rating.AddComponent<UIPanel>());
		PrefabBuilder.Set(title, "HappyLabel", PrefabBuilder.Label(anchorB, "HappyLabel").gameObject);
		PrefabBuilder.Set(title, "ObjAddress", PrefabBuilder.Label(anchorB, "Address").gameObject);

		// 順番待ちと海外からのアクセスのダイアログの中身 (prefabs of their own)
		NtLoginQueueUI queue = new GameObject("NtLoginQueueUI").AddComponent<NtLoginQueueUI>();
		PrefabBuilder.Set(queue, "_positionLabel", PrefabBuilder.Label(queue.gameObject, "PositionLabel"));
		PrefabBuilder.Set(queue, "_waitTimeLabel", PrefabBuilder.Label(queue.gameObject, "WaitTimeLabel"));
		PrefabBuilder.Set(title, "m_LoginQueuePrefab", queue);
		NtLoginQueueEnterUI enter = new GameObject("NtLoginQueueEnterUI").AddComponent<NtLoginQueueEnterUI>();
		PrefabBuilder.Set(enter, "_enterButton", PrefabBuilder.Button(enter.gameObject, "EnterButton"));
		PrefabBuilder.Set(title, "m_LoginQueueEnterPrefab", enter);
		NtLoginQueueCancelUI cancel = new GameObject("NtLoginQueueCancelUI").AddComponent<NtLoginQueueCancelUI>();
		PrefabBuilder.Set(cancel, "_leaveButton", PrefabBuilder.Button(cancel.gameObject, "LeaveButton"));
		PrefabBuilder.Set(title, "m_LoginQueueCancelPrefab", cancel);
		NtOverseasIpBlockAppealUI appeal = new GameObject("NtOverseasIpBlockAppealUI").AddComponent<NtOverseasIpBlockAppealUI>();
		PrefabBuilder.Set(appeal, "_emailInput", PrefabBuilder.Child<UIInput>(appeal.gameObject, "EmailInput"));
		PrefabBuilder.Set(appeal, "_networkInput", PrefabBuilder.Child<UIInput>(appeal.gameObject, "NetworkInput"));
		PrefabBuilder.Set(appeal, "_messageInput", PrefabBuilder.Child<UIInput>(appeal.gameObject, "MessageInput"));
		PrefabBuilder.Set(title, "m_OverseasIpBlockAppealPrefab", appeal);
		return root;
	}

	/// <summary>The title's picture part, normal or special: its tap-to-start label.</summary>
	public static GameObject BuildChangeableTitle(string name)
	{
		GameObject root = new GameObject(name);
		ChangeableTitleUIParts parts = root.AddComponent<ChangeableTitleUIParts>();
		PrefabBuilder.Set(parts, "_labelTapToStart", PrefabBuilder.Label(root, "TapToStart"));
		return root;
	}

	/// <summary>
	/// The name input of a new player: the name's input and its caret, the confirm button, the
	/// card deck that draws a random name (its area, tap and motions) and the card it draws.
	/// </summary>
	public static GameObject BuildCreateNameView()
	{
		GameObject root = new GameObject("CreateNameView");
		root.AddComponent<UIPanel>();
		CreateNameDynamicView view = root.AddComponent<CreateNameDynamicView>();
		PrefabBuilder.Set(view, "bgObj", PrefabBuilder.Sprite(root, "BG", 1280, 720).gameObject);

		UISprite inputSprite = PrefabBuilder.Sprite(root, "InputName", 400, 60);
		inputSprite.gameObject.AddComponent<BoxCollider>();
		UIInputWizard input = inputSprite.gameObject.AddComponent<UIInputWizard>();
		input.label = PrefabBuilder.Label(inputSprite.gameObject, "Label");
		PrefabBuilder.Set(view, "inpName", input);
		PrefabBuilder.Set(view, "inpLabel", input.label);
		PrefabBuilder.Set(view, "blinkObj", PrefabBuilder.Sprite(inputSprite.gameObject, "Blink", 4, 40).gameObject);

		UIButton create = PrefabBuilder.Button(root, "BtnCreate");
		PrefabBuilder.Set(view, "createObj", create.gameObject);
		view.txtBtnCreate = create.GetComponentInChildren<UILabel>();

		GameObject drawArea = PrefabBuilder.Child(root, "DrawArea");
		PrefabBuilder.Set(view, "drawArea", drawArea);
		UISprite deckRoot = PrefabBuilder.Sprite(drawArea, "DeckRoot", 200, 280);
		deckRoot.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(view, "deckRoot", deckRoot.gameObject);
		PrefabBuilder.Set(view, "deckRootAnimation", PrefabBuilder.Animator(drawArea, "DeckAnimation",
			CreateNameDynamicView.ANIME_UNFOLD, CreateNameDynamicView.ANIME_FOLD));
		TweenPosition deckTween = deckRoot.gameObject.AddComponent<TweenPosition>();
		deckTween.enabled = false;
		PrefabBuilder.Set(view, "deckTwp", deckTween);
		PrefabBuilder.Set(view, "drawObj", PrefabBuilder.Button(drawArea, "BtnDraw").gameObject);
		UISprite cardBase = PrefabBuilder.Sprite(drawArea, "CardBase", 200, 280);
		PrefabBuilder.Set(view, "cardBase", cardBase);
		PrefabBuilder.Set(view, "cardBaseFx", PrefabBuilder.Child(cardBase.gameObject, "Fx"));
		PrefabBuilder.Set(view, "cardBaseAnimation", PrefabBuilder.Animator(cardBase.gameObject, "CardAnimation",
			"Idle", CreateNameDynamicView.ANIME_CREATENAME));
		return root;
	}

	/// <summary>How many rewards a row of the login bonus board holds.</summary>
	private const int LOGIN_BONUS_PER_ROW = 7;

	/// <summary>
	/// The login bonus: the title, skip button, touch prompt and next day's banner shared by the
	/// boards; the normal and the event boards, each a backdrop that takes the touch and the grid
	/// of reward rows; the reward's part; the stamps' effects; the dark screen it opens from; and
	/// the reward dialog's content.
	/// </summary>
	public static GameObject BuildLoginBonus()
	{
		GameObject root = new GameObject("LoginBonus");
		root.AddComponent<UIPanel>();
		Wizard.UI.LoginBonus.LoginBonusUI loginBonus = root.AddComponent<Wizard.UI.LoginBonus.LoginBonusUI>();

		Wizard.UI.LoginBonus.Common common = PrefabBuilder.Child<Wizard.UI.LoginBonus.Common>(root, "Common");
		PrefabBuilder.Fill(common);
		common.transform.Find("_label_touch").gameObject.AddComponent<TweenAlpha>().enabled = false;
		GameObject skip = common.transform.Find("_obj_skipBtn").gameObject;
		skip.AddComponent<BoxCollider>();
		skip.SetActive(false);
		common.transform.Find("_obj_touchRoot").gameObject.SetActive(false);
		PrefabBuilder.Set(loginBonus, "_common", common);
		PrefabBuilder.Set(loginBonus, "_normal", LoginBonusBoard<Wizard.UI.LoginBonus.Normal>(root, "Normal"));
		PrefabBuilder.Set(loginBonus, "_special", LoginBonusBoard<Wizard.UI.LoginBonus.Special>(root, "Special"));

		Wizard.UI.LoginBonus.Item item = PrefabBuilder.Child<Wizard.UI.LoginBonus.Item>(root, "Item");
		PrefabBuilder.Fill(item);
		item.gameObject.SetActive(false);
		PrefabBuilder.Set(loginBonus, "_parts_item", item);
		PrefabBuilder.Set(loginBonus, "_effectRoot", PrefabBuilder.Child(root, "Effect"));
		GameObject black = PrefabBuilder.Child(root, "BlackScreen");
		UISprite blackSprite = PrefabBuilder.Sprite(black, "Sprite", 1280, 720);
		blackSprite.color = Color.black;
		black.SetActive(false);
		PrefabBuilder.Set(loginBonus, "_blackScreenRoot", black);
		PrefabBuilder.Set(loginBonus, "_blackScreenSprite", blackSprite);
		PrefabBuilder.Set(loginBonus, "_parts_rewardDialog", RewardBase.BuildPrefab().GetComponent<RewardBase>());
		return root;
	}

	/// <summary>A board of the login bonus: its backdrop and collider, the list's panel, and the grid of rows.</summary>
	private static T LoginBonusBoard<T>(GameObject parent, string name) where T : Wizard.UI.LoginBonus.Base
	{
		T board = PrefabBuilder.Child<T>(parent, name);
		UITexture background = PrefabBuilder.Texture(board.gameObject, "Background", 1280, 720);
		PrefabBuilder.Set(board, "_tex_background", background);
		PrefabBuilder.Set(board, "_collider_background", background.gameObject.AddComponent<BoxCollider>());
		UIPanel list = PrefabBuilder.Child<UIPanel>(board.gameObject, "ItemList");
		PrefabBuilder.Set(board, "_item_list_root", list);
		UIGrid column = PrefabBuilder.Child<UIGrid>(list.gameObject, "Column");
		PrefabBuilder.Set(board, "_grid_column", column);
		UIGrid row = PrefabBuilder.Child<UIGrid>(column.gameObject, "Row");
		row.maxPerLine = LOGIN_BONUS_PER_ROW;
		PrefabBuilder.Set(board, "_parts_grid_row", row);
		PrefabBuilder.Fill(board);
		board.gameObject.SetActive(false);
		return board;
	}

	/// <summary>How many of each list a my page's page has (card panels, their labels...); the card
	/// panels' motion goes up to four.</summary>
	private const int MY_PAGE_LIST_COUNT = 4;

	/// <summary>
	/// My page: the layer the pages and the header go under, the home's fixed part (centre card,
	/// character menu, card detail) and one prefab for each page, in MyPageMenu's order, each
	/// with placeholders for what its script binds.
	/// </summary>
	public static GameObject BuildMyPage()
	{
		GameObject root = new GameObject("MyPage");
		root.AddComponent<UIPanel>();
		MyPageMenu menu = root.AddComponent<MyPageMenu>();
		GameObject layerRoot = PrefabBuilder.Child(root, "PanelMyPage");
		PrefabBuilder.Set(menu, "_myPageLayerRoot", layerRoot);
		PrefabBuilder.Set(menu, "_homeStatic", BuildMyPageHomeStatic(layerRoot, menu));

		PrefabBuilder.Set(menu, "_pagePrefabHome", MyPagePage<MyPageItemHome>("Home"));
		PrefabBuilder.Set(menu, "_pagePrefabSoroPlay", MyPagePage<MyPageItemSoroPlay>("SoroPlay"));
		PrefabBuilder.Set(menu, "_pagePrefabBattle", MyPagePage<MyPageItemBattle>("Battle"));
		PrefabBuilder.Set(menu, "_pagePrefabArena", MyPagePage<MyPageItemArena>("Arena"));
		PrefabBuilder.Set(menu, "_pagePrefabCard", MyPagePage<NtMyPageItemCard>("Card"));
		PrefabBuilder.Set(menu, "_pagePrefabShop", MyPagePage<MyPageItemShop>("Shop"));
		PrefabBuilder.Set(menu, "_pagePrefabOther", MyPagePage<MyPageItemOther>("Other"));
		PrefabBuilder.Fill(menu, 1, MY_PAGE_LIST_COUNT);
		return root;
	}

	/// <summary>
	/// The home's fixed part (HomeStatic, which the card detail finds by its path): the deck's
	/// cards on a circle the camera card looks at and the chosen card in front; the strip of
	/// textures a swipe scrolls to turn the circle, with the evolve and card detail buttons; and
	/// the small card detail with the touch areas that turn the card or close it.
	/// </summary>
	private static MyPageHomeStatic BuildMyPageHomeStatic(GameObject layerRoot, MyPageMenu menu)
	{
		GameObject home = PrefabBuilder.Child(layerRoot, "HomeStatic");
		MyPageHomeStatic homeStatic = home.AddComponent<MyPageHomeStatic>();
		MyPageCenterCard centerCard = home.AddComponent<MyPageCenterCard>();
		GameObject contents = PrefabBuilder.Child(home, "Root");
		GameObject cardCircle = PrefabBuilder.Child(contents, "CardOya");
		centerCard.CardOyaObj = cardCircle;
		centerCard.CardDetailOya = PrefabBuilder.Child(contents, "CardDetailOya");
		GameObject cardTween = PrefabBuilder.Child(centerCard.CardDetailOya, "CardDetailTween");
		PrefabBuilder.Set(centerCard, "CardDetailTweenObj", cardTween);
		PrefabBuilder.Set(centerCard, "CameraCard", PrefabBuilder.Child(contents, "CameraCard"));

		MyPageCharaMenu charaMenu = PrefabBuilder.Child<MyPageCharaMenu>(contents, "CharaMenu");
		UIButton evolve = PrefabBuilder.Button(charaMenu.gameObject, "SinkaButton");
		PrefabBuilder.Set(charaMenu, "sinkaButton", evolve);
		PrefabBuilder.Set(charaMenu, "labelSinkaButton", evolve.GetComponentInChildren<UILabel>());
		UIButton cardDetailButton = PrefabBuilder.Button(charaMenu.gameObject, "CardDetailButton");
		PrefabBuilder.Set(charaMenu, "cardDetailButton", cardDetailButton);
		PrefabBuilder.Set(charaMenu, "labelCardDetailButton", cardDetailButton.GetComponentInChildren<UILabel>());
		GameObject scrollObj = PrefabBuilder.Child(charaMenu.gameObject, "Scroll");
		scrollObj.AddComponent<UIPanel>();
		PrefabBuilder.Set(charaMenu, "scroll", scrollObj.AddComponent<UIScrollView>());
		GameObject texBase = PrefabBuilder.Child(scrollObj, "TexBase");
		PrefabBuilder.Set(charaMenu, "texBase", texBase);
		PrefabBuilder.Set(charaMenu, "scrollCenterOnChild", texBase.AddComponent<UICenterOnChild>());
		PrefabBuilder.Set(charaMenu, "originalTex", PrefabBuilder.Texture(texBase, "OriginalTex", 100, 140));
		UISprite swipe = PrefabBuilder.Sprite(charaMenu.gameObject, "ScrollCollider", 1280, 500);
		swipe.gameObject.AddComponent<BoxCollider>();
		swipe.gameObject.AddComponent<UIDragScrollView>();
		PrefabBuilder.Set(charaMenu, "scrollColliderObj", swipe.gameObject);
		PrefabBuilder.Set(charaMenu, "cardManager", centerCard);
		PrefabBuilder.Set(charaMenu, "CardMainObj", cardCircle);

		MyPageCardDetail cardDetail = PrefabBuilder.Child<MyPageCardDetail>(contents, "CardDetail");
		PrefabBuilder.Set(cardDetail, "prefabCardDetailWindow", SimpleCardDetail.BuildPrefab());
		PrefabBuilder.Set(cardDetail, "m_CardObj", cardTween);
		UISprite cardTouch = PrefabBuilder.Sprite(cardDetail.gameObject, "CardTouch", 300, 400);
		cardTouch.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(cardDetail, "m_TouchEventListener", UIEventListener.Get(cardTouch.gameObject));
		UISprite backTouch = PrefabBuilder.Sprite(cardDetail.gameObject, "TouchColliderBG", 1280, 720);
		backTouch.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(cardDetail, "_touchColliderBG", UIEventListener.Get(backTouch.gameObject));

		PrefabBuilder.Set(centerCard, "m_CardDetail", cardDetail);
		PrefabBuilder.Set(centerCard, "cardMoveManager", charaMenu);
		PrefabBuilder.Set(homeStatic, "_centerCardMove", centerCard);
		PrefabBuilder.Set(homeStatic, "_charaMenu", charaMenu);
		PrefabBuilder.Set(homeStatic, "_cardDetail", cardDetail);
		PrefabBuilder.Set(homeStatic, "_contentsRoot", contents);
		PrefabBuilder.Set(homeStatic, "_myPageMenu", menu);
		return homeStatic;
	}

	/// <summary>
	/// The backdrop of the my page card's enlarged view, whose tap closes it.
	/// </summary>
	public static GameObject BuildCardViewModeBG()
	{
		GameObject root = new GameObject("ZenvaLor_CardViewModeBG");
		UISprite bg = PrefabBuilder.Sprite(root, "CardViewBG", 1280, 720);
		bg.gameObject.AddComponent<BoxCollider>();
		bg.gameObject.SetActive(false);
		return root;
	}

	/// <summary>
	/// My page's banner: the banners in a scroll view that wraps them and centres the chosen one,
	/// its background (Anchor/Bg), the left and right buttons, and a banner's image that takes taps.
	/// </summary>
	private static GameObject BuildMyPageBanner()
	{
		GameObject root = new GameObject("MyPageBanner");
		MyPageBanner banner = root.AddComponent<MyPageBanner>();
		PrefabBuilder.Sprite(PrefabBuilder.Child(root, "Anchor"), "Bg", 600, 200);
		GameObject scroll = PrefabBuilder.Child(root, "ScrollView");
		scroll.AddComponent<UIPanel>();
		banner.scrollViewNt = scroll.AddComponent<UIScrollView>();
		GameObject contents = PrefabBuilder.Child(scroll, "Contents");
		PrefabBuilder.Set(banner, "_uiWrapContent", contents.AddComponent<UIWrapContent>());
		PrefabBuilder.Set(banner, "_uiCenterOnChild", contents.AddComponent<UICenterOnChild>());
		UITexture image = new GameObject("BannerImage").AddComponent<UITexture>();
		image.width = 600;
		image.height = 200;
		image.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(banner, "_bannerImagePrefab", image.gameObject);
		// the pager: a marker a banner, in a grid
		PrefabBuilder.Set(banner, "_pagerPrefab", PrefabBuilder.Sprite(root, "Pager", 20, 20).gameObject);
		PrefabBuilder.Set(banner, "_pagerBaseObject", PrefabBuilder.Child<UIGrid>(root, "PagerBase").gameObject);
		PrefabBuilder.Fill(banner);
		return root;
	}

	/// <summary>The list of banners: a scroll view with its grid of banners, the scroll bar and the drag area.</summary>
	private static NtBannerList BuildBannerList(GameObject parent)
	{
		NtBannerList list = PrefabBuilder.Child<NtBannerList>(parent, "NtBannerList");
		GameObject scroll = PrefabBuilder.Child(list.gameObject, "ScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		PrefabBuilder.Set(list, "ScrollViewObject", scroll);
		PrefabBuilder.Set(list, "GridContents", PrefabBuilder.Child<UIGrid>(scroll, "Grid"));
		PrefabBuilder.Fill(list);
		EventPrefabs.AddBannerListParts(list);
		return list;
	}

	/// <summary>
	/// The matching view; its rank-up chart holds the parts it copies: a match (its number, orb
	/// and result labels) and the cursor, each a group of the chart's.
	/// </summary>
	private static GameObject BuildRankMatch()
	{
		RankMatchUI view = ShopPrefabs.BuildPart<RankMatchUI>();
		BattleChartUI chart = view.GetComponentInChildren<BattleChartUI>(true);
		foreach (string name in new[] { "m_matchOriginal", "m_selecterOriginal" })
		{
			FieldInfo field = typeof(BattleChartUI).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			object group = Activator.CreateInstance(field.FieldType);
			GameObject parent = PrefabBuilder.Child(chart.gameObject, name);
			foreach (FieldInfo part in field.FieldType.GetFields())
			{
				part.SetValue(group, part.FieldType == typeof(GameObject) ? parent : part.FieldType == typeof(UILabel) ? PrefabBuilder.Label(parent, part.Name) : (object)PrefabBuilder.Sprite(parent, part.Name));
			}
			field.SetValue(chart, group);
		}
		return view.gameObject;
	}

	/// <summary>A hand card: the frame and its low detail frame, each a mesh without art, its levels of detail.</summary>
	private static GameObject BuildHandCard(string kind)
	{
		GameObject card = new GameObject(kind);
		List<LOD> lods = new List<LOD>();
		foreach (string part in new[] { "Frame", "FrameLow" })
		{
			GameObject frame = PrefabBuilder.Child(card, part);
			frame.AddComponent<MeshFilter>();
			lods.Add(new LOD(1f / (lods.Count + 1), new Renderer[] { frame.AddComponent<MeshRenderer>() }));
		}
		// the frame, then the low frame, as the card's levels of detail
		card.AddComponent<LODGroup>().SetLODs(lods.ToArray());
		return card;
	}

	/// <summary>A card's label part (Cost, Atk, Life, Name) with its label ("CostLabel").</summary>
	private static GameObject BuildCardDeco(string part)
	{
		GameObject deco = new GameObject(part);
		PrefabBuilder.Label(deco, part + "Label");
		return deco;
	}

	/// <summary>A page of my page: a prefab of its own, its script's fields filled.</summary>
	private static GameObject MyPagePage<T>(string name) where T : MyPageItem
	{
		GameObject page = new GameObject("MyPageItem" + name);
		page.AddComponent<UIPanel>();
		T item = page.AddComponent<T>();
		PrefabBuilder.Fill(item, 1, MY_PAGE_LIST_COUNT);
		if (item is MyPageItemBattle)
		{
			PrefabBuilder.Set(item, "_cardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>());
			RoomPrefabs.AddBattlePageParts(item as MyPageItemBattle);
		}
		if (item is MyPageItemShop)
		{
			ShopPrefabs.BuildSpotCardExchange(PrefabBuilder.Get<Wizard.SpotCardExchangeDialog>(item, "_dialogSpotCardExchange"));
		}
		if (item is MyPageItemHome)
		{
			PrefabBuilder.Set(item, "_bannerPrefab", BuildMyPageBanner());
			PrefabBuilder.Set(item, "_subBannerPrefab", PrefabBuilder.Filled<MyPageSubBanner>("MyPageSubBanner"));
			NtMyPageBannerListWrap bannerList = PrefabBuilder.Get<NtMyPageBannerListWrap>(item, "_bannerList");
			bannerList.ntBannerList = BuildBannerList(bannerList.gameObject);
			MyScreensPrefabs.BuildHomeBackground(item as MyPageItemHome);
			ActivityPrefabs.BuildBackFlowButton(item as MyPageItemHome);
		}
		if (item is MyPageItemOther)
		{
			// the other page's buttons, a screen part of its own, and what moves them
			Wizard.MyPageOtherButtons buttons = PrefabBuilder.Child<Wizard.MyPageOtherButtons>(page, "MyPageOtherButtons");
			PrefabBuilder.Fill(buttons);
			// each button calls the handler its name tells (profile, friends, ranking, settings, replays...)
			foreach (FieldInfo field in typeof(Wizard.MyPageOtherButtons).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				UIButton button = field.GetValue(buttons) as UIButton;
				string handler = field.Name.StartsWith("_btn") ? "OnBtn" + field.Name.Substring(4) : null;
				handler = handler == "OnBtnItemsHistory" ? "OnBtnItemHistory" : handler == "OnBtnContact" ? "OnBtnContactSupport" : handler == "OnBtnTicketCount" ? "OnBtnUserTicketCount" : handler;
				if (button != null && handler != null && typeof(Wizard.MyPageOtherButtons).GetMethod(handler, Type.EmptyTypes) != null)
				{
					EventDelegate.Add(button.onClick, new EventDelegate(buttons, handler));
				}
			}
			PrefabBuilder.Set(item, "_otherButtons", buttons);
			SettingsPrefabs.AddOtherButtonParts(buttons);
			PhoneBindPrefabs.AddOtherButtonParts(buttons);
			PrefabBuilder.Set(PrefabBuilder.Get<MyPageOtherButtonMove>(item, "_otherButtonMove"), "_myPageOtherBtns", buttons);
		}
		MyPageItemArena arena = item as MyPageItemArena;
		if (arena != null)
		{
			// the colosseum's card panel and entry are parts of their own
			PrefabBuilder.Fill(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel").gameObject.AddComponent<ColosseumCardPanel>());
			PrefabBuilder.Fill(PrefabBuilder.Get<GameObject>(arena, "_colosseumEntryRoot").AddComponent<ColosseumEntry>());
			ArenaPrefabs.AddArenaParts(arena);
			GatheringPrefabs.AddArenaParts(arena);
		}
		// each card panel fades by a panel of its own
		foreach (MyPageCardPanel panel in item.CardPanelList ?? new MyPageCardPanel[0])
		{
			panel.gameObject.AddComponent<UIPanel>();
		}
		return page;
	}

	/// <summary>
	/// The header: back button, title, the name window with rank and emblem, battle points, the
	/// crystal and rupy counts with their buy buttons, and the exchange currency.
	/// </summary>
	public static GameObject BuildTopBar()
	{
		GameObject root = new GameObject("TopBar");
		root.AddComponent<UIWidget>();
		TopBar topBar = root.AddComponent<TopBar>();
		topBar.BackButton = PrefabBuilder.Button(root, "BackButton");
		topBar.BackButtonLabel = topBar.BackButton.GetComponentInChildren<UILabel>();
		topBar.TitleObject = PrefabBuilder.Child(root, "Title");
		topBar.TitleLabel = PrefabBuilder.Label(topBar.TitleObject, "TitleLabel");
		// the title label as the header's first label (a screen puts its help button beside it)
		root.AddComponent<NguiObjs>().labels = new[] { topBar.TitleLabel };

		topBar.NameWindowObject = PrefabBuilder.Child(root, "NameWindow");
		topBar.NameWindowBg = PrefabBuilder.Sprite(topBar.NameWindowObject, "Bg", 300, 60).gameObject;
		topBar.NameLabel = PrefabBuilder.Label(topBar.NameWindowObject, "NameLabel");
		topBar.BtnShowPersonal = PrefabBuilder.Button(topBar.NameWindowObject, "BtnShowPersonal").gameObject;
		topBar.RankTexture = PrefabBuilder.Texture(topBar.NameWindowObject, "Rank", 48, 48);
		topBar.EmblemTexture = PrefabBuilder.Texture(topBar.NameWindowObject, "Emblem", 48, 48);
		topBar.BattlePointObject = PrefabBuilder.Child(topBar.NameWindowObject, "BattlePoint");
		topBar.BattlePointLabel = PrefabBuilder.Label(topBar.BattlePointObject, "BattlePointLabel");

		topBar.TopRightObject = PrefabBuilder.Child(root, "TopRight");
		topBar.CrystalLabel = PrefabBuilder.Label(topBar.TopRightObject, "CrystalLabel", "0");
		topBar.RupyLabel = PrefabBuilder.Label(topBar.TopRightObject, "RupyLabel", "0");
		topBar.BuyCrystalButton = PrefabBuilder.Button(topBar.TopRightObject, "BuyCrystalButton");
		topBar.BuyRupyButton = PrefabBuilder.Button(topBar.TopRightObject, "BuyRupyButton");
		topBar.ExchangeCurrencyObject = PrefabBuilder.Child(topBar.TopRightObject, "ExchangeCurrency");
		topBar.ExchangeCurrencyLabel = PrefabBuilder.Label(topBar.ExchangeCurrencyObject, "ExchangeCurrencyLabel");
		topBar.ExchangeCurrencyObject.SetActive(false);
		return root;
	}

	/// <summary>
	/// The footer: a button for each page of my page, in MyPageMenu's order, with its label and
	/// current mark, the badges of the story, arena, shop and other pages, and the invite and
	/// solo play icons.
	/// </summary>
	public static GameObject BuildFooter()
	{
		GameObject root = new GameObject("Footer");
		root.AddComponent<UIPanel>();
		Footer footer = root.AddComponent<Footer>();
		footer._footerMenuObj = PrefabBuilder.Child(root, "FooterMenu");
		string[] names = System.Enum.GetNames(typeof(Footer.Kind));
		footer._underButtons = new UIButton[names.Length];
		footer.UnderButtonLabels = new UILabel[names.Length];
		footer._currentMarks = new GameObject[names.Length];
		foreach (Footer.Kind kind in System.Enum.GetValues(typeof(Footer.Kind)))
		{
			int index = (int)kind;
			UIButton button = PrefabBuilder.Button(footer._footerMenuObj, "Button" + kind);
			footer._underButtons[index] = button;
			footer.UnderButtonLabels[index] = button.GetComponentInChildren<UILabel>();
			GameObject mark = PrefabBuilder.Sprite(button.gameObject, "Current", 160, 8).gameObject;
			mark.SetActive(false);
			footer._currentMarks[index] = mark;
		}
		footer._storyBadge = Badge(footer._underButtons[(int)Footer.Kind.Story], "Badge");
		footer._arenaBadge = Badge(footer._underButtons[(int)Footer.Kind.Arena], "Badge");
		footer._shopBadge = Badge(footer._underButtons[(int)Footer.Kind.Shop], "Badge");
		footer._otherBadge = Badge(footer._underButtons[(int)Footer.Kind.Other], "Badge");
		footer._inviteIcon = Badge(footer._underButtons[(int)Footer.Kind.Battle], "InviteIcon");
		footer._soloPlayIcon = Badge(footer._underButtons[(int)Footer.Kind.Story], "SoloPlayIcon");
		return root;
	}

	private static GameObject Badge(UIButton button, string name)
	{
		GameObject badge = PrefabBuilder.Sprite(button.gameObject, name, 24, 24).gameObject;
		badge.SetActive(false);
		return badge;
	}

	/// <summary>
	/// A loading overlay: the collider that holds taps, the dark "Bg" it shows, and the label
	/// with its dots. Matching says the matching text; battle's draws a card when given the card
	/// objects, which this plain one has none of.
	/// </summary>
	public static GameObject BuildLoadingInScene(string name, bool isMatching, bool isBattle)
	{
		GameObject root = new GameObject(name);
		root.AddComponent<UIPanel>();
		root.AddComponent<BoxCollider>();
		LoadingInScene loading = root.AddComponent<LoadingInScene>();
		UISprite bg = PrefabBuilder.Sprite(root, "Bg", 1280, 720);
		bg.color = Color.black;
		PrefabBuilder.Set(loading, "LoadingLabel", PrefabBuilder.Label(root, "LoadingLabel"));
		PrefabBuilder.Set(loading, "Matching", isMatching);
		PrefabBuilder.Set(loading, "Battle", isBattle);
		if (isBattle)
		{
			// the battle's loading shows its progress (and the wait for the opponent)
			LoadingBase progress = PrefabBuilder.Child<LoadingBase>(root, "Progress");
			PrefabBuilder.Set(progress, "ParLabel", PrefabBuilder.Label(progress.gameObject, "ParLabel"));
			PrefabBuilder.Set(progress, "LoadTextLabel", PrefabBuilder.Label(progress.gameObject, "LoadTextLabel"));
			PrefabBuilder.Set(loading, "Progress", progress);
		}
		return root;
	}

	/// <summary>
	/// The download's loading screen: the percent done and the loading text over a backdrop.
	/// </summary>
	public static GameObject BuildLoadingInDownLoad()
	{
		GameObject root = new GameObject("LoadingInDownLoad");
		root.AddComponent<UIPanel>();
		root.AddComponent<BoxCollider>();
		LoadingBase loading = root.AddComponent<LoadingBase>();
		PrefabBuilder.Set(loading, "BGTexture", PrefabBuilder.Texture(root, "BG", 1280, 720));
		PrefabBuilder.Set(loading, "ParLabel", PrefabBuilder.Label(root, "ParLabel", "0%"));
		PrefabBuilder.Set(loading, "LoadTitleLabel", PrefabBuilder.Label(root, "LoadTitleLabel"));
		PrefabBuilder.Set(loading, "LoadTextLabel", PrefabBuilder.Label(root, "LoadTextLabel"));
		return root;
	}
}
