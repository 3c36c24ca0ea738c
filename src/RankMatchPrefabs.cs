using UnityEngine;
using Wizard;

/// <summary>
/// The prefabs a ranked match needs, built in code in their plainest working form: the result
/// screen of a ranked battle. UIPrefabs registers them.
/// </summary>
public static class RankMatchPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(BattleResultUIController.RankMatchBattleResultObjectPass, BuildRankMatchBattleResultUI);
	}

	/// <summary>
	/// The result screen of a ranked battle: the result screen of a battle with the rank's part,
	/// bound to the screen: its rank information under a widget, the gauge (a bar sprite), and the
	/// run of wins' number and word in a table; and the panel a lost ranked battle shows (see
	/// BuildFailedPanel).
	/// </summary>
	public static GameObject BuildRankMatchBattleResultUI()
	{
		GameObject root = PracticePrefabs.BuildBattleResultUI();
		root.name = "RankMatchBattleResultUI";
		BattleResultUIController result = root.GetComponent<BattleResultUIController>();
		RankMatchBattleResult rank = PrefabBuilder.Child<RankMatchBattleResult>(root, "RankMatchBattleResultObject");
		PrefabBuilder.Set(rank, "_battleResultNewControl", result);
		PrefabBuilder.Fill(rank, 1);
		rank.RankInfo.AddComponent<UIWidget>();
		PrefabBuilder.Sprite(PrefabBuilder.Get<UIGauge>(rank, "RankGaugeBar").gameObject, "Bar", 300, 20);
		rank.WinsObj.gameObject.AddComponent<UITable>();
		rank.WinsObj.labels = new[] { rank.WinsObj.labels[0], PrefabBuilder.Label(rank.WinsObj.gameObject, "labels1") };
		result.RankMatchBattleResultObject = rank;
		BuildFailedPanel(PrefabBuilder.Get<BattleFailedNtPanel>(result, "_battleFailedNewPanel"));
		return root;
	}

	/// <summary>
	/// The panel of a lost battle: its own panel, the dark backdrop it copies behind itself (a
	/// panel with its sprite), its show button, background and items as widgets.
	/// </summary>
	private static void BuildFailedPanel(BattleFailedNtPanel failed)
	{
		failed.gameObject.AddComponent<UIPanel>();
		GameObject backView = PrefabBuilder.Get<GameObject>(failed, "backViewOriginal");
		backView.AddComponent<UIPanel>();
		backView.AddComponent<NguiObjs>().sprites = new[] { PrefabBuilder.Sprite(backView, "Bg") };
		PrefabBuilder.Get<GameObject>(failed, "ShowHideBtn").AddComponent<UISprite>();
		PrefabBuilder.Get<GameObject>(failed, "Bg").AddComponent<UISprite>();
		PrefabBuilder.Get<GameObject>(failed, "Items").AddComponent<UIWidget>();
	}
}
