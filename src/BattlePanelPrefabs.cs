using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panels a card's detail in battle opens, built in code in their plainest working form: the
/// keyword information of a card's text and the detail panel's lines of what the card's buffs
/// give it. UIPrefabs registers them.
/// </summary>
public static class BattlePanelPrefabs
{
	/// <summary>The keyword information the battle's keyword panel shows in its dialog.</summary>
	public const string SKILL_INFO_LIST_PATH = "Prefab/UI/SkillInfo/SkillInfoList";
	/// <summary>The detail panel's lines of what the card's buffs give it.</summary>
	public const string SKILL_DETAIL_LABEL_PATH = "Prefab/UI/Log/SkillDetailLabel";

	public static void Register()
	{
		PrefabBuilder.Provide(SKILL_INFO_LIST_PATH, BuildSkillInfoList);
		PrefabBuilder.Provide(SKILL_DETAIL_LABEL_PATH, () => PrefabBuilder.Filled<BuffDetailInfoUI>("SkillDetailLabel"));
	}

	/// <summary>
	/// The keyword information (BattleKeywordInfoListMgr): its scroll view with the scroll bar,
	/// the table its entries are laid out in, and the entry it copies for each keyword (the
	/// keyword's label and its explanation's), kept hidden.
	/// </summary>
	public static GameObject BuildSkillInfoList()
	{
		GameObject root = new GameObject("SkillInfoList");
		BattleKeywordInfoListMgr list = root.AddComponent<BattleKeywordInfoListMgr>();
		GameObject scroll = PrefabBuilder.Child(root, "ScrollView");
		scroll.AddComponent<UIPanel>();
		list.ScrollView = scroll.AddComponent<UIScrollView>();
		list.ScrollView.verticalScrollBar = PrefabBuilder.Child<UIScrollBar>(root, "ScrollBar");
		PrefabBuilder.Set(list, "_table", PrefabBuilder.Child<UITable>(scroll, "Table"));
		NguiObjs info = PrefabBuilder.Child<NguiObjs>(root, "Info");
		info.labels = new UILabel[] { PrefabBuilder.Label(info.gameObject, "Keyword"), PrefabBuilder.Label(info.gameObject, "Desc") };
		info.objs = new List<GameObject> { info.labels[0].gameObject };
		info.gameObject.SetActive(false);
		PrefabBuilder.Set(list, "Info", info);
		return root;
	}
}
