using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The puzzle quests of one opponent, one button each by difficulty, cleared ones marked. A
	/// chosen quest is handed back with its difficulty and the dialog closes.
	/// </summary>
	public class PuzzleQuestSelectDialog : MonoBehaviour
	{
		/// <summary>One puzzle quest as the quest answers list it.</summary>
		public class DisplayData
		{
			public int PuzzleQuestId { get; private set; }
			public int CharaId { get; private set; }
			public string Name { get; private set; }
			public int Difficulty { get; private set; }
			public bool IsCleared { get; private set; }

			/// <summary>From puzzle_quest_id, chara_id, name, difficulty and is_cleared.</summary>
			public DisplayData(JsonData data)
			{
				PuzzleQuestId = data["puzzle_quest_id"].ToInt();
				CharaId = data.Keys.Contains("chara_id") ? data["chara_id"].ToInt() : 0;
				Name = data.Keys.Contains("name") ? data["name"].ToString() : string.Empty;
				Difficulty = data.Keys.Contains("difficulty") ? data["difficulty"].ToInt() : 0;
				IsCleared = data.Keys.Contains("is_cleared") && data["is_cleared"].ToBoolean();
			}
		}

		[SerializeField] private UIGrid _grid;
		[SerializeField] private UIButton _buttonOriginal;

		private DialogBase _dialog;

		public static List<DisplayData> CreateDisplayData(JsonData puzzleQuest)
		{
			var list = new List<DisplayData>();
			if (puzzleQuest == null || !puzzleQuest.IsArray)
			{
				return list;
			}
			for (int i = 0; i < puzzleQuest.Count; i++)
			{
				list.Add(new DisplayData(puzzleQuest[i]));
			}
			return list;
		}

		/// <summary>The thumbnails of the opponents of the quests, for loading before they show.</summary>
		public static void CollectResourcePath(List<string> resourceList, List<DisplayData> displayDataList)
		{
			if (displayDataList == null)
			{
				return;
			}
			foreach (var displayData in displayDataList)
			{
				string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(displayData.CharaId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaWideThumbnail, isFindAssets: true);
				if (!resourceList.Contains(path))
				{
					resourceList.Add(path);
				}
			}
		}

		/// <summary>A dialog with the content prefab listing the quests; onSelect gets the quest and its difficulty.</summary>
		public static DialogBase CreateDialog(GameObject contentPrefab, List<DisplayData> displayDataList, Action<DisplayData, int> onSelect)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(SystemText.Get("Puzzle_QuestSelect_0001"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			if (contentPrefab == null)
			{
				return dialog;
			}
			var content = NGUITools.AddChild(dialog.gameObject, contentPrefab).GetComponent<PuzzleQuestSelectDialog>();
			content.Initialize(dialog, displayDataList, onSelect);
			return dialog;
		}

		private void Initialize(DialogBase dialog, List<DisplayData> displayDataList, Action<DisplayData, int> onSelect)
		{
			_dialog = dialog;
			_buttonOriginal.gameObject.SetActive(false);
			if (displayDataList == null)
			{
				return;
			}
			foreach (var displayData in displayDataList)
			{
				var data = displayData;
				var button = NGUITools.AddChild(_grid.gameObject, _buttonOriginal.gameObject);
				button.SetActive(true);
				var label = button.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = data.IsCleared ? data.Name + " " + SystemText.Get("Puzzle_QuestSelect_0004") : data.Name;
				}
				UIEventListener.Get(button).onClick = (_) =>
				{
					_dialog.Close();
					if (onSelect != null)
					{
						onSelect(data, data.Difficulty);
					}
				};
			}
			_grid.repositionNow = true;
		}
	}
}
