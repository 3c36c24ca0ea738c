using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs a quest battle needs, built in code in their plainest working form: the result
/// screen of a battle against the computer with the quest's part (its points, gauge, bonuses,
/// missions cleared, win bonus, and the content of its missions' dialog).
/// UIPrefabs registers them.
/// </summary>
public static class QuestPrefabs
{
	/// <summary>The labels of the missions cleared in one battle: as many as a stage has missions at most.</summary>
	private const int MISSION_LABELS = 3;

	public static void Register()
	{
		PrefabBuilder.Provide(BattleResultUIController.QuestBattleResultObjectPass, BuildQuestBattleResultUI);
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
