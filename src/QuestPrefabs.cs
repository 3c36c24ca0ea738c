using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs a quest battle needs, built in code in their plainest working form: the result
/// screen of a battle against the computer with the quest's part (its points, gauge, bonuses,
/// missions cleared, win bonus, and the content of its missions' dialog), the content of the puzzle
/// quests' dialog, and the quest page's part of its opponent button. UIPrefabs registers them.
/// </summary>
public static class QuestPrefabs
{
	/// <summary>The labels of the missions cleared in one battle: as many as a stage has missions at most.</summary>
	private const int MISSION_LABELS = 3;

	public static void Register()
	{
		PrefabBuilder.Provide(BattleResultUIController.QuestBattleResultObjectPass, BuildQuestBattleResultUI);
		PrefabBuilder.Provide("UI/layoutParts/Dialog/PuzzleQuestSelectDialog", () => PrefabBuilder.Filled<PuzzleQuestSelectDialog>("PuzzleQuestSelectDialog"));
	}

	/// <summary>
	/// The quest page's opponent button as the page copies it: its mission label shows its text
	/// by the static text it carries (a puzzle opponent's button turns that off for its own).
	/// </summary>
	public static QuestSelectionPage CompleteQuestSelectionPage(QuestSelectionPage page)
	{
		QuestClassSelectionButton button = PrefabBuilder.Get<QuestClassSelectionButton>(page, "_stageButtonOriginal");
		StaticTextForUILabel missionText = PrefabBuilder.Get<UILabel>(button, "_missionLabel").gameObject.AddComponent<StaticTextForUILabel>();
		PrefabBuilder.Set(missionText, "m_textID", "Quest_0004");
		return page;
	}

	/// <summary>
	/// The result screen of a battle against the computer, with the quest's part: its labels,
	/// gauge (a bar sprite), the gauge's effect and the missions' dialog content (a table and
	/// its hidden row label), bound to the screen.
	/// </summary>
	public static GameObject BuildQuestBattleResultUI()
	{
		GameObject root = PracticePrefabs.BuildBattleResultUI();
		root.name = "QuestBattleResultUI";
		BattleResultUIController result = root.GetComponent<BattleResultUIController>();
		QuestBattleResult quest = PrefabBuilder.Child<QuestBattleResult>(root, "QuestBattleResultObject");
		PrefabBuilder.Set(quest, "_battleResultNewControl", result);
		PrefabBuilder.Fill(quest, 1, MISSION_LABELS);
		PrefabBuilder.Sprite(PrefabBuilder.Get<UIGauge>(quest, "_questPointGaugeBar").gameObject, "Bar", 300, 20);
		PrefabBuilder.Fill(PrefabBuilder.Get<QuestAllConfirmDialog>(quest, "_questAllConfirmDialogOriginal"));
		result.QuestBattleResultObject = quest;
		return root;
	}
}
