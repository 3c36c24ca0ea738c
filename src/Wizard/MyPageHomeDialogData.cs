using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The dialog the home page shows once after an answer carries one: its title, image and
	/// buttons, each leading where a banner would.
	/// </summary>
	public class MyPageHomeDialogData
	{
		public class TransitionData
		{
			public string ButtonText { get; private set; }
			// バナーと同じ遷移先 (click)
			public string TransitionTarget { get; private set; }
			public string Status { get; private set; }

			public TransitionData(JsonData data)
			{
				ButtonText = data.GetValueOrDefault("button_text", "");
				TransitionTarget = data.GetValueOrDefault("click", "");
				Status = data.GetValueOrDefault("status", "");
			}
		}

		public bool IsEnable { get; private set; }
		public string DialogTitle { get; private set; }
		public string FilePath { get; private set; }
		public List<TransitionData> TransitionList { get; private set; }

		public MyPageHomeDialogData()
		{
			Clear();
		}

		/// <summary>
		/// Reads the first dialog of the list under key (title, image and button list); with no
		/// list, or an empty one, there is no dialog.
		/// </summary>
		public MyPageHomeDialogData(JsonData data, string key)
		{
			Clear();
			JsonData list;
			if (data == null || !data.TryGetValue(key, out list) || list == null || !list.IsArray || list.Count == 0)
			{
				return;
			}
			JsonData dialog = list[0];
			DialogTitle = dialog.GetValueOrDefault("title", "");
			FilePath = dialog.GetValueOrDefault("image", "");
			JsonData buttons;
			if (dialog.TryGetValue("button_list", out buttons) && buttons != null && buttons.IsArray)
			{
				for (int i = 0; i < buttons.Count; i++)
				{
					TransitionList.Add(new TransitionData(buttons[i]));
				}
			}
			IsEnable = true;
		}

		/// <summary>
		/// The dialog has been shown: there is none until the next answer.
		/// </summary>
		public void Clear()
		{
			IsEnable = false;
			DialogTitle = string.Empty;
			FilePath = string.Empty;
			TransitionList = new List<TransitionData>();
		}
	}
}
