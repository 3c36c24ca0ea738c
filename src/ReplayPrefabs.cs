using UnityEngine;
using Wizard;

/// <summary>
/// The replays built in code in their plainest working form: the list of the player's replays
/// (its rows, each showing one kept battle with its replay button) and the replay's buttons in
/// the battle (pause, forward and skip).
/// </summary>
public static class ReplayPrefabs
{
	/// <summary>Where the replay's battle buttons load from (NetworkReplayBattleMgr's REPLAY_BUTTON_PREFAB_PATH).</summary>
	private const string BATTLE_BUTTONS_PATH = "Prefab/UI/Replay/BtnBattleReplay";

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "ReplayDialog", BuildReplayDialog);
		PrefabBuilder.Provide(BATTLE_BUTTONS_PATH, BuildBattleButtons);
	}

	/// <summary>
	/// The replay list: its rows in a scroll view with its scroll bar, the label shown when there
	/// are none, the code buttons; each row a copy of the row prefab.
	/// </summary>
	private static GameObject BuildReplayDialog()
	{
		GameObject root = new GameObject("ReplayDialog");
		ReplayDialog dialog = root.AddComponent<ReplayDialog>();
		GameObject view = PrefabBuilder.Child(root, "ScrollView");
		view.AddComponent<UIPanel>();
		UIScrollView scrollView = view.AddComponent<UIScrollView>();
		GameObject bar = PrefabBuilder.Child(root, "ScrollBar");
		PrefabBuilder.Sprite(bar, "Foreground");
		scrollView.verticalScrollBar = bar.AddComponent<UIScrollBar>();
		PrefabBuilder.Set(dialog, "_scrollView", scrollView);
		PrefabBuilder.Set(dialog, "_wrapContent", PrefabBuilder.Child<UIWrapContent>(view, "WrapContent"));
		PrefabBuilder.Set(dialog, "_noReplayLabel", PrefabBuilder.Label(root, "NoReplayLabel").gameObject);
		UIButton scan = PrefabBuilder.Button(root, "ReplayCodeScanButton");
		EventDelegate.Add(scan.onClick, new EventDelegate(dialog, "OnClickBtnCodeScan"));
		PrefabBuilder.Set(dialog, "m_ReplayCodeScanBtn", scan);
		UIButton input = PrefabBuilder.Button(root, "ReplayCodeInputButton");
		EventDelegate.Add(input.onClick, new EventDelegate(dialog, "OnClickBtnCodeInput"));
		PrefabBuilder.Set(dialog, "m_ReplayCodeInputBtn", input);
		// the prefabs the list copies, kept out of sight under an object that stays inactive
		GameObject prefabs = PrefabBuilder.Child(root, "Prefabs");
		prefabs.SetActive(false);
		PrefabBuilder.Set(dialog, "_replayDialogContent", BuildRow(prefabs));
		return root;
	}

	/// <summary>
	/// A row of the list, under prefabs: where its battle's view goes and the view it copies
	/// there (under prefabs too), the replay button (its tap plays the battle) and the share
	/// button in their grid.
	/// </summary>
	private static GameObject BuildRow(GameObject prefabs)
	{
		GameObject row = PrefabBuilder.Child(prefabs, "ReplayDialogContent");
		row.AddComponent<UIDragScrollView>();
		ReplayDialogContent content = row.AddComponent<ReplayDialogContent>();
		PrefabBuilder.Set(content, "_rootReplayContentView", PrefabBuilder.Child(row, "ContentViewRoot"));
		ReplayContentView view = PrefabBuilder.Child<ReplayContentView>(prefabs, "ReplayContentView");
		PrefabBuilder.Fill(view);
		PrefabBuilder.Set(content, "_prefabReplayContentView", view);
		UIGrid grid = PrefabBuilder.Child<UIGrid>(row, "ButtonGrid");
		PrefabBuilder.Set(content, "m_BtnGrid", grid);
		UIButton replay = PrefabBuilder.Button(grid.gameObject, "ReplayButton");
		EventDelegate.Add(replay.onClick, new EventDelegate(content, "ReplayButtonClicked"));
		UIButton share = PrefabBuilder.Button(grid.gameObject, "ShareButton");
		EventDelegate.Add(share.onClick, new EventDelegate(content, "ShareButtonClicked"));
		PrefabBuilder.Set(content, "m_BtnShare", share);
		return row;
	}

	/// <summary>
	/// The replay's buttons beside the turn end button, as NetworkReplayBattleMgr reads them: the
	/// pause tag (objs[0]); the stop, forward and skip buttons (buttons[0..2]); the stop button's
	/// sprite (sprites[0]); the skip button's label (labels[0]); the two panels drawn with the
	/// turn end button (panels[0..1]).
	/// </summary>
	private static GameObject BuildBattleButtons()
	{
		GameObject root = new GameObject("BtnBattleReplay");
		NguiObjs objs = root.AddComponent<NguiObjs>();
		UIPanel buttonsPanel = PrefabBuilder.Child<UIPanel>(root, "Buttons");
		UIPanel tagPanel = PrefabBuilder.Child<UIPanel>(root, "Tag");
		objs.objs = new System.Collections.Generic.List<GameObject> { PrefabBuilder.Sprite(tagPanel.gameObject, "TagPause").gameObject };
		UIButton stop = PrefabBuilder.Button(buttonsPanel.gameObject, "StopReplayButton");
		UIButton forward = PrefabBuilder.Button(buttonsPanel.gameObject, "ReplayForwardButton");
		UIButton skip = PrefabBuilder.Button(buttonsPanel.gameObject, "ReplaySkipButton");
		objs.buttons = new[] { stop, forward, skip };
		objs.sprites = new[] { stop.GetComponent<UISprite>() };
		objs.labels = new[] { skip.GetComponentInChildren<UILabel>() };
		objs.panels = new[] { buttonsPanel, tagPanel };
		return root;
	}
}
