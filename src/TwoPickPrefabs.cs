using UnityEngine;
using Wizard;

/// <summary>
/// Take two's lobby, built in code in its plainest working form: the run's battles' orbs, its wins'
/// icon, its reward boxes, its buttons and the row of its rewards' dialog.
/// ScreenPrefabs completes take two's view with it.
/// </summary>
public static class TwoPickPrefabs
{
	/// <summary>The battles of a run the lobby has an orb for.</summary>
	private const int BATTLE_NUM = 5;

	/// <summary>The parts of the reward boxes: the one got, the arrow, the next, the title, the got box's and the next box's sprites.</summary>
	private const int REWARD_PART_NUM = 6;

	/// <summary>
	/// The lobby of take two's view: an orb a battle (its sprite; its number, won and lost labels;
	/// its won and lost effects), the wins' icon of the lobby's atlas, the reward boxes, the
	/// battle button's wait and decide effects, the window's sprite, the rewards' row, and the
	/// reward box's effect the run's end opens.
	/// </summary>
	public static void CompleteLobby(TwoPickUI twoPick)
	{
		// the reward box opened at the run's end, a grade a win
		for (int grade = 1; grade <= BATTLE_NUM + 1; grade++)
		{
			string name = "cmn_arena_treasure_" + grade;
			PrefabBuilder.Provide(Cute.Toolbox.ResourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false), () => new GameObject(name));
		}
		GameObject window = PrefabBuilder.Get<GameObject>(twoPick, "WindowObj");
		NGUITools.AddMissingComponent<UISprite>(window);
		foreach (NguiObjs orb in PrefabBuilder.Get<NguiObjs[]>(twoPick, "BattleOrbs"))
		{
			Object.DestroyImmediate(orb.gameObject);
		}
		NguiObjs[] orbs = new NguiObjs[BATTLE_NUM];
		for (int i = 0; i < BATTLE_NUM; i++)
		{
			orbs[i] = Row(window, "BattleOrb" + i, 1, 3, 0, 0, 2);
		}
		PrefabBuilder.Set(twoPick, "BattleOrbs", orbs);

		// the wins' icon: no wins, then one sprite a win
		UISprite winIcon = PrefabBuilder.Get<UISprite>(twoPick, "WinIcon");
		UIAtlas atlas = PrefabBuilder.Child<UIAtlas>(winIcon.gameObject, "TwoPickAtlas");
		atlas.spriteList.Add(new UISpriteData { name = "arena_win", width = 200, height = 120 });
		for (int win = 1; win <= BATTLE_NUM; win++)
		{
			atlas.spriteList.Add(new UISpriteData { name = "nt_arena_win_0" + win, width = 200, height = 120 });
		}
		winIcon.atlas = atlas;

		NguiObjs rewards = Replace(twoPick, "RewardGrpObj", 0, 3, 0, 0, REWARD_PART_NUM);
		// the got box's and the next box's sprites
		rewards.objs[4].AddComponent<UISprite>();
		rewards.objs[5].AddComponent<UISprite>();
		Replace(twoPick, "BattleBtnObj", 0, 1, 0, 1, 2);
		PrefabBuilder.Set(twoPick, "ReceiveObject", Row(twoPick.gameObject, "ReceiveObject", 0, 1, 1, 0, 0).gameObject);
		PrefabBuilder.Get<GameObject>(twoPick, "ReceiveObject").SetActive(false);
	}

	/// <summary>A field's part in place of the one it was filled with.</summary>
	private static NguiObjs Replace(TwoPickUI twoPick, string field, int sprites, int labels, int textures, int buttons, int objs)
	{
		NguiObjs old = PrefabBuilder.Get<NguiObjs>(twoPick, field);
		NguiObjs row = Row(old.transform.parent.gameObject, field, sprites, labels, textures, buttons, objs);
		Object.DestroyImmediate(old.gameObject);
		PrefabBuilder.Set(twoPick, field, row);
		return row;
	}

	/// <summary>A part of a few sprites, labels, textures, buttons and objects, in their order.</summary>
	private static NguiObjs Row(GameObject parent, string name, int sprites, int labels, int textures, int buttons, int objs)
	{
		NguiObjs row = PrefabBuilder.Child<NguiObjs>(parent, name);
		row.sprites = new UISprite[sprites];
		for (int i = 0; i < sprites; i++)
		{
			row.sprites[i] = PrefabBuilder.Sprite(row.gameObject, "Sprite" + i);
		}
		row.objs = new System.Collections.Generic.List<GameObject>();
		for (int i = 0; i < objs; i++)
		{
			row.objs.Add(PrefabBuilder.Child(row.gameObject, "Obj" + i));
		}
		return ScreenPrefabs.Row(row, labels, textures, buttons);
	}
}
