using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs a colosseum battle needs, built in code in their plainest working form: the result
/// screen of a colosseum battle, and the final's deck confirmation.
/// UIPrefabs registers them.
/// </summary>
public static class ColosseumPrefabs
{
	/// <summary>The banner of the round the player goes on to (group A's at first).</summary>
	private const string MATCH_BANNER = "colosseum_battle_title_01";

	public static void Register()
	{
		PrefabBuilder.Provide(BattleResultUIController.ColosseumBattleResultObjectPass, BuildColosseumBattleResultUI);
		PrefabBuilder.Provide("UI/DeckList/DeckDecisionColosseumFinal", BuildDeckDecisionFinal);
	}

	/// <summary>The final's deck confirmation: its text, and the toggle that publishes the deck, under a widget.</summary>
	public static GameObject BuildDeckDecisionFinal()
	{
		GameObject root = new GameObject("DeckDecisionColosseumFinal");
		root.AddComponent<UIWidget>();
		DeckDecisionColosseum decision = root.AddComponent<DeckDecisionColosseum>();
		Wizard.Dialog.Setting.ItemToggle toggle = PrefabBuilder.Child<Wizard.Dialog.Setting.ItemToggle>(root, "Published");
		PrefabBuilder.Fill(toggle, 1);
		PrefabBuilder.Set(decision, "_toggle", toggle);
		PrefabBuilder.Fill(decision, 1);
		return root;
	}

	/// <summary>
	/// The result screen of a colosseum battle: the result screen of a battle without rank
	/// points (the background of no rank shown), with the banner of the round the player goes on
	/// to, hidden until the run's standing is shown.
	/// </summary>
	public static GameObject BuildColosseumBattleResultUI()
	{
		GameObject root = PracticePrefabs.BuildBattleResultUI();
		root.name = "ColosseumBattleResultUI";
		BattleResultUIController result = root.GetComponent<BattleResultUIController>();
		result.TitleMatch.spriteName = MATCH_BANNER;
		result.TitleMatch.alpha = 0f;
		result.SetBackGroundNeedBattlePoint(false);
		return root;
	}
}
