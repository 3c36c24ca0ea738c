using UnityEngine;
using Wizard.Dialog.Setting;

/// <summary>
/// The dialogs of the other page's buttons that no other builder makes, in their plainest
/// working form: the settings the setting button opens.
/// </summary>
public static class SettingsPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.DIALOG_PREFAB_ROOT + "OptionSetting", BuildOptionSetting);
	}

	/// <summary>
	/// The settings: the scroll view its rows go in, and the toggle and slider rows it copies
	/// (title, toggle or slider, separator line).
	/// </summary>
	private static GameObject BuildOptionSetting()
	{
		GameObject root = new GameObject("OptionSetting");
		OptionSetting setting = root.AddComponent<OptionSetting>();
		PrefabBuilder.Fill(setting);
		GameObject scroll = PrefabBuilder.Get<GameObject>(setting, "m_scrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		PrefabBuilder.Set(setting, "_itemRoot", scroll);
		foreach (string row in new[] { "m_itemToggle", "m_itemSlider" })
		{
			GameObject template = PrefabBuilder.Get<GameObject>(setting, row);
			Component item = row == "m_itemToggle" ? (Component)template.AddComponent<ItemToggle>() : template.AddComponent<ItemSlider>();
			if (item is ItemSlider)
			{
				PrefabBuilder.Set(item, "m_parant", setting);
			}
			PrefabBuilder.Fill(item);
			if (item is ItemSlider)
			{
				// the slider's thumb drags the scroll view too
				PrefabBuilder.Child<UIDragScrollView>(PrefabBuilder.Get<UISlider>(item, "m_slider").gameObject, "Thumb");
			}
			// a prefab of its own the rows are copied from, not a row of the settings
			template.transform.parent = null;
		}
		return root;
	}
}
