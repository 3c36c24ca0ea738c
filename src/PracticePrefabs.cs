using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs a practice battle needs, built in code in their plainest working form: the deck
/// selection's list, format buttons and confirmation, and the result screen of a battle against
/// the computer.
/// UIPrefabs registers them.
/// </summary>
public static class PracticePrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide("UI/DeckList/DeckListMenu", BuildDeckListMenu);
		PrefabBuilder.Provide("UI/layoutParts/Guild/FormatChangeUI", BuildFormatChangeUI);
		PrefabBuilder.Provide("UI/DeckList/DeckDecision", BuildDeckDecision);
		PrefabBuilder.Provide(BattleResultUIController.BattleResultObjectPass, BuildBattleResultUI);
	}

	/// <summary>The deck list of a deck selection dialog: a page of deck frames, copied from a hidden one.</summary>
	public static GameObject BuildDeckListMenu()
	{
		GameObject root = new GameObject("DeckListMenu");
		root.AddComponent<UIPanel>();
		DeckListMenuUI menu = root.AddComponent<DeckListMenuUI>();
		PrefabBuilder.Fill(menu);
		PrefabBuilder.Get<UIButton>(menu, "_deckFrameOriginal").gameObject.SetActive(false);
		return root;
	}

	/// <summary>The format category buttons over a deck list: rotation, unlimited and the third, each with its sprite.</summary>
	public static GameObject BuildFormatChangeUI()
	{
		GameObject root = PrefabBuilder.Filled<FormatChangeUI>("FormatChangeUI");
		FormatChangeUI formatChange = root.GetComponent<FormatChangeUI>();
		foreach (string button in new[] { "_btnRotation", "_btnUnlimited", "_btnPreRotation" })
		{
			PrefabBuilder.Get<UIButton>(formatChange, button).GetComponent<UISprite>().spriteName = "btn" + button.Substring(4).ToLowerInvariant() + "_off";
		}
		return root;
	}

	/// <summary>
	/// The deck's confirmation: its text, the simple stage option's toggle in the vertical grid,
	/// under a widget.
	/// </summary>
	public static GameObject BuildDeckDecision()
	{
		GameObject root = new GameObject("DeckDecision");
		root.AddComponent<UIWidget>();
		DeckDecisionUI decision = root.AddComponent<DeckDecisionUI>();
		UIGrid grid = PrefabBuilder.Child<UIGrid>(root, "Grid_Vertical");
		Wizard.Dialog.Setting.ItemToggle toggle = PrefabBuilder.Child<Wizard.Dialog.Setting.ItemToggle>(grid.gameObject, "SimpleStage");
		PrefabBuilder.Fill(toggle, 1);
		PrefabBuilder.Set(decision, "m_simpleStageToggle", toggle);
		PrefabBuilder.Fill(decision, 1);
		return root;
	}

	/// <summary>
	/// The result screen: its script's parts filled with placeholders, without the parts of the
	/// rank match and quest screens (their presence tells those screens) and without a missions'
	/// dialog (set when the screen opens one), and the children it
	/// looks up by name: the arrows (sprites) and their insides, the card edit button's grey cover; the missions' row; the pager's mark
	/// and grids; the statistics panel with both sides' parts.
	/// </summary>
	public static GameObject BuildBattleResultUI()
	{
		GameObject root = new GameObject("BattleResultUI");
		root.AddComponent<UIPanel>();
		BattleResultUIController result = root.AddComponent<BattleResultUIController>();
		PrefabBuilder.Fill(result, 1, 1);
		Object.DestroyImmediate(result.RankMatchBattleResultObject.gameObject);
		Object.DestroyImmediate(result.QuestBattleResultObject.gameObject);
		result.RankMatchBattleResultObject = null;
		result.QuestBattleResultObject = null;
		// the missions' dialog is the one the screen opens (UIManager's dialog), none before
		Object.DestroyImmediate(result._missionDialog.gameObject);
		result._missionDialog = null;
		foreach (GameObject arrow in new[] { result._leftArr, PrefabBuilder.Get<GameObject>(result, "_rightArr") })
		{
			arrow.AddComponent<UISprite>();
			PrefabBuilder.Sprite(arrow, "Inner");
		}
		PrefabBuilder.Child(result._cardEdit.gameObject, "GreyBG");

		// the row of the missions' list, hidden: a window with the mission's parts
		GameObject missionRow = PrefabBuilder.Get<GameObject>(result, "m_MissionBase");
		missionRow.AddComponent<UISprite>();
		PrefabBuilder.Fill(missionRow.AddComponent<AchievementWindowBase>());
		missionRow.SetActive(false);

		// the pager: its mark, and the grids the marks go in
		PrefabBuilder.Get<GameObject>(result, "_pagerPrefab").AddComponent<UISprite>();
		foreach (GameObject pager in PrefabBuilder.Get<GameObject[]>(result, "_pagerBaseObjectArr"))
		{
			pager.AddComponent<UIGrid>();
		}

		// the statistics: both sides' panels and the centre's own panel
		BattleStatisticsPanel statistics = PrefabBuilder.Get<BattleStatisticsPanel>(result, "_statisticPanel");
		PrefabBuilder.Get<GameObject>(statistics, "centerFrame").AddComponent<UIPanel>();
		foreach (BattleStatisticsPlayer side in new[] { statistics.playerStatistics, statistics.enemyStatistics })
		{
			PrefabBuilder.Fill(side, 1, 1);
			foreach (string kind in new[] { "NormalCard", "SpellCard", "FieldCard" })
			{
				BuildStatisticsCard(PrefabBuilder.Get<GameObject>(side, kind));
			}
		}
		return root;
	}

	/// <summary>A kind of card of the statistics: its count, and a count of each rarity in a circle.</summary>
	private static void BuildStatisticsCard(GameObject card)
	{
		PrefabBuilder.Label(card, "CardTypeCntLabel");
		GameObject rarities = PrefabBuilder.Child(card, "RareCnt");
		foreach (string rarity in new[] { "Rainbow", "Gold", "Silver", "Brozen" })
		{
			PrefabBuilder.Label(PrefabBuilder.Sprite(rarities, rarity).gameObject, "Label");
		}
	}
}
