using System;
using UnityEngine;
using Wizard;

/// <summary>
/// The social screens' parts that ScreenPrefabs leaves plain, built in code in their plainest
/// working form: the friends' category buttons, id search and rows, the profile's emblem and
/// degree choices, the guild's categories and chat. UIPrefabs registers them with the others.
/// </summary>
public static class SocialPrefabs
{
	/// <summary>Rows a friends' list shows at once.</summary>
	private const int FRIEND_ROWS = 6;

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Friend, BuildFriend);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Profile, BuildProfile);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Guild, BuildGuild);
		PrefabBuilder.Provide("UI/layoutParts/Guild/GuildSettingDialog", BuildGuildSetting);
	}

	/// <summary>The guild's settings (making a guild): the name's input showing in the name's label.</summary>
	private static GameObject BuildGuildSetting()
	{
		GameObject root = PrefabBuilder.Filled<GuildSettingDialog>("GuildSettingDialog");
		GuildSettingDialog setting = root.GetComponent<GuildSettingDialog>();
		UIInputWizard input = PrefabBuilder.Get<UIInputWizard>(setting, "_inputGuildName");
		input.label = PrefabBuilder.Get<UILabel>(setting, "_labelGuildName");
		input.gameObject.AddComponent<BoxCollider>();
		return root;
	}

	/// <summary>
	/// The guild: the screen ScreenPrefabs makes, its manager given a prefab a category (each the
	/// category's script with its parts, kept inactive until the manager copies it).
	/// </summary>
	private static GameObject BuildGuild()
	{
		GameObject root = ScreenPrefabs.BuildGuild();
		GuildManager manager = PrefabBuilder.Get<GuildManager>(root.GetComponent<Guild>(), "_guildManager");
		foreach (System.Reflection.FieldInfo field in typeof(GuildManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
		{
			if (typeof(GuildCategoryBase).IsAssignableFrom(field.FieldType) && field.GetValue(manager) as UnityEngine.Object == null)
			{
				GameObject category = new GameObject(field.FieldType.Name);
				category.SetActive(false);
				PrefabBuilder.Fill(category.AddComponent(field.FieldType), 3);
				field.SetValue(manager, category.GetComponent(field.FieldType));
				ScreenPrefabs.InScrollViews(category);
				// a list of plates scrolls in its scroll view, its bar sized by the list
				foreach (SimpleScrollViewUI list in category.GetComponentsInChildren<SimpleScrollViewUI>(true))
				{
					UIScrollView scrollView = PrefabBuilder.Get<UIScrollView>(list, "_scrollView");
					scrollView.gameObject.AddComponent<UIPanel>();
					UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(list, "_wrapContent");
					wrap.transform.parent = scrollView.transform;
					PrefabBuilder.Get<WrapContentsScrollBarSize>(list, "_scrollBarSize").wrapContent = wrap;
				}
			}
		}
		// the guild's chat, the prefab its category copies
		GameObject chatRoot = new GameObject("Chat");
		Chat chat = chatRoot.AddComponent<Chat>();
		PrefabBuilder.Fill(chat, 3);
		ScreenPrefabs.InScrollViews(chatRoot);
		GuildChat guildChat = PrefabBuilder.Get<GuildChat>(manager, "_prefabGuildChat");
		PrefabBuilder.Set(guildChat, "_chatPrefab", chat);
		// the deck confirmation the chat's deck sending copies
		ChatSendDeckUI sendDeck = PrefabBuilder.Get<ChatSendDeckUI>(guildChat, "_sendDeckUI");
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<DeckDecisionUI>(sendDeck, "_prefabDeckDecisionUI").gameObject);
		PrefabBuilder.Set(sendDeck, "_prefabDeckDecisionUI", PracticePrefabs.BuildDeckDecision().GetComponent<DeckDecisionUI>());
		// a message's plate in the chat's log: the content showing a text message
		ChatLogPlate plate = PrefabBuilder.Get<ChatLogPlate>(PrefabBuilder.Get<GuildChatSettings>(guildChat, "_chatSettings"), "_prefabChatLogPlate");
		ChatLogContentNormalMessage text = PrefabBuilder.Child(plate.gameObject, "NormalMessage").AddComponent<ChatLogContentNormalMessage>();
		PrefabBuilder.Fill(text, 1);
		PrefabBuilder.Set(plate, "_contents", new ChatLogContentBase[] { text });
		return root;
	}

	/// <summary>
	/// The profile: its emblem and degree choices, each an item a player taps (the one the
	/// choice copies for its page), and the button deciding the emblem.
	/// </summary>
	private static GameObject BuildProfile()
	{
		GameObject root = ScreenPrefabs.BuildProfile();
		Wizard.UI.Profile.NtProfileUI page = PrefabBuilder.Get<Wizard.UI.Profile.NtProfileUI>(root.GetComponent<Wizard.UI.Profile.ProfileUI>(), "_profileUI");
		foreach (FilteringImageSelection selection in new[] { page._partsEmblemSelection, page._partsDegreeSelection })
		{
			FilteringImageSelectionItem item = PrefabBuilder.Get<FilteringImageSelectionItem>(selection, "_itemTemplate");
			PrefabBuilder.Fill(item);
			item.gameObject.AddComponent<BoxCollider>();
			item.gameObject.AddComponent<UIButton>();
			if (selection.changeBtn == null)
			{
				selection.changeBtn = PrefabBuilder.Button(selection.gameObject, "ChangeButton").gameObject;
			}
		}
		return root;
	}

	/// <summary>The button on the object: a collider and a button calling the target's method.</summary>
	private static UIButton Wire(GameObject obj, MonoBehaviour target, string method)
	{
		if (obj.GetComponent<Collider>() == null)
		{
			obj.AddComponent<BoxCollider>();
		}
		UIButton button = obj.GetComponent<UIButton>() ?? obj.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, new EventDelegate(target, method));
		return button;
	}

	/// <summary>A row's fixed texts: none besides those the row sets itself.</summary>
	private static void NoLabels(Wizard.UIFriend.FriendDataBase row)
	{
		System.Reflection.FieldInfo field = typeof(Wizard.UIFriend.FriendDataBase).GetField("StaticTextLabel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		field.SetValue(row, Array.CreateInstance(field.FieldType.GetElementType(), 0));
	}

	/// <summary>
	/// The friends: a button a category calling the category menu, the id search's input and
	/// button, the player shown by the search's dialog, and the rows the list wraps.
	/// </summary>
	private static GameObject BuildFriend()
	{
		GameObject root = ScreenPrefabs.BuildFriend();
		Wizard.UIFriend.Friend friend = root.GetComponent<Wizard.UIFriend.Friend>();
		Wizard.UIFriend.FriendCategoryMenu menu = PrefabBuilder.Get<Wizard.UIFriend.FriendCategoryMenu>(friend, "CategoryMenu");
		PrefabBuilder.Set(menu, "FriendScript", friend);
		GameObject[] categories = PrefabBuilder.Get<GameObject[]>(menu, "ButtonObject");
		string[] handlers = { "FriendButtonCallBack", "ApplyReceivedButtonCallBack", "ApplyButtonCallBack", "BattleButtonCallBack", "SearchButtonCallBack" };
		for (int i = 0; i < handlers.Length; i++)
		{
			if (categories[i] == null)
			{
				categories[i] = PrefabBuilder.Child(menu.gameObject, "Category" + i);
			}
			Wire(categories[i], menu, handlers[i]);
		}
		UIInput input = PrefabBuilder.Get<UIInput>(friend, "UIInputObject");
		input.label = input.label ?? PrefabBuilder.Label(input.gameObject, "Label");
		EventDelegate.Add(input.onChange, new EventDelegate(friend, "PlayerSearchInputOnChange"));
		Wire(PrefabBuilder.Get<UIButton>(friend, "PlayerSearchButton").gameObject, friend, "SearchButtonClickCallback");

		// the card detail its deck viewer copies, as the card list's
		UnityEngine.Object.DestroyImmediate(PrefabBuilder.Get<CardDetailUI>(friend, "_cardDetailPrefab").gameObject);
		PrefabBuilder.Set(friend, "_cardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>());

		// the player a dialog shows (the search's find), filled as a row is
		GameObject info = PrefabBuilder.Get<GameObject>(friend, "FriendInfoObject");
		PrefabBuilder.Fill(info.AddComponent<Wizard.UIFriend.FriendDataDialog>());

		UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(friend, "WrapContents");
		for (int i = wrap.transform.childCount; i < FRIEND_ROWS; i++)
		{
			Wizard.UIFriend.FriendData row = PrefabBuilder.Child(wrap.gameObject, "Row" + i).AddComponent<Wizard.UIFriend.FriendData>();
			PrefabBuilder.Fill(row);
			PrefabBuilder.Set(row, "FriendClass", friend);
			NoLabels(row);
		}
		NoLabels(info.GetComponent<Wizard.UIFriend.FriendDataDialog>());

		// the mail view's first message row, the one it copies
		NtFriendMailView mail = PrefabBuilder.Get<NtFriendMailView>(friend, "friendMailView");
		GameObject message = PrefabBuilder.Child(PrefabBuilder.Get<GameObject>(mail, "msgParent"), "Message0");
		PrefabBuilder.Fill(message.AddComponent<NtFriendMailData>());
		return root;
	}
}
