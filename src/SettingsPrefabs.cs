using UnityEngine;
using Wizard.Dialog.Setting;

/// <summary>
/// The dialogs of the other page's buttons that no other builder makes, in their plainest
/// working form: the settings the setting button opens.
/// </summary>
public static class SettingsPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "OptionSetting", () => BuildSetting<OptionSetting>("OptionSetting"));
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "Setting", () => BuildSetting<SettingBase>("Setting"));
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "AccountBase", BuildAccountBase);
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "SwitchLanguage", BuildSwitchLanguage);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.ContestQuizzes, BuildContestQuizzes);
		PrefabBuilder.Provide("UI/ContestQuizzes/ContestQuizzesVoteDetailPopup", () => PrefabBuilder.Filled<ContestQuizzesVoteDetailPopup>("ContestQuizzesVoteDetailPopup", 2));
		PrefabBuilder.Provide("UI/ContestQuizzes/ContestQuizzesAfterVotePopup", () => PrefabBuilder.Filled<ContestQuizzesVoteDetailPopup>("ContestQuizzesAfterVotePopup", 2));
	}

	/// <summary>
	/// The data link's page (its panel): its containers (the top one with its line), the ID and
	/// password input, the password setting, and a button of each way of transfer.
	/// </summary>
	private static GameObject BuildAccountBase()
	{
		// built inactive, the page waking once its parts are there
		GameObject root = new GameObject("AccountBase");
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		Wizard.AccountBase account = root.AddComponent<Wizard.AccountBase>();
		PrefabBuilder.Fill(account, 2);
		PrefabBuilder.Child(PrefabBuilder.Get<GameObject>(account, "TopContainer"), "line");
		foreach (NguiObjs buttons in new[] { account.BtnTransferCode, account.BtnGameCenter, account.BtnGoogle, account.BtnFaceBook, account.BtnApple, account.ButtonGetCode })
		{
			buttons.buttons = new[] { PrefabBuilder.Button(buttons.gameObject, "Button") };
			buttons.labels = new[] { PrefabBuilder.Label(buttons.gameObject, "TopLabel"), PrefabBuilder.Label(buttons.gameObject, "BottomLabel") };
		}
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// The contest quizzes' screen: its main page (the tabs of the quizzes held now and of those to
	/// come, each a list) and its vote page (the quiz's candidates), the rows they copy, and the
	/// card detail.
	/// </summary>
	private static GameObject BuildContestQuizzes()
	{
		// a screen stays inactive: UIManager shows the copy it makes
		GameObject root = new GameObject(UIManager.ViewScene.ContestQuizzes.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		ContestQuizzesUI quizzes = root.AddComponent<ContestQuizzesUI>();
		PrefabBuilder.Set(quizzes, "_contestQuizzesCurrentItem", PrefabBuilder.Filled<ContestQuizzesCurrentItem>("ContestQuizzesCurrentItem"));
		PrefabBuilder.Set(quizzes, "_contestQuizzesNextItem", PrefabBuilder.Filled<ContestQuizzesNextItem>("ContestQuizzesNextItem"));
		PrefabBuilder.Set(quizzes, "_contestQuizzesVoteItem", PrefabBuilder.Filled<ContestQuizzesVoteItem>("ContestQuizzesVoteItem", 2));
		PrefabBuilder.Set(quizzes, "_cardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>());
		// the main page and the vote page
		PrefabBuilder.Fill(quizzes, 1, 2);
		foreach (string list in new[] { "_scrollViewPanelCurrent", "_scrollViewPanelNext", "_scrollViewPanelVote" })
		{
			GameObject panel = PrefabBuilder.Get<GameObject>(quizzes, list);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<UIScrollView>();
			panel.AddComponent<UIGrid>();
		}
		return root;
	}

	/// <summary>
	/// The language's choice: the text and voice languages chosen, each on a button that opens
	/// the list to choose from.
	/// </summary>
	private static GameObject BuildSwitchLanguage()
	{
		GameObject root = new GameObject("SwitchLanguage");
		SwitchLanguage language = root.AddComponent<SwitchLanguage>();
		UIButton text = PrefabBuilder.Button(root, "BtnTextLanguage");
		UIButton voice = PrefabBuilder.Button(root, "BtnVoiceLanguage");
		PrefabBuilder.Set(language, "_labelSelectTextLanguage", text.GetComponentInChildren<UILabel>());
		PrefabBuilder.Set(language, "_labelSelectVoiceLanguage", voice.GetComponentInChildren<UILabel>());
		EventDelegate.Add(text.onClick, new EventDelegate(language, "CreateSwitchTextLanguageDialog"));
		EventDelegate.Add(voice.onClick, new EventDelegate(language, "CreateSwitchVoiceLanguageDialog"));
		return root;
	}

	/// <summary>The other page's buttons' parts: the item history's scroll list.</summary>
	public static void AddOtherButtonParts(Wizard.MyPageOtherButtons buttons)
	{
		PrefabBuilder.Set(buttons, "_dialogRewardScroll", BuildRewardScroll());
		PrefabBuilder.Set(buttons, "_dialogUserTicketCountPrefab", BuildTicketCount());
		PrefabBuilder.Set(buttons, "_dialogNotificationMenu", BuildNotificationMenu());
		PrefabBuilder.Set(buttons, "_dialogContactMenu", BuildContactMenu());
	}

	/// <summary>The contact's menu: a button to the support's form and one to the report's.</summary>
	private static GameObject BuildContactMenu()
	{
		GameObject root = new GameObject("DialogContactMenu");
		Wizard.UI.Dialog.DialogContactMenu menu = root.AddComponent<Wizard.UI.Dialog.DialogContactMenu>();
		EventDelegate.Add(PrefabBuilder.Button(root, "BtnContact").onClick, new EventDelegate(menu, "OnBtnContact"));
		EventDelegate.Add(PrefabBuilder.Button(root, "BtnReport").onClick, new EventDelegate(menu, "OnBtnReport"));
		return root;
	}

	/// <summary>Rows of the ticket list's scroll view, reused as it scrolls.</summary>
	private const int TICKET_ROWS = 5;

	/// <summary>
	/// The tickets held: a scroll view whose wrapped rows each show a ticket (name, icon, number
	/// held, time limit and the button to where it is used), its scroll bar sized by the rows, and
	/// what shows while none is held.
	/// </summary>
	private static GameObject BuildTicketCount()
	{
		GameObject root = new GameObject("UserTicketCountDialog");
		UserTicketCountDialog tickets = root.AddComponent<UserTicketCountDialog>();
		GameObject view = PrefabBuilder.Child(root, "ScrollView");
		view.AddComponent<UIPanel>();
		UIScrollView scrollView = view.AddComponent<UIScrollView>();
		UIWrapContent wrap = PrefabBuilder.Child<UIWrapContent>(view, "WrapContent");
		for (int row = 0; row < TICKET_ROWS; row++)
		{
			GameObject item = PrefabBuilder.Child(wrap.gameObject, "Row" + row);
			PrefabBuilder.Fill(item.AddComponent<UserTicketCountContents>());
		}
		PrefabBuilder.Set(tickets, "_wrapContents", wrap);
		GameObject bar = PrefabBuilder.Child(root, "ScrollBar");
		PrefabBuilder.Sprite(bar, "Foreground");
		UIScrollBarWrapContent scrollBar = bar.AddComponent<UIScrollBarWrapContent>();
		scrollView.verticalScrollBar = scrollBar;
		PrefabBuilder.Set(tickets, "_wrapScrollbarContents", scrollBar);
		WrapContentsScrollBarSize size = PrefabBuilder.Child<WrapContentsScrollBarSize>(view, "Contents");
		size.wrapContent = wrap;
		PrefabBuilder.Set(tickets, "_wrapScrollbarSize", size);
		PrefabBuilder.Fill(tickets);
		return root;
	}

	/// <summary>
	/// The notices' menu: a button to each page of the terms (use, copyright, privacy), and the
	/// rating button, hidden.
	/// </summary>
	private static GameObject BuildNotificationMenu()
	{
		// built inactive, the menu waking once its parts are there
		GameObject root = new GameObject("NotificationMenu");
		root.SetActive(false);
		Wizard.NotificationMenu menu = root.AddComponent<Wizard.NotificationMenu>();
		PrefabBuilder.Fill(menu);
		foreach (string page in new[] { "OnBtnTOS", "OnBtnCopyright", "OnBtnPrivacyPolicy" })
		{
			EventDelegate.Add(PrefabBuilder.Button(root, page.Substring(2)).onClick, new EventDelegate(menu, page));
		}
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// The item history's list: a scroll view whose wrapped rows are copies of the row, its scroll
	/// bar sized by the rows, and the label shown while the history is empty.
	/// </summary>
	private static GameObject BuildRewardScroll()
	{
		GameObject root = new GameObject("DialogRewardScroll");
		DialogRewardScroll scroll = root.AddComponent<DialogRewardScroll>();
		PrefabBuilder.WrappedScroll(scroll, root);
		PrefabBuilder.Fill(scroll);
		return root;
	}

	/// <summary>
	/// The settings (the other page's settings, or the plain ones of the quality button): the
	/// scroll view its rows go in, and the toggle, slider and effect slider rows it copies (title,
	/// toggle or slider, separator line; the effect slider with its tip and help mark).
	/// </summary>
	private static GameObject BuildSetting<T>(string name) where T : SettingBase
	{
		GameObject root = new GameObject(name);
		T setting = root.AddComponent<T>();
		PrefabBuilder.Fill(setting);
		GameObject scroll = PrefabBuilder.Get<GameObject>(setting, "m_scrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		if (setting is OptionSetting)
		{
			PrefabBuilder.Set(setting, "_itemRoot", scroll);
		}
		foreach (string row in new[] { "m_itemToggle", "m_itemSlider", "m_itemEffectSlider" })
		{
			GameObject template = PrefabBuilder.Get<GameObject>(setting, row);
			Component item = row == "m_itemToggle" ? (Component)template.AddComponent<ItemToggle>() : template.AddComponent<ItemSlider>();
			if (item is ItemSlider)
			{
				PrefabBuilder.Set(item, "m_parant", setting);
			}
			PrefabBuilder.Fill(item);
			if (item is ItemSlider)
			{
				// the slider's thumb drags the scroll view too; its bar's length is what a drag moves along
				UISlider slider = PrefabBuilder.Get<UISlider>(item, "m_slider");
				PrefabBuilder.Child<UIDragScrollView>(slider.gameObject, "Thumb");
				slider.backgroundWidget = PrefabBuilder.Get<UISprite>(item, "m_backgroundSprite");
				slider.backgroundWidget.width = SLIDER_LENGTH;
			}
			// a prefab of its own the rows are copied from, not a row of the settings
			template.transform.parent = null;
		}
		return root;
	}

	/// <summary>The length of a setting's slider bar.</summary>
	private const int SLIDER_LENGTH = 400;
}
