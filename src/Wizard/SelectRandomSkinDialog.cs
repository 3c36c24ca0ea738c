/*
 * Shows a checklist of skins inside a shared dialog and reports which ones are ticked. Create
 * builds the dialog and loads the content prefab. It fills the content with one toggle per
 * distinct skin id, cloned from a hidden template under the grid, and wires the blue button to
 * collect the ticked ids. BuildPrefab builds the same layout in code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The pool of skins a deck's random leader skin draws from: a toggle for each usable skin;
	/// the OK button hands the skins checked (at least one) to onDecide.
	/// </summary>
	public class SelectRandomSkinDialog : MonoBehaviour
	{
		public const string PREFAB_PATH = "UI/layoutParts/Dialog/SelectRandomSkinDialog";

		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private UIToggle _toggleOriginal;

		/// <summary>
		/// Keyed by skin id, so each id has exactly one toggle. Only SetSkins fills it, and
		/// GetSelectedSkinIdList reads it.
		/// </summary>
		private readonly Dictionary<int, UIToggle> _toggles = new Dictionary<int, UIToggle>();

		public static DialogBase Create(List<int> skinIdList, List<int> selectedSkinIdList, Action<List<int>> onDecide)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			GameObject content = Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			SelectRandomSkinDialog select = content.GetComponent<SelectRandomSkinDialog>();
			dialog.SetObj(content);
			select.SetSkins(skinIdList, selectedSkinIdList);
			dialog.onPushButton1 = () =>
			{
				List<int> selected = select.GetSelectedSkinIdList();
				// With nothing ticked, onDecide is never called, so the caller never receives an
				// empty pool.
				if (selected.Count > 0 && onDecide != null)
				{
					onDecide(selected);
				}
			};
			return dialog;
		}

		private void SetSkins(List<int> skinIdList, List<int> selectedSkinIdList)
		{
			// The template stays hidden so it is not shown as an extra entry; each clone is
			// switched on below.
			_toggleOriginal.gameObject.SetActive(false);
			// Distinct stops a repeated id from making a second toggle: [3, 3, 5] gives two
			// toggles, for 3 and 5.
			foreach (int skinId in skinIdList.Distinct())
			{
				GameObject obj = NGUITools.AddChild(_grid.gameObject, _toggleOriginal.gameObject);
				obj.SetActive(true);
				UIToggle toggle = obj.GetComponent<UIToggle>();
				// A null selection list leaves every toggle unticked.
				toggle.value = selectedSkinIdList != null && selectedSkinIdList.Contains(skinId);
				UILabel label = obj.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId).chara_name;
				}
				_toggles[skinId] = toggle;
			}
			_grid.Reposition();
		}

		private List<int> GetSelectedSkinIdList()
		{
			// Sorted ascending whatever the display order: ticking 7 and then 2 gives [2, 7].
			return _toggles.Where(pair => pair.Value.value).Select(pair => pair.Key).OrderBy(id => id).ToList();
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("SelectRandomSkinDialog");
			SelectRandomSkinDialog dialog = root.AddComponent<SelectRandomSkinDialog>();
			dialog._grid = PrefabBuilder.Child<UIGrid>(root, "Grid");
			dialog._toggleOriginal = PrefabBuilder.Child<UIToggle>(dialog._grid.gameObject, "Toggle");
			dialog._toggleOriginal.gameObject.AddComponent<BoxCollider>();
			PrefabBuilder.Label(dialog._toggleOriginal.gameObject, "Name");
			return root;
		}
	}
}
