using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A row of the gift transition table: for a reward, the buttons that lead to the screens
	/// where it is used.
	/// </summary>
	public class GiftTransition : Master.ReadFromCsv
	{
		public class Button
		{
			// ボタンの文言のテキストキー
			public string _textKey;
			public SceneTransition.TransitionData _transitionData;
		}

		public RewardType _rewardType;
		public long _rewardDetailId;
		public List<Button> _buttons = new List<Button>();

		/// <summary>
		/// Columns: reward type, reward detail id, then for each button its text key, transition
		/// key and status (empty: none).
		/// </summary>
		public void ReadCsvColumns(string[] columns)
		{
			int index = 0;
			_rewardType = (RewardType)int.Parse(columns[index++]);
			_rewardDetailId = long.Parse(columns[index++]);
			_buttons = new List<Button>();
			while (index + 2 < columns.Length && !string.IsNullOrEmpty(columns[index + 1]))
			{
				Button button = new Button();
				button._textKey = columns[index++];
				button._transitionData = new SceneTransition.TransitionData(columns[index++]);
				int status;
				if (int.TryParse(columns[index++], out status))
				{
					button._transitionData.Status = status;
				}
				_buttons.Add(button);
			}
		}
	}
}
