using UnityEngine;
using Wizard;

/// <summary>
/// The dialogs and screen parts that no other builder makes, each opened from its own button, in
/// their plainest working form: the data link's password confirmation, a story section's
/// summary, the premium pass's appeal, a select pack's purchase confirmation, a banner's vote,
/// a contest quiz's share picture and its vote by items, an offline tournament competitor's info
/// and the friends a deck is shared to.
/// </summary>
public static class ScreenDialogPrefabs
{
	/// <summary>Rows the list of friends to share to shows at once.</summary>
	private const int FRIEND_ROWS = 6;

	public static void Register()
	{
		PrefabBuilder.Provide("UI/layoutParts/Dialog/PasswordConfirm", BuildPasswordConfirm);
		PrefabBuilder.Provide("UI/layoutParts/Dialog/StorySectionSummaryDialog", BuildStorySectionSummary);
		PrefabBuilder.Provide("UI/layoutParts/BattlePass/BattlePassAppealDialog", BuildBattlePassAppeal);
		PrefabBuilder.Provide("UI/layoutParts/Dialog/SelectCardPurchaseConfirmDialog", () => PrefabBuilder.Filled<SelectCardPurchaseConfirmDialog>("SelectCardPurchaseConfirmDialog", 2));
		PrefabBuilder.Provide("UI/layoutParts/Dialog/DialogWinnerPost", BuildWinnerPost);
		PrefabBuilder.Provide("UI/ContestQuizzes/ContestQuizzesShareUI", () => PrefabBuilder.Filled<ContestQuizzesShareUI>("ContestQuizzesShareUI"));
		PrefabBuilder.Provide("UI/ContestQuizzes/ContestQuizzesVoteByItem", () => PrefabBuilder.Filled<ContestQuizzesVoteByItem>("ContestQuizzesVoteByItem", 2));
		PrefabBuilder.Provide("UI/OfflineCompetition/OCFastCompetitorInfo", () => PrefabBuilder.Filled<OfflineCompetition.OCMallCompetitionPopup>("OCFastCompetitorInfo"));
		PrefabBuilder.Provide(Wizard.UIFriend.Friend.HANDLEFRIEND_PREFAB_PATH, BuildHandleFriend);
	}

	/// <summary>The transfer code's confirmation: its five texts and the button copying the player's id.</summary>
	private static GameObject BuildPasswordConfirm()
	{
		NguiObjs confirm = new GameObject("PasswordConfirm").AddComponent<NguiObjs>();
		ScreenPrefabs.Row(confirm, 5, 0, 1);
		return confirm.gameObject;
	}

	/// <summary>A story section's summary: its picture, frame and text, and the grid of the text's lines with its first line.</summary>
	private static GameObject BuildStorySectionSummary()
	{
		GameObject root = PrefabBuilder.Filled<StorySectionSummaryDialog>("StorySectionSummaryDialog");
		StorySectionSummaryDialog summary = root.GetComponent<StorySectionSummaryDialog>();
		PrefabBuilder.Get<UISprite>(summary, "_spriteSummaryDetailLine").transform.parent = PrefabBuilder.Get<UIGrid>(summary, "_gridSummaryDetailLines").transform;
		return root;
	}

	/// <summary>The premium pass's appeal: its text and poster, and the rewards' scroll view of plates, a row of reward items each.</summary>
	private static GameObject BuildBattlePassAppeal()
	{
		GameObject root = PrefabBuilder.Filled<BattlePassAppealDialog>("BattlePassAppealDialog", 2);
		SimpleScrollViewUI list = PrefabBuilder.Get<SimpleScrollViewUI>(root.GetComponent<BattlePassAppealDialog>(), "_rewardScrollView");
		UIScrollView scrollView = PrefabBuilder.Get<UIScrollView>(list, "_scrollView");
		scrollView.gameObject.AddComponent<UIPanel>();
		UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(list, "_wrapContent");
		wrap.transform.parent = scrollView.transform;
		WrapTo(PrefabBuilder.Get<WrapContentsScrollBarSize>(list, "_scrollBarSize"), wrap);
		BattlePassAppealItemPlate plate = PrefabBuilder.Get<GameObject>(list, "_plateOriginal").AddComponent<BattlePassAppealItemPlate>();
		PrefabBuilder.Fill(plate, 1);
		PrefabBuilder.Get<BattlePassAppealRewardItem>(plate, "_itemOrigin").transform.parent = PrefabBuilder.Get<UIGrid>(plate, "_gridRoot").transform;
		return root;
	}

