using UnityEngine;

/// <summary>
/// The offline fast tournament's watching built in code in its plainest working form: the popup of
/// a table of the draw (its status, score, and each seat's parts in the order the seat reads them:
/// its textures, labels, progress bars, its info and watch buttons, and its objects), the comment
/// (danmaku) box of those watching, and the agent of the comment socket a watcher joins.
/// </summary>
public static class OcWatchPrefabs
{
	private const string PREFAB_ROOT = "UI/OCFast/";
	private const string OC_PREFAB_ROOT = "UI/OfflineCompetition/";
	private const string TABLE_INFO_POPUP = "OCFastCompetitionMatchTableInfoPopup";
	private const string DANMAKU_SOCKET_MANAGER_PATH = "TurnBase/_OCBattleDanmakuSocketManager";

	public static void Register()
	{
		PrefabBuilder.Provide(PREFAB_ROOT + TABLE_INFO_POPUP, BuildTableInfoPopup);
		PrefabBuilder.Provide(OC_PREFAB_ROOT + TABLE_INFO_POPUP, BuildTableInfoPopup);
		PrefabBuilder.Provide(OCFastCompetitionDanmakuUI.UIPath, BuildDanmaku);
		PrefabBuilder.Provide(DANMAKU_SOCKET_MANAGER_PATH, () =>
		{
			GameObject root = new GameObject("_OCBattleDanmakuSocketManager");
			root.AddComponent<OCBattleDanmakuNetworkAgent>();
			return root;
		});
	}

	/// <summary>A table's popup: each seat's parts (four textures, eight labels, two progress bars, the info and watch buttons, four objects) and its centre's prefab.</summary>
	private static GameObject BuildTableInfoPopup()
	{
		GameObject root = new GameObject(TABLE_INFO_POPUP);
		OCFastCompetitionMatchTableInfoPopup popup = root.AddComponent<OCFastCompetitionMatchTableInfoPopup>();
		foreach (string seat in new[] { "mCompetitorLeft", "mCompetitorRight" })
		{
			NguiObjs objs = PrefabBuilder.Child<NguiObjs>(root, seat);
			objs.textures = new UITexture[4];
			for (int i = 0; i < objs.textures.Length; i++)
			{
				objs.textures[i] = PrefabBuilder.Texture(objs.gameObject, "Texture" + i);
			}
			objs.labels = new UILabel[8];
			for (int i = 0; i < objs.labels.Length; i++)
			{
				objs.labels[i] = PrefabBuilder.Label(objs.gameObject, "Label" + i);
			}
			objs.progressBars = new[] { PrefabBuilder.Child<UIProgressBar>(objs.gameObject, "Progress0"), PrefabBuilder.Child<UIProgressBar>(objs.gameObject, "Progress1") };
			objs.buttons = new[] { PrefabBuilder.Button(objs.gameObject, "BtnInfo"), PrefabBuilder.Button(objs.gameObject, "BtnWatch") };
			objs.objs = new System.Collections.Generic.List<GameObject>();
			foreach (string part in new[] { "Add", "Delete", "PlayerInfo", "Null" })
			{
				objs.objs.Add(PrefabBuilder.Child(objs.gameObject, part));
			}
			PrefabBuilder.Set(popup, seat, objs);
		}
		PrefabBuilder.Set(popup, "centerPartPrefab", Resources.Load<GameObject>(PREFAB_ROOT + "OCFastCompetitionMatchCenterPart"));
		PrefabBuilder.Fill(popup);
		return root;
	}

	/// <summary>
	/// The comment box: its show-input and block buttons, its input area (anchored) with the input
	/// and its label, the send and close buttons and the grid of colours, a colour's item (its
	/// button, selection mark and colour sprite) the grid is made from, and the panel the
	/// comments run across (its comment label with the mark of the game's own).
	/// </summary>
	private static GameObject BuildDanmaku()
	{
		GameObject root = new GameObject("OCFastCompetitionDanmaku");
		OCFastCompetitionDanmakuUI box = root.AddComponent<OCFastCompetitionDanmakuUI>();
		box.BtnShowInput = PrefabBuilder.Button(root, "BtnShowInput").gameObject;
		box.BtnBlockDanmaku = PrefabBuilder.Button(root, "BtnBlockDanmaku").gameObject;
		box.ObjInputArea = PrefabBuilder.Child(root, "ObjInputArea");
		box.ObjInputArea.AddComponent<UIAnchor>();
		box.InputField = PrefabBuilder.Child<UIInput>(box.ObjInputArea, "InputField");
		box.InputField.label = PrefabBuilder.Label(box.InputField.gameObject, "Label");
		box.BtnSend = PrefabBuilder.Button(box.ObjInputArea, "BtnSend").gameObject;
		box.BtnClose = PrefabBuilder.Button(box.ObjInputArea, "BtnClose").gameObject;
		box.GridColor = PrefabBuilder.Child<UIGrid>(box.ObjInputArea, "GridColor");
		GameObject color = PrefabBuilder.Child(root, "ItemColor");
		OCColorItem item = color.AddComponent<OCColorItem>();
		item.ObjNormal = PrefabBuilder.Button(color, "ObjNormal").gameObject;
		item.ObjSelected = PrefabBuilder.Child(color, "ObjSelected");
		item.SpColor = PrefabBuilder.Sprite(color, "SpColor");
		box.ItemColor = item;
		PrefabBuilder.Fill(box);
		// a running comment's label: its first child the mark shown on the game's own comments
		PrefabBuilder.Child(box.DanmakuPanel.TxtItem.gameObject, "GMMark");
		return root;
	}
}
