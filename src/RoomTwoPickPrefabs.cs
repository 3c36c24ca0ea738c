using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

/// <summary>
/// The room of take two (one battle) built in code in its plainest working form: the players'
/// displays with their picked cards' counts, the ready, deck, draft and draft-again buttons, and
/// the room's draft, whose class choice and card picks are take two's own.
/// </summary>
public static class RoomTwoPickPrefabs
{
	/// <summary>The room of take two: its displays, buttons and draft.</summary>
	public static GameObject BuildRoom()
	{
		GameObject root = new GameObject("RoomTwoPick");
		RoomTwoPickUI room = root.AddComponent<RoomTwoPickUI>();
		PrefabBuilder.Set(room, "_twoPickPlayerPrefab", PrefabBuilder.Filled<RoomTwoPickPlayerDisplay>("PlayerDisplay"));
		// the opponent's display is marked as the enemy's
		GameObject enemy = PrefabBuilder.Filled<RoomTwoPickPlayerDisplay>("EnemyDisplay");
		PrefabBuilder.Set(enemy.GetComponent<RoomTwoPickPlayerDisplay>(), "_isEnemy", true);
		PrefabBuilder.Set(room, "_twoPickEnemyPrefab", enemy);
		PrefabBuilder.Set(room, "_CardDetailPrefab", ShopPrefabs.BuildPart<CardDetailUI>().gameObject);
		PrefabBuilder.Set(room, "_DeckViewPrefab", ShopPrefabs.BuildPart<UICardList>().gameObject);
		GameObject readyRoot = PrefabBuilder.Child(root, "ReadyButtons");
		PrefabBuilder.Set(room, "m_btnReady", PrefabBuilder.Button(readyRoot, "m_btnReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "m_btnCancelReady", PrefabBuilder.Button(readyRoot, "m_btnCancelReady").GetComponent<UISprite>());
		PrefabBuilder.Set(room, "_twoPickDeckReCreate", PrefabBuilder.Button(root, "_twoPickDeckReCreate").gameObject);
		PrefabBuilder.Set(room, "_roomTwoPickUI", BuildDraft(room));
		// a watcher's view of the owner's draft, shown in the room's draft
		TwoPickWatch watch = PrefabBuilder.Child<TwoPickWatch>(root, "TwoPickWatch");
		PrefabBuilder.Set(watch, "_roomTwoPickUI", PrefabBuilder.Get<RoomTwoPickDeckSelect>(room, "_roomTwoPickUI"));
		PrefabBuilder.Set(room, "_twoPickWatchUI", watch);
		// the draft's button starts the draft (its prefab's click names the draft's handler)
		UIButton create = PrefabBuilder.Button(root, "_twoPickDeckCreate");
		create.onClick.Add(new EventDelegate(PrefabBuilder.Get<RoomTwoPickDeckSelect>(room, "_roomTwoPickUI"), "OnClickTwoPickDeckButton"));
		PrefabBuilder.Set(room, "_twoPickDeckCreate", create.gameObject);
		PrefabBuilder.Fill(room);
		return root;
	}

	/// <summary>
	/// The room's draft: take two's class choice and card picks (their prefabs the take-two
	/// screen's), the layer they are shown in, fading in and out, and its top anchor.
	/// </summary>
	private static RoomTwoPickDeckSelect BuildDraft(RoomTwoPickUI room)
	{
		RoomTwoPickDeckSelect draft = PrefabBuilder.Child<RoomTwoPickDeckSelect>(room.gameObject, "TwoPickDeckSelect");
		PrefabBuilder.Set(draft, "_roomUIClass", room);
		TwoPickUI twoPick = Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.TwoPick).GetComponent<TwoPickUI>();
		PrefabBuilder.Set(draft, "_classSelectPrefab", PrefabBuilder.Get<GameObject>(twoPick, "_classSelectPrefab"));
		PrefabBuilder.Set(draft, "_cardSelectPrefab", PrefabBuilder.Get<GameObject>(twoPick, "_cardSelectPrefab"));
		PrefabBuilder.Set(draft, "_RootObject", PrefabBuilder.Child<UIPanel>(draft.gameObject, "Root").gameObject);
		PrefabBuilder.Set(draft, "_topAnchorObject", PrefabBuilder.Child(draft.gameObject, "TopAnchor"));
		PrefabBuilder.Set(draft, "_mineAliveCheck", PrefabBuilder.Child(draft.gameObject, "MineAliveCheck"));
		PrefabBuilder.Set(draft, "_enemyAliveCheck", PrefabBuilder.Child(draft.gameObject, "EnemyAliveCheck"));
		return draft;
	}
}