	/// <summary>A banner's vote: its text, the scroll view its choices go in, and the choice it copies (a label and a button, hidden).</summary>
	private static GameObject BuildWinnerPost()
	{
		NguiObjs post = new GameObject("DialogWinnerPost").AddComponent<NguiObjs>();
		ScreenPrefabs.Row(post, 1, 0, 0);
		GameObject scroll = PrefabBuilder.Child(post.gameObject, "ScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		NguiObjs choice = ScreenPrefabs.Row(PrefabBuilder.Child<NguiObjs>(post.gameObject, "PostButton"), 1, 0, 1);
		choice.gameObject.SetActive(false);
		post.objs = new System.Collections.Generic.List<GameObject> { scroll, choice.gameObject };
		return post.gameObject;
	}

	/// <summary>
	/// The friends a deck is shared to: the list in its scroll view with its bar, a row each (the
	/// friend and its button), and the share's dialog copied for the friend tapped.
	/// </summary>
	private static GameObject BuildHandleFriend()
	{
		GameObject root = new GameObject("NtHandleFriendDialog");
		NtHandleFriendDialog handle = root.AddComponent<NtHandleFriendDialog>();
		PrefabBuilder.Fill(handle, 1);
		GameObject scrollView = PrefabBuilder.Get<GameObject>(handle, "ScrollViewObject");
		scrollView.AddComponent<UIPanel>();
		scrollView.AddComponent<UIScrollView>();
		UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(handle, "WrapContents");
		wrap.transform.parent = scrollView.transform;
		WrapTo(PrefabBuilder.Get<WrapContentsScrollBarSize>(handle, "WrapScrollbarSize"), wrap);
		GameObject bar = PrefabBuilder.Get<GameObject>(handle, "ScrollBarObject");
		bar.AddComponent<UIScrollBar>();
		bar.AddComponent<UIScrollBarWrapContent>();
		PrefabBuilder.Sprite(bar, "Foreground");
		for (int i = 0; i < FRIEND_ROWS; i++)
		{
			NtHandleFriendColum row = PrefabBuilder.Child<NtHandleFriendColum>(wrap.gameObject, "Row" + i);
			PrefabBuilder.Fill(row);
			NoLabels(row);
		}
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(handle, "_shareDialogPrefab"));
		GameObject share = PrefabBuilder.Filled<Wizard.UIFriend.NtShareCardToFriendDialog>("NtShareCardToFriendDialog");
		NoLabels(share.GetComponent<Wizard.UIFriend.NtShareCardToFriendDialog>());
		PrefabBuilder.Set(handle, "_shareDialogPrefab", share);
		return root;
	}

	/// <summary>The scroll bar sized by the list's wrap content, in place of the one its filling made.</summary>
	private static void WrapTo(WrapContentsScrollBarSize size, UIWrapContent wrap)
	{
		if (size.wrapContent != null)
		{
			Object.DestroyImmediate(size.wrapContent.gameObject);
		}
		size.wrapContent = wrap;
	}

	/// <summary>A friend's row's fixed texts: none besides those the row sets itself.</summary>
	private static T NoLabels<T>(T row) where T : Wizard.UIFriend.FriendDataBase
	{
		PrefabBuilder.Set(row, "StaticTextLabel", new Wizard.UIFriend.Friend.LabelInfo[0]);
		return row;
	}
}
