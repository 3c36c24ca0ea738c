using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The player's gathering as my page shows it: whether the player entered, the deck entry
	/// and the gathering's period, whether its battles are over, and whether a match is waiting.
	/// </summary>
	public class GatheringMyPageInfo
	{
		public bool IsEntry { get; private set; }
		public bool IsDeckEntry { get; private set; }
		public bool IsOpening { get; private set; }
		public bool IsBattleFinish { get; private set; }
		public bool IsMatchingNotification { get; set; }
		// 表示用の時刻
		public string DeckEntryFinishTime { get; private set; }
		public string FinishTime { get; private set; }

		public GatheringMyPageInfo()
		{
			DeckEntryFinishTime = string.Empty;
			FinishTime = string.Empty;
		}

		/// <summary>
		/// Reads is_entry, is_deck_entry, deck_entry_end_time, begin_time and end_time (China
		/// standard time), is_battle_finished and matching_established_message; the gathering is open
		/// while the server time is within its period.
		/// </summary>
		public GatheringMyPageInfo(JsonData data, double serverTime) : this()
		{
			IsEntry = data.GetValueOrDefault("is_entry", 0) != 0;
			IsDeckEntry = data.GetValueOrDefault("is_deck_entry", 0) != 0;
			IsBattleFinish = data.GetValueOrDefault("is_battle_finished", 0) != 0;
			IsMatchingNotification = !string.IsNullOrEmpty(data.GetValueOrDefault("matching_established_message", ""));
			string deckEntryEnd = data.GetValueOrDefault("deck_entry_end_time", "");
			string begin = data.GetValueOrDefault("begin_time", "");
			string end = data.GetValueOrDefault("end_time", "");
			if (!string.IsNullOrEmpty(deckEntryEnd))
			{
				DeckEntryFinishTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(deckEntryEnd), ConvertTime.FORMAT.TIME_DATE_LONG);
			}
			if (!string.IsNullOrEmpty(end))
			{
				FinishTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(end), ConvertTime.FORMAT.TIME_DATE_LONG);
			}
			if (!string.IsNullOrEmpty(begin) && !string.IsNullOrEmpty(end))
			{
				long beginTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(begin));
				long endTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(end));
				IsOpening = beginTime <= serverTime && serverTime < endTime;
			}
		}
	}
}
